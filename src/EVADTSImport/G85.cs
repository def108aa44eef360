/*
 * Reads one element as hexadecimal into CRC16, so 1A2B becomes 6699.
 */
using System;

namespace zenlera.Vending.EVADTSImport
{
    public class G85
    {
        public UInt16 CRC16;

        public G85(LineReader _Reader)
        {
            CRC16 = Convert.ToUInt16(_Reader.GetElement(), 16);
        }
    }
}
