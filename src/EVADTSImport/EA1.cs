/*
 * Parses one EA1 element list from a LineReader into an event record: an ID, its EventInfo from
 * AppCore's table, a date and time, two durations and a free field. Each GetElement call consumes
 * the next element, so the field order below is the read order.
 */
using System;

namespace zenlera.Vending.EVADTSImport
{
    public class EA1
    {
        public string ID;
        public EventInfo EventInfo;
        public DateTime? DateTime;
        public int? DurationMin;
        public int? DurationMs;
        public string UserDefinedField;

        public EA1(LineReader _Reader)
        {
            ID = _Reader.GetElement();
            // The full ID is looked up first, then the part before the first underscore, so an ID
            // of X_2 falls back to the entry for X; if neither matches, EventInfo is null.
            if (AppCore.EventInfoDictionary.ContainsKey(ID))
                EventInfo = AppCore.EventInfoDictionary[ID];
            else if (ID.Contains("_") && AppCore.EventInfoDictionary.ContainsKey(ID.Substring(0, ID.IndexOf('_'))))
                EventInfo = AppCore.EventInfoDictionary[ID.Substring(0, ID.IndexOf('_'))];
            else
                EventInfo = null;
            // C# evaluates arguments left to right, so the first element read is the first
            // argument to FromEVADTSDateTime.
            DateTime = AppCore.FromEVADTSDateTime(_Reader.GetElement(), _Reader.GetElement());
            DurationMin = _Reader.GetElement().ToInt();
            DurationMs = _Reader.GetElement().ToInt();
            UserDefinedField = _Reader.GetElement();
        }
    }
}
