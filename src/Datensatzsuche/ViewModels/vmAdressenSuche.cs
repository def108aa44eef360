/*
 * Holds the state of an address search. FilterText and FilterArt go through vmBase.SetProperty,
 * while the where clause, the two flags and the result collection are plain auto-properties
 * without that call.
 */
using System.Collections.ObjectModel;
using zenlera.Vending.Datensatzsuche.Models;

namespace zenlera.Vending.Datensatzsuche.ViewModels
{
    public class vmAdressensuche : zenlera.Vending.Core.vmBase
    {
        public enum FilterArten
        {
            Adresse,
            Matchcode,
        }

        private string filterText = null;
        public string FilterText { get => filterText; set => SetProperty(ref filterText, value, nameof(FilterText)); }
        /// <summary>
        /// Adresse is the starting filter kind, and both flags below start true.
        /// </summary>
        private FilterArten filterArt = FilterArten.Adresse;
        public FilterArten FilterArt { get => filterArt; set => SetProperty(ref filterArt, value, nameof(FilterArt)); }
        public string WhereClause { get; set; }
        public bool Max500 { get; set; } = true;
        public bool ZeigeNurAktiveAdressen { get; set; } = true;
        public ObservableCollection<Adresse> Adressen { get; set; } = new ObservableCollection<Adresse>();
    }
}
