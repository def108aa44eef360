/*
 * Holds one deposit rule for a sold article, read from a data reader row: which deposit article it
 * adds, that article's units and factors, and the calculation type PfandPositionCollection uses to
 * convert quantities.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Pfanderfassung.Models
{
    public class PfandartikelVerkauf
    {
        public string PfandArtikelnummer { get; }
        public string Matchcode { get; }
        public string Basismengeneinheit { get; }
        public string Verkaufsmengeneinheit { get; }
        public string VerpackungseinheitVK { get; }
        public decimal UmrechnungsfaktorVK { get; }
        public decimal UmrechnungsfaktorVPVK { get; }
        public BerechnungsartEnum Berechnungsart { get; }

        public PfandartikelVerkauf()
        {

        }

        public PfandartikelVerkauf(IGenericReader _Reader)
        {
            PfandArtikelnummer = _Reader.GetString("PfandArtikelnummer");
            Matchcode = _Reader.GetString("Matchcode");
            Basismengeneinheit = _Reader.GetString("Basismengeneinheit");
            Verkaufsmengeneinheit = _Reader.GetString("Verkaufsmengeneinheit");
            VerpackungseinheitVK = _Reader.GetString("VerpackungseinheitVK");
            // A missing factor becomes 1, so multiplying or dividing by it leaves the quantity
            // unchanged.
            UmrechnungsfaktorVK = _Reader.GetNullableDecimal("UmrechnungsfaktorVK") ?? 1;
            UmrechnungsfaktorVPVK = _Reader.GetNullableDecimal("UmrechnungsfaktorVPVK") ?? 1;
            // The short column is cast without a range check; a value not in the enum matches no
            // case in PfandPositionCollection.Add, so no quantity is added.
            Berechnungsart = (BerechnungsartEnum)_Reader.GetInt16("Berechnungsart");
        }

        /// <summary>
        /// The values work out to 1, 4, 8, 12, 16 and 32.
        /// </summary>
        public enum BerechnungsartEnum : short
        {
            InBME = 1,  //Basismengeneinheit
            InVKME = 2 + 2,  //Verkaufmengeneinheit
            NurVKME = 2 + 2 + 4,
            AbVKME = 12,
            InVPME = 2 + 2 + 4 + 8,  //Verpackungsmengeneinheit Verkauf
            NurVPME = 2 + 2 + 4 + 8 + 16
        }
    }
}
