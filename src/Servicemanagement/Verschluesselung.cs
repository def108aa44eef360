/*
 * Converts strings to and from Base64 text encrypted with TripleDES, using one key and IV held in
 * static fields. Encrypt turns UTF-8 bytes into ciphertext through a CryptoStream over a
 * MemoryStream and returns Base64. Decrypt undoes those steps in reverse order, so only text
 * produced by Encrypt with the same key and IV round-trips. The remaining helpers are plain Base64
 * and default-encoding conversions.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace zenlera.Vending.Servicemanagement
{
    /// <summary>
    /// Klasse zur Ver- und Entschlüsselung
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public static class Verschluesselung
    {
        /// <summary>
        /// Shared by Encrypt and Decrypt. TripleDES needs a 16- or 24-byte key and an 8-byte IV,
        /// and changing either makes previously stored values unreadable.
        /// </summary>
        private static Byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };
        private static Byte[] iv = { 1, 2, 3, 4, 5, 6, 7, 8 };

        public static string Encrypt(string Text)
        {
            // Null, empty or whitespace-only text gives null instead of ciphertext, so a blank
            // value never round-trips to its original.
            if (string.IsNullOrWhiteSpace(Text)) return null;

            UTF8Encoding myUtf8Encoding = new UTF8Encoding();
            Byte[] inputBytes = myUtf8Encoding.GetBytes(Text);
            // The provider defaults to CBC mode with PKCS7 padding, so output comes in whole
            // 8-byte blocks. For example, the 5-byte text "Hallo" becomes 8 bytes, which Base64
            // turns into 12 characters.
            TripleDESCryptoServiceProvider tdsProvider = new TripleDESCryptoServiceProvider();
            ICryptoTransform tdsEncrypt = tdsProvider.CreateEncryptor(key, iv);
            MemoryStream msEncryptedText = new MemoryStream();
            CryptoStream csEncryptedText = new CryptoStream(msEncryptedText, tdsEncrypt, CryptoStreamMode.Write);
            csEncryptedText.Write(inputBytes, 0, inputBytes.Length);
            // Writes the padded final block. Without it, the last block would be missing from the
            // MemoryStream.
            csEncryptedText.FlushFinalBlock();
            msEncryptedText.Position = 0; 
            // (Length - 1) + 1 equals Length, so the buffer holds exactly the bytes written, which
            // are read after rewinding to position 0.
            Byte[] retval = new Byte[Convert.ToInt32((msEncryptedText.Length - 1)) + 1];  
            msEncryptedText.Read(retval, 0, Convert.ToInt32(msEncryptedText.Length));   
            csEncryptedText.Close(); 
            return ByteArrayToString(ref retval);
        }

        public static string Decrypt(string inputString)
        {
            // Blank input returns null, so a blank value passed through twice still yields null.
            if (string.IsNullOrWhiteSpace(inputString)) return null;

            Byte[] inputBytes = null;
            // Text that is not valid Base64 throws FormatException here. Valid Base64 not produced
            // with this key and IV typically fails with a CryptographicException at
            // FlushFinalBlock.
            inputBytes = StringToByteArray(ref inputString);
            UTF8Encoding myUtf8Encoding = new UTF8Encoding();
            TripleDESCryptoServiceProvider tdsProvider = new TripleDESCryptoServiceProvider();
            ICryptoTransform tdsEncrypt = tdsProvider.CreateDecryptor(key, iv);   
            MemoryStream msEncryptedText = new MemoryStream();
            CryptoStream csEncryptedText = new CryptoStream(msEncryptedText, tdsEncrypt, CryptoStreamMode.Write);
            csEncryptedText.Write(inputBytes, 0, inputBytes.Length);
            csEncryptedText.FlushFinalBlock();
            msEncryptedText.Position = 0;
            Byte[] retval = new Byte[Convert.ToInt32((msEncryptedText.Length - 1)) + 1];
            msEncryptedText.Read(retval, 0, Convert.ToInt32(msEncryptedText.Length));
            csEncryptedText.Close();
            UTF8Encoding myUtf8Encoding1 = new UTF8Encoding();
            return myUtf8Encoding1.GetString(retval);
        }

        public static byte[] StringToByteArray(ref string str)
        {
            return Convert.FromBase64String(str);
        }

        public static string ByteArrayToString(ref byte[] Barr)
        {
            return Convert.ToBase64String(Barr);

        }

        public static byte[] TextStringToByteArray(ref string str)
        {
            // Convert a C# string to a  
            // byte array  
            System.Text.Encoding enc = System.Text.Encoding.Default;
            // Encoding.Default follows the machine's code page under .NET Framework, so these two
            // helpers do not match the UTF-8 used by Encrypt and Decrypt.
            byte[] result = enc.GetBytes(str);
            return result;

        }

        public static string ByteArrayToTextString(ref byte[] Barr)
        {
            // Convert a byte array to a C# string  
            System.Text.Encoding enc = System.Text.Encoding.Default;
            return enc.GetString(Barr);

        }
    }
}
