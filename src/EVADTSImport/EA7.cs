/*
 * Parses an EA7 element list into two power-outage counters, read in order: the reset count first,
 * then the init count.
 */
namespace zenlera.Vending.EVADTSImport
{
    public class EA7
    {
        public int? PowerOutageResetNumber;
        public int? PowerOutageInitNumber;

        public EA7(LineReader _Reader)
        {
            PowerOutageResetNumber = _Reader.GetElement().ToInt();
            PowerOutageInitNumber = _Reader.GetElement().ToInt();
        }
    }
}
