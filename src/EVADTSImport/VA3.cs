/*
 * Parses a VA3 element list into free-vend totals for the init and reset periods.
 */
namespace zenlera.Vending.EVADTSImport
{
    public class VA3
    {
        public decimal? FreeVendInitValue;
        public int? FreeVendInitNumber;
        public decimal? FreeVendResetValue;
        public int? FreeVendResetNumber;

        public VA3(LineReader _Reader)
        {
            // Unlike PA2, each pair here is value first, then count, so swapping lines would mix
            // up money and counts.
            FreeVendInitValue = _Reader.GetElement().ToEVADecimal();
            FreeVendInitNumber = _Reader.GetElement().ToInt();
            FreeVendResetValue = _Reader.GetElement().ToEVADecimal();
            FreeVendResetNumber = _Reader.GetElement().ToInt();
        }
    }
}
