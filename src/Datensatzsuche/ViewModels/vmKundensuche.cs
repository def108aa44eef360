using System.Collections.ObjectModel;
using zenlera.Vending.Datensatzsuche.Models;

namespace zenlera.Vending.Datensatzsuche.ViewModels
{
    public class vmKundensuche
    {
        public enum FilterArten
        {
            Kundennummer,
            Matchcode,
        }

        public string FilterText { get; set; }
        public FilterArten FilterArt { get; set; } = FilterArten.Kundennummer;
        public string WhereClause { get; set; }
        public bool Max500 { get; set; } = true;
        public bool ZeigeNurAktiveKunden { get; set; } = true;
        public bool ZeigeNurAktiveAdressen { get; set; } = true;
        public ObservableCollection<Kunde> Kunden { get; set; } = new ObservableCollection<Kunde>();

    }
}
