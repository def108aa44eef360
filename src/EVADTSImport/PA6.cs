/*
 * Parses a PA6 element list: an ID, a text, a VAT group and two codes mapped onto the nested
 * Status and FreeVend enums, plus a free field.
 */
namespace zenlera.Vending.EVADTSImport
{
    public class PA6
    {
        public enum FreeVendEnum
        {
            NoFreeVend = 0,
            FreeOnPaymentCard = 1,
            Free = 2
        }

        public enum StatusEnum
        {
            Blocked = 0,
            Period = 1,
            Anytime = 2
        }

        public string ID;
        public string Text;
        public int? VATGroup;
        public StatusEnum Status;
        public FreeVendEnum FreeVend;
        public string UserDefinedField;

        public PA6(LineReader _Reader)
        {
            ID = _Reader.GetElement();
            Text = _Reader.GetElement();
            VATGroup = _Reader.GetElement().ToInt();
            // The parsed number is cast straight to the enum with no range check, so 1 gives
            // Period and 5 would be kept as an unnamed value.
            Status = (StatusEnum)_Reader.GetElement().ToInt();
            FreeVend = (FreeVendEnum)_Reader.GetElement().ToInt();
            UserDefinedField = _Reader.GetElement();
        }
    }
}
