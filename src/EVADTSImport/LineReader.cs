/*
 * Reads the elements of one EVA-DTS segment ("PA1*1*150*COLA"): the first element is the tag, the
 * record constructors then take the data elements one by one. Past the end of a short segment an
 * element is null.
 */
namespace zenlera.Vending.EVADTSImport
{
    public class LineReader
    {
        private readonly string[] elements;
        private int position;

        public string Tag { get; }

        public LineReader(string _Segment)
        {
            elements = (_Segment ?? "").TrimEnd('\r', '\n').Split('*');
            Tag = elements[0];
            position = 1;
        }

        public string GetElement()
        {
            return position < elements.Length ? elements[position++] : null;
        }
    }
}
