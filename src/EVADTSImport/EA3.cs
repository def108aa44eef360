/*
 * Parses an EA3 element list describing readouts: a reset-readout count, the current and previous
 * readout times with their terminal IDs, a free field and two more counts.
 */
using System;

namespace zenlera.Vending.EVADTSImport
{
    public class EA3
    {
        public int? ReadsWithResetInitNumber;
        public DateTime? DateTime;
        public string TerminalID;
        public DateTime? DateTimeLastReadout;
        public string TerminalIDLastReadout;
        public string UserDefinedField;
        public int? ReadoutsInitNumber;
        public int? ResetsInitNumber;

        public EA3(LineReader _Reader)
        {
            ReadsWithResetInitNumber = _Reader.GetElement().ToInt();
            // Each date-time value consumes two elements, so the constructor reads ten elements
            // for eight fields; inserting a field shifts every later one.
            DateTime = AppCore.FromEVADTSDateTime(_Reader.GetElement(), _Reader.GetElement());
            TerminalID = _Reader.GetElement();
            DateTimeLastReadout = AppCore.FromEVADTSDateTime(_Reader.GetElement(), _Reader.GetElement());
            TerminalIDLastReadout = _Reader.GetElement();
            UserDefinedField = _Reader.GetElement();
            ReadoutsInitNumber = _Reader.GetElement().ToInt();
            ResetsInitNumber = _Reader.GetElement().ToInt();
        }
    }
}
