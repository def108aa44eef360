/*
 * Declares PA7 with only an empty constructor; it reads no elements and holds no data.
 */
namespace zenlera.Vending.EVADTSImport
{
    public class PA7
    {
        public PA7()
        {
        }
    }
}
