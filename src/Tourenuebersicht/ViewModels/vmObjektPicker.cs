/*
 * Filter and result list of the machine pickers (machines of the planning employee's tours).
 */
using System.Collections.ObjectModel;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    /// <summary>
    /// Plain holder without change notification; the view reads the values when it searches.
    /// </summary>
    public class vmObjektPicker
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

        public vmObjektPicker()
        {
        }

        public string FilterText { get; set; }
        /// <summary>
        /// The filter starts on Automatenkennung, and all five switches start as true.
        /// </summary>
        public FilterArten FilterArt { get; set; } = FilterArten.Automatenkennung;
        public bool Max500 { get; set; } = true;
        public bool ZeigeNurMitarbeiterObjekte { get; set; } = true;
        public bool ZeigeNurAktiveObjekte { get; set; } = true;
        public bool ZeigeNurAktiveKunden { get; set; } = true;
        public bool ZeigeNurAktiveAdressen { get; set; } = true;
        /// <summary>
        /// Get-only, so bindings keep the same instance, which is refilled in place.
        /// </summary>
        public ObservableCollection<vmObjekt> Objekte { get; } = new ObservableCollection<vmObjekt>();
    }
}
