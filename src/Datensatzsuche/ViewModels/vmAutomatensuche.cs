using System.Collections.ObjectModel;
using zenlera.Vending.Datensatzsuche.Models;

namespace zenlera.Vending.Datensatzsuche.ViewModels
{
    public class vmAutomatensuche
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

        public string FilterText { get; set; }
        public FilterArten FilterArt { get; set; } = FilterArten.Automatenkennung;
        public string Kundennummer { get; set; }
        public string WhereClause { get; set; }
        public bool Max500 { get; set; } = true;
        public bool ZeigeNurAktiveObjekte { get; set; } = true;
        public bool ZeigeNurAktiveKunden { get; set; } = true;
        public bool ZeigeNurAktiveAdressen { get; set; } = true;
        public ObservableCollection<vmAutomat> Objekte { get; set; } = new ObservableCollection<vmAutomat>();
    }

}
