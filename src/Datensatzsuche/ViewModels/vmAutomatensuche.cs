/*
 * Holds the filter settings and result collection for the search that vAutomatensuche runs. The
 * view passes this whole object to the data layer's GetObjekte and fills Objekte from the list it
 * returns. Only FilterText and FilterArt go through vmBase.SetProperty.
 */
using System.Collections.ObjectModel;
using zenlera.Vending.Datensatzsuche.Models;

namespace zenlera.Vending.Datensatzsuche.ViewModels
{
    public class vmAutomatensuche : zenlera.Vending.Core.vmBase
    {
        public enum FilterArten
        {
            Automatenkennung,
            Automatenbezeichnung,
            Kundennummer,
            Kundenbezeichnung,
            Automatenort,
            Artikelnummer,
            Automatennummer
        }

        private string filterText = null;
        public string FilterText { get => filterText; set => SetProperty(ref filterText, value, nameof(FilterText)); }
        private FilterArten filterArt = FilterArten.Automatenkennung;
        public FilterArten FilterArt { get => filterArt; set => SetProperty(ref filterArt, value, nameof(FilterArt)); }
        /// <summary>
        /// vAutomatensuche.ShowDialog(Window, …) overwrites this on every call, null included.
        /// </summary>
        public string Kundennummer { get; set; }
        public string WhereClause { get; set; }
        /// <summary>
        /// All four flags start true.
        /// </summary>
        public bool Max500 { get; set; } = true;
        public bool ZeigeNurAktiveObjekte { get; set; } = true;
        public bool ZeigeNurAktiveKunden { get; set; } = true;
        public bool ZeigeNurAktiveAdressen { get; set; } = true;
        public ObservableCollection<vmAutomat> Objekte { get; set; } = new ObservableCollection<vmAutomat>();
    }

}
