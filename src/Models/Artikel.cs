/*
 * Holds one article row read through Office Line's IGenericReader: numbers, names, units, decimal
 * places, conversion factors, main-store place and a deposit flag. Values are set only by the
 * reader constructor, since every setter is private.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows;
using System.Web;

using zenlera.Vending.EVADTSImport;

using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.BelegEngine.Interop;
using Sagede.OfficeLine.Wawi.BelegProxyEngine;
using Sagede.OfficeLine.Shared;

namespace zenlera.Vending.Models
{
    public class Artikel
    {
        #region Fields

        public string Artikelnummer { get; private set; }
        public string Bezeichnung1 { get; private set; }
        public string Bezeichnung2 { get; private set; }
        public int? PlatzIDHauptlager { get; private set; }
        public bool? IstPfandartikel { get; private set; }
        public short? DezimalstellenBasis { get; private set; }
        public short? DezimalstellenLager { get; private set; }
        public short? DezimalstellenVK { get; private set; }
        /// <summary>
        /// The factor starts at 1, so an instance from the parameterless constructor still has a
        /// usable factor.
        /// </summary>
        private decimal umrechnungsfaktorVK = 1;
        public decimal UmrechnungsfaktorVK
        {
            get
            {
                // A stored 0 is reported as 1, so callers can multiply or divide by the factor
                // without getting zero; a stored 12 is returned as 12.
                return umrechnungsfaktorVK == 0 ? 1 : umrechnungsfaktorVK;
            }
        }
        private decimal umrechnungsfaktorLME = 1;
        public decimal UmrechnungsfaktorLME
        {
            get
            {
                // Same rule as UmrechnungsfaktorVK: 0 becomes 1, any other value is returned
                // unchanged.
                return umrechnungsfaktorLME == 0 ? 1 : umrechnungsfaktorLME;
            }
        }
        public string Basismengeneinheit { get; private set; }
        public string Lagermengeneinheit { get; private set; }
        public string Verkaufsmengeneinheit { get; private set; }

        #endregion

        #region Construction

        public Artikel()
        {
        }

        public Artikel(IGenericReader _Reader)
        {
            Artikelnummer = _Reader.GetString("Artikelnummer");
            Bezeichnung1 = _Reader.GetString("Bezeichnung1");
            Basismengeneinheit = _Reader.GetNullableString("Basismengeneinheit");
            Lagermengeneinheit = _Reader.GetNullableString("Lagermengeneinheit");
            Verkaufsmengeneinheit = _Reader.GetNullableString("Verkaufsmengeneinheit");
            DezimalstellenBasis = _Reader.GetNullableInt16("DezimalstellenBasis");
            DezimalstellenLager = _Reader.GetNullableInt16("DezimalstellenLager");
            DezimalstellenVK = _Reader.GetNullableInt16("DezimalstellenVK");
            // Factors are read as non-nullable decimals and may overwrite the default 1 with 0;
            // the getters then report that 0 as 1.
            umrechnungsfaktorVK = _Reader.GetDecimal("UmrechnungsfaktorVK");
            umrechnungsfaktorLME = _Reader.GetDecimal("UmrechnungsfaktorLME");
            // The main-store place comes from the PlatzID column.
            PlatzIDHauptlager = _Reader.GetNullableInt32("PlatzID");
            // Bezeichnung2 and USER_Pfandartikel are read only when the result set has those
            // columns; otherwise the properties stay null.
            if (_Reader.Contains("Bezeichnung2"))
                Bezeichnung2 = _Reader.GetString("Bezeichnung2");
            if (_Reader.Contains("USER_Pfandartikel"))
                IstPfandartikel = _Reader.GetNullableDBBoolean("USER_Pfandartikel");
        }

        #endregion
    }
}
