/*
 * Holds the state of an article search and its result list. Only FilterText and FilterArt pass
 * through vmBase.SetProperty; every other setting is a plain auto-property.
 */
using System.Collections.ObjectModel;
using zenlera.Vending.Datensatzsuche.Models;

namespace zenlera.Vending.Datensatzsuche.ViewModels
{
    public class vmArtikelsuche : zenlera.Vending.Core.vmBase
    {
        /// <summary>
        /// Alles is the first member and also the starting value of filterArt.
        /// </summary>
        public enum FilterArten
        {
            Alles,
            Artikelnummer,
            Matchcode,
            Bezeichnung,
            Artikelgruppe
        }

        private string filterText = null;
        public string FilterText { get => filterText; set => SetProperty(ref filterText, value, nameof(FilterText)); }
        private FilterArten filterArt = FilterArten.Alles;
        public FilterArten FilterArt { get => filterArt; set => SetProperty(ref filterArt, value, nameof(FilterArt)); }
        /// <summary>
        /// Starts null, and nothing in this class assigns it.
        /// </summary>
        public Artikel SelectedArtikel { get; set; } = null;
        public string CustomWhereClause { get; set; }
        public bool NurAktiveArtikel { get; set; } = true;
        public bool Max500 { get; set; } = true;
        public ObservableCollection<Artikel> Artikel { get; set; } = new ObservableCollection<Artikel>();

    }
}
