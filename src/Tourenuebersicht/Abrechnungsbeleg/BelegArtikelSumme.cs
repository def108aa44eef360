/*
 * Holds one per-article gross total inside a sales document, filled from a query row.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Tourenuebersicht.Abrechnungsbeleg
{
    /// <summary>
    /// Summe (brutto) eines Artikels in einem Verkaufsbeleg
    /// </summary>
    public class BelegArtikelSumme
    {
        public int BelID { get; private set; }
        public string Artikelnummer { get; private set; }
        public decimal SummeGesamtpreisBrutto { get; private set; }

        public BelegArtikelSumme()
        {
        }

        /// <summary>
        /// Expects the reader to supply the BelID, Artikelnummer and SummeGesamtpreisBrutto
        /// columns; because the setters are private, this is the only way to fill the values.
        /// </summary>
        public BelegArtikelSumme(IGenericReader _Reader)
        {
            BelID = _Reader.GetInt32("BelID");
            Artikelnummer = _Reader.GetString("Artikelnummer");
            SummeGesamtpreisBrutto = _Reader.GetDecimal("SummeGesamtpreisBrutto");
        }
    }
}
