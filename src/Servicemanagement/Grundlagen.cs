/*
 * Loads the key/value settings for one Mandant from netGrundlagen into a dictionary keyed by
 * Eigenschaft. Grundlage wraps a single raw value and converts it to int, short, bool or string,
 * or decrypts it through Verschluesselung. Lookups on the dictionary itself return the raw
 * database objects; only Grundlage does any parsing.
 */
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace zenlera.Vending.Servicemanagement
{
    /// <summary>
    /// Grundlageneigenschaft, bestehend aus Key und Value
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class Grundlage
    {
        public string Key { get; private set; }

        public object Value { get; private set; }

        public Grundlage(object _value, string _key)
        {
            Value = _value;
            Key = _key;
        }

        /// <summary>
        /// Parses the text form of Value. A null Value throws NullReferenceException, and
        /// non-numeric text throws FormatException.
        /// </summary>
        public int ToInt
        { get { return int.Parse(Value.ToString()); } }
        public short ToShort
        { get { return short.Parse(Value.ToString()); } }
        /// <summary>
        /// bool.Parse accepts only "True" or "False" in any letter case, so a stored "1" or "0"
        /// throws FormatException.
        /// </summary>
        public bool ToBool
        { get { return bool.Parse(Value.ToString()); } }
        /// <summary>
        /// Declared with new, so it hides Object.ToString only when called through a
        /// Grundlage-typed reference.
        /// </summary>
        new public string ToString()
        {
            return Value.ToString();
        }
        public string Decyrpt
        {
            // Decrypts twice, so the stored value must have gone through Verschluesselung.Encrypt
            // two times. A blank value yields null at the first step, and the second step passes
            // that null through.
            get { return Verschluesselung.Decrypt(Verschluesselung.Decrypt(Value.ToString())); }
        }
    }

    /// <summary>
    /// Klasse, in der Grundlageneigenschaften eingelesen werden ("netGrundlagen" ist eine angelegte Tabelle in der Sage-DB)
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class Grundlagen : Dictionary<String, object>
    {
        public Grundlagen(Mandant _Mandant)
        {
            try
            {
                IGenericCommand command = _Mandant.CreateCommand(null, false);

                command.CommandText = "SELECT Wert, Eigenschaft FROM netGrundlagen WHERE AddIn='zenlera.Vending.Service' AND Mandant=@Mandant";
                command.AppendInParameter("Mandant", typeof(Int16), _Mandant.Id);

                using (IGenericReader _reader = command.ExecuteReader())
                {
                    // A repeated Eigenschaft makes Add throw. The catch below reports it, and the
                    // entries read so far remain.
                    while (_reader.Read())
                        Add(_reader.GetString("Eigenschaft"), _reader.GetValue("Wert"));
                }


                // An empty result counts as an error, but like any failure here it is only shown.
                // The caller still receives an empty dictionary rather than an exception.
                if (Count == 0)
                    throw new Exception("Keine Grundlagen vorhanden!");
            }
            catch (Exception exc)
            {
                ExMessageBox.Show(exc, null, null);
            }
        }
    }
}
