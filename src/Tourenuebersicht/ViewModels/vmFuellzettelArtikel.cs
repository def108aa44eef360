/*
 * Holds one item row of a machine refill sheet (Fuellzettel), read from a database reader; all
 * properties are get-only, so they are set only in the reader constructor.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    public class vmFuellzettelArtikel
    {
        public int FuellzettelID { get; }
        public int Reihenfolge { get; }
        public string ArtikelnummerElement { get; }
        public string AnwahlBehaelter { get; }
        public string Bezeichnung { get; }
        public decimal? Einzelpreis { get; }
        public decimal? Kapazitaet { get; }
        public decimal UmrechnungsfaktorVK { get; }
        public string Verkaufsmengeneinheit { get; }

        /// <summary>
        /// Leaves every property at its default: 0 for the numbers and null for the strings and
        /// nullable decimals.
        /// </summary>
        public vmFuellzettelArtikel()
        { }

        /// <summary>
        /// Reads each value by column name from the reader's current row, so the query must return
        /// all nine columns.
        /// </summary>
        public vmFuellzettelArtikel(IGenericReader _Reader)
        {
            FuellzettelID = _Reader.GetInt32("FuellzettelID");
            Reihenfolge = _Reader.GetInt32("Reihenfolge");
            ArtikelnummerElement = _Reader.GetString("ArtikelnummerElement");
            AnwahlBehaelter = _Reader.GetString("AnwahlBehaelter");
            Bezeichnung = _Reader.GetString("Bezeichnung");
            Einzelpreis = _Reader.GetDecimal("Einzelpreis");
            Kapazitaet = _Reader.GetDecimal("Kapazitaet");
            UmrechnungsfaktorVK = _Reader.GetDecimal("UmrechnungsfaktorVK");
            Verkaufsmengeneinheit = _Reader.GetString("Verkaufsmengeneinheit");
        }

    }

}
