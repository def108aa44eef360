/*
 * Its constructor accepts a reader and reads no column from it.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Tourenplanung.ClassBase
{
    public class CObjektInfos
    {
        public CObjektInfos(IGenericReader _Reader)
        {

        }
    }
}
