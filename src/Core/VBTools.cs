/*
 * Exposes string encryption to COM as a double pass of Verschluesselung, so Decrypt only restores
 * text that Encrypt produced.
 */
using zenlera.Vending.Servicemanagement;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Core
{
    [ClassInterface(ClassInterfaceType.None)]
    public class VBTools : IVBTools
    {
        public string Decrypt(string _str)
        {
            return Verschluesselung.Decrypt(Verschluesselung.Decrypt(_str));
        }

        public string Encrypt(string _str)
        {
            return Verschluesselung.Encrypt(Verschluesselung.Encrypt(_str));
        }
    }
}
