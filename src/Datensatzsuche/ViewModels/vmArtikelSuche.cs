using System.Collections.ObjectModel;
using zenlera.Vending.Datensatzsuche.Models;

namespace zenlera.Vending.Datensatzsuche.ViewModels
{
    public class vmArtikelsuche
    {
        public enum FilterArten
        {
            Alles,
            Artikelnummer,
            Matchcode,
            Bezeichnung,
            Artikelgruppe
        }

        public string FilterText { get; set; } = null;
        public FilterArten FilterArt { get; set; } = FilterArten.Alles;
        public Artikel SelectedArtikel { get; set; } = null;
        public string CustomWhereClause { get; set; }
        public bool NurAktiveArtikel { get; set; } = true;
        public bool Max500 { get; set; } = true;
        public ObservableCollection<Artikel> Artikel { get; set; } = new ObservableCollection<Artikel>();

    }
}
