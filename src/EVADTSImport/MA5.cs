/*
 * Captures an MA5 element list as eleven raw strings (ID, ConfigData and Field2 to Field10)
 * without converting any of them.
 */
namespace zenlera.Vending.EVADTSImport
{
    public class MA5
    {
        public string ID;
        public string ConfigData;
        public string Field2;
        public string Field3;
        public string Field4;
        public string Field5;
        public string Field6;
        public string Field7;
        public string Field8;
        public string Field9;
        public string Field10;

        public MA5(LineReader _Reader)
        {
            // Each field takes the next element in order; callers that interpret Field2 onward
            // must do their own parsing, since nothing here checks or converts the text.
            ID = _Reader.GetElement();
            ConfigData = _Reader.GetElement();
            Field2 = _Reader.GetElement();
            Field3 = _Reader.GetElement();
            Field4 = _Reader.GetElement();
            Field5 = _Reader.GetElement();
            Field6 = _Reader.GetElement();
            Field7 = _Reader.GetElement();
            Field8 = _Reader.GetElement();
            Field9 = _Reader.GetElement();
            Field10 = _Reader.GetElement();
        }
    }
}
