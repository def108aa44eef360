/*
 * Contract for a string-keyed collection with typed getters; GetInt16 returns int, so callers
 * receive a widened value.
 */
namespace zenlera.Vending.Core
{
    public interface IVBCollection
    {
        void Add(string _Key, object _Value);

        int Count();

        int GetInt16(string _Key);

        int GetInt32(string _Key);

        string[] GetKeys();

        object GetObject(string _Key);

        string GetString(string _Key);

        void Remove(string _Key);
    }
}
