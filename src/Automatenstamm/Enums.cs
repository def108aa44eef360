namespace zenlera.Vending.Automatenstamm
{
    /// <summary>Erfassung der Füllartikel auf dem Füllzettel (Spalte netSMObjekte.ErfassungFuellartikel)</summary>
    public enum ErfassungFuellartikel : short
    {
        ProAnwahl = 0,
        ProArtikel = 1
    }

    /// <summary>Sortierung der Füllartikel auf dem Füllzettel (Spalte netSMObjekte.FuellartikelSortierung)</summary>
    public enum FuellartikelSortierung : short
    {
        Anwahl = 0,
        HauptArtGrpSort = 1,
        Hauptartikelgruppe = 2
    }

    /// <summary>Zeitraum für den Artikelverbrauch eines Automaten</summary>
    public enum ArtikelVerbrauchZeitraum
    {
        DurchschnittProMonat = 0
    }
}
