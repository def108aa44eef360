/*
 * Carries one selectable deposit article read from a data reader row; the parameterless
 * constructor leaves every value null.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegBasic;
using Sagede.OfficeLine.Wawi.BelegEngine;

namespace zenlera.Vending.Pfanderfassung.Models
{
    public class PfandartikelAuswahlItem
    {
        public string Artikelnummer { get; }
        public string Matchcode { get; }
        public string Bezeichnung1 { get; }
        public string Bezeichnung2 { get; }
        public string Basismengeneinheit { get; }

        public PfandartikelAuswahlItem()
        {

        }

        /// <summary>
        /// Artikelnummer is read with GetString while the other columns use GetNullableString, so
        /// only the article number is expected in every row.
        /// </summary>
        public PfandartikelAuswahlItem(IGenericReader _Reader)
        {
            Artikelnummer = _Reader.GetString("Artikelnummer");
            Matchcode = _Reader.GetNullableString("Matchcode");
            Bezeichnung1 = _Reader.GetNullableString("Bezeichnung1");
            Bezeichnung2 = _Reader.GetNullableString("Bezeichnung2");
            Basismengeneinheit = _Reader.GetNullableString("Basismengeneinheit");
        }
    }
}
