/*
 * Read-only article line of a Füllzettel, filled from one data reader row. The parameterless
 * constructor leaves every property at its default. Sorting, article data, container selection,
 * price and capacity are always read. Matchcode and the Pfandartikel user field are read only when
 * the row has those columns.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Fuellzettel.Models
{
    /// <summary>
    /// Artikel eines Füllzettels, wie er aus den Füllartikeln des Automaten entsteht.
    /// </summary>
    public class Fuellartikel : Interfaces.IFuellartikel
    {
        public string AnwahlBehaelter { get; }
        public string Artikelnummer { get; }
        public string Bezeichnung { get; }
        public decimal? Einzelpreis { get; }
        public bool? IstBehaelter { get; }
        public decimal? Kapazitaet { get; }
        public string Zusatz { get; }
        public short? FuellartikelSortierung { get; }
        public string Hauptartikelgruppe { get; }
        public string Matchcode { get; }
        public bool? IstPfandartikel { get; }

        public Fuellartikel() { }

        public Fuellartikel(IGenericReader _Reader)
        {
            FuellartikelSortierung = _Reader.GetNullableInt16("FuellartikelSortierung");
            Hauptartikelgruppe = _Reader.GetString("Hauptartikelgruppe");
            Artikelnummer = _Reader.GetString("Artikelnummer");
            Bezeichnung = _Reader.GetString("Bezeichnung");
            AnwahlBehaelter = _Reader.GetString("AnwahlBehaelter");
            IstBehaelter = _Reader.GetNullableBoolean("IstBehaelter");
            Zusatz = _Reader.GetString("Zusatz");
            Einzelpreis = _Reader.GetNullableDecimal("Einzelpreis");
            Kapazitaet = _Reader.GetNullableDecimal("Kapazitaet");
            // These columns are optional, so the same constructor serves queries that omit them.
            // Missing ones stay null.
            if (_Reader.Contains("Matchcode"))
                Matchcode = _Reader.GetString("Matchcode");
            // Read with GetNullableDBBoolean, unlike IstBehaelter, which uses GetNullableBoolean.
            if (_Reader.Contains("USER_Pfandartikel"))
                IstPfandartikel = _Reader.GetNullableDBBoolean("USER_Pfandartikel");
        }
    }
}
