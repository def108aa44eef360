/*
 * A string-keyed dictionary implementing IVBCollection with typed getters; the constructors copy
 * every entry of a given object or string dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace zenlera.Vending.Core
{
    public class VBCollection : Dictionary<string, object>, IVBCollection
    {
        public VBCollection()
        {
        }

        public VBCollection(Dictionary<string, object> d)
        {
            foreach (KeyValuePair<string, object> entry in d)
                base.Add(entry.Key, entry.Value);
        }

        public VBCollection(Dictionary<string, string> d)
        {
            foreach (KeyValuePair<string, string> entry in d)
                base.Add(entry.Key, entry.Value);
        }

        /// <summary>
        /// Count is a method here, hiding the inherited property.
        /// </summary>
        public new int Count()
        {
            return base.Count;
        }

        public string GetString(string _Key)
        {
            // A missing key throws KeyNotFoundException, and a null value throws on ToString.
            return base[_Key].ToString();
        }

        public int GetInt32(string _Key)
        {
            // A null result from the conversion is returned as 0.
            return base[_Key].ToInt().GetValueOrDefault(0);
        }

        public int GetInt16(string _Key)
        {
            // Converts through ToShort but returns the value widened to int.
            return base[_Key].ToShort().GetValueOrDefault(0);
        }

        public object GetObject(string _Key)
        {
            return base[_Key];
        }

        public new void Add(string _Key, object _Value)
        {
            base.Add(_Key, _Value);
        }

        public new void Remove(string _Key)
        {
            base.Remove(_Key);
        }

        public string[] GetKeys()
        {
            return Keys.ToArray();
        }
    }
}
