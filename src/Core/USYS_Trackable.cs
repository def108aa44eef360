/*
 * Dictionary and list subclasses that record changes in ItemsAdded and ItemsRemoved, so a caller
 * can later write only the differences. Items passed to a constructor count as neither added nor
 * removed. The logging methods hide the base ones with new, so calls through a Dictionary or List
 * reference, the indexer setter and other base methods change the contents without logging.
 */
using System.Collections.Generic;

namespace zenlera.Vending.Core
{
    public class TrackableDictionary<T, U> : Dictionary<T, U>
    {
        public Dictionary<T, U> ItemsRemoved { get; } = new Dictionary<T, U>();
        public Dictionary<T, U> ItemsAdded { get; } = new Dictionary<T, U>();

        public TrackableDictionary()
        {
        }

        public TrackableDictionary(Dictionary<T, U> _Dictionary) : base(_Dictionary)
        {
        }

        public new void Add(T _Key, U _Item)
        {
            // Re-adding a key whose removal is pending cancels that removal instead of logging an
            // addition. Adding a key already in ItemsAdded throws, as does adding a key the
            // dictionary already holds.
            if (ItemsRemoved.ContainsKey(_Key))
                ItemsRemoved.Remove(_Key);
            else
                ItemsAdded.Add(_Key, _Item);
            base.Add(_Key, _Item);
        }

        public new void Remove(T _Key)
        {
            // For an absent key, base[_Key] throws KeyNotFoundException before anything is logged.
            // Removing a key whose addition is pending cancels that addition.
            U item = base[_Key];
            if (ItemsAdded.ContainsKey(_Key))
                ItemsAdded.Remove(_Key);
            else
                ItemsRemoved.Add(_Key, item);
            base.Remove(_Key);
        }

        public new void Clear()
        {
            foreach (KeyValuePair<T, U> entry in this)
                ItemsRemoved.Add(entry.Key, entry.Value);
            base.Clear();
        }
    }

    public class TrackableList<T> : List<T>
    {
        public List<T> ItemsRemoved { get; } = new List<T>();
        public List<T> ItemsAdded { get; } = new List<T>();

        public TrackableList()
        {
        }

        public TrackableList(IEnumerable<T> _List) : base(_List)
        {
        }

        public new void Add(T _Item)
        {
            // Removing and then re-adding an equal item leaves both logs as they were; Contains
            // and Remove use equality, so only the first equal entry is cancelled.
            if (ItemsRemoved.Contains(_Item))
                ItemsRemoved.Remove(_Item);
            else
                ItemsAdded.Add(_Item);
            base.Add(_Item);
        }

        public new void AddRange(IEnumerable<T> _Col)
        {
            foreach (T item in _Col)
                Add(item);
        }

        public new void Insert(int _Index, T _Item)
        {
            if (ItemsRemoved.Contains(_Item))
                ItemsRemoved.Remove(_Item);
            else
                ItemsAdded.Add(_Item);
            base.Insert(_Index, _Item);
        }

        public new void Remove(T _Item)
        {
            // Removing an item whose addition is pending cancels that addition instead of
            // logging a removal, as Add does the other way round.
            if (ItemsAdded.Contains(_Item))
                ItemsAdded.Remove(_Item);
            else
                ItemsRemoved.Add(_Item);
            base.Remove(_Item);
        }

        public new void RemoveAt(int _Index)
        {
            T item = base[_Index];
            if (ItemsAdded.Contains(item))
                ItemsAdded.Remove(item);
            else
                ItemsRemoved.Add(item);
            base.RemoveAt(_Index);
        }

        public new void Clear()
        {
            base.ForEach(x => ItemsRemoved.Add(x));
            base.Clear();
        }

        public void Move(int _IndexFrom, int _IndexTo)
        {
            // Uses the base methods, so reordering is not logged.
            T item = base[_IndexFrom];
            base.RemoveAt(_IndexFrom);
            base.Insert(_IndexTo, item);
        }
    }
}
