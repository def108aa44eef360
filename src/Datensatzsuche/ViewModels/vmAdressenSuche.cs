using System.Collections.ObjectModel;
using zenlera.Vending.Datensatzsuche.Models;

namespace zenlera.Vending.Datensatzsuche.ViewModels
{
    public class vmAdressensuche
    {
        public enum FilterArten
        {
            Adresse,
            Matchcode,
        }

        public string FilterText { get; set; }
        public FilterArten FilterArt { get; set; } = FilterArten.Adresse;
        public string WhereClause { get; set; }
        public bool Max500 { get; set; } = true;
        public bool ZeigeNurAktiveAdressen { get; set; } = true;
        public ObservableCollection<Adresse> Adressen { get; set; } = new ObservableCollection<Adresse>();
    }
}
