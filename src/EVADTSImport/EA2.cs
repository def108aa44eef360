/*
 * Parses an EA2 element list into per-event counters: the ID and its EventInfo, reset and init
 * counts, a free field, an active flag and a duration, read in that fixed order from the
 * LineReader.
 */
namespace zenlera.Vending.EVADTSImport
{
    public class EA2
    {
        public string ID;
        public EventInfo EventInfo;
        public int? EventsResetNumber;
        public int? EventsInitNumber;
        public string UserDefinedField;
        public bool IsEventActive;
        public int? DurationMin;

        public EA2(LineReader _Reader)
        {
            ID = _Reader.GetElement();
            // This is the same lookup as in EA1: the exact ID first, then the prefix before the
            // first underscore, otherwise null.
            if (AppCore.EventInfoDictionary.ContainsKey(ID))
                EventInfo = AppCore.EventInfoDictionary[ID];
            else if (ID.Contains("_") && AppCore.EventInfoDictionary.ContainsKey(ID.Substring(0, ID.IndexOf('_'))))
                EventInfo = AppCore.EventInfoDictionary[ID.Substring(0, ID.IndexOf('_'))];
            else
                EventInfo = null;
            EventsResetNumber = _Reader.GetElement().ToInt();
            EventsInitNumber = _Reader.GetElement().ToInt();
            UserDefinedField = _Reader.GetElement();
            // Only a parsed value of exactly 1 sets the flag; 0, any other number or a null result
            // from ToInt gives false.
            IsEventActive = _Reader.GetElement().ToInt() == 1;
            DurationMin = _Reader.GetElement().ToInt();
        }
    }
}
