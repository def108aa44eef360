/*
 * Loads an add-in's stored settings into a key-value map once, then offers typed getters over it.
 * Every getter reads through GetObject, so an unknown key always throws. A key stored as null
 * yields the caller's default.
 */
using System;
using System.Collections.Generic;

namespace zenlera.Vending.Core
{
    // Lit 'System-Grundlagen (Was ändert sich) dynamisch
    public class Grundlagen
    {
        // Properties
        private Dictionary<string, object> grundlagen = null;

        // Constructor
        public Grundlagen(string _AddIn)
        {
            // The map is read only here, so settings saved later are not seen by this instance.
            grundlagen = AppCore.DBLayerG.GetGrundlagen(_AddIn);
        }

        public int? GetInt(string _Key, int? _Default = null)
        {
            object value = GetObject(_Key, null);
            // int.Parse throws on non-numeric text; the text "42" gives 42.
            return value == null ? _Default : int.Parse(value.ToString());
        }

        public int GetInt(string _Key, int _Default)
        {
            // Calls the nullable overload without a default and then applies its own, so
            // GetInt("X", 5) on a null value returns 5.
            return GetInt(_Key) ?? _Default;
        }

        public short? GetShort(string _Key)
        {
            object value = GetObject(_Key, null);
            return value == null ? default(short?) : short.Parse(value.ToString());
        }

        public short GetShort(string _Key, short _Default)
        {
            return GetShort(_Key) ?? _Default;
        }

        public bool? GetBool(string _Key, bool? _Default = null)
        {
            object value = GetObject(_Key, null);
            if (value == null) return _Default;
            // Null gives the default, blank text or "0" gives false, and any other text, such as
            // "1", gives true.
            if (string.IsNullOrWhiteSpace(value.ToString()) || value.ToString().Equals("0")) return false;
            return true;
        }

        public bool GetBool(string _Key, bool _Default)
        {
            return GetBool(_Key) ?? _Default;
        }

        public long? GetLong(string _Key, long? _Default = null)
        {
            long l;
            object value = GetObject(_Key, null);
            // TryParse makes non-numeric text return the default instead of throwing, unlike the
            // int and short getters.
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()) && long.TryParse(value.ToString(), out l)) return l;
            return _Default;
        }

        public long GetLong(string _Key, long _Default)
        {
            return GetLong(_Key) ?? _Default;
        }

        public string GetString(string _Key, string _Default = null)
        {
            object value = GetObject(_Key, null);
            return value == null ? _Default : value.ToString();
        }

        public object GetObject(string _Key, object _Default = null)
        {
            if (!grundlagen.ContainsKey(_Key)) throw new Exception(string.Format("Die Grundlage \"{0}\" wurde nicht gefunden.", _Key));
            return grundlagen[_Key] ?? _Default;
        }
    }
}
