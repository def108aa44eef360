/*
 * Filter and result list of the customer picker (rows are the customers' machines).
 */
using System.Collections.ObjectModel;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    /// <summary>
    /// Plain holder without change notification, unlike vmVorlageLaden.
    /// </summary>
    public class vmKundePicker
    {
        public enum FilterArten
        {
            Kundenbezeichnung,
            Kundennummer
        }

        public vmKundePicker()
        {
        }

        public string FilterText { get; set; }
        /// <summary>
        /// The filter starts on Kundenbezeichnung, and all three switches start as true.
        /// </summary>
        public FilterArten FilterArt { get; set; } = FilterArten.Kundenbezeichnung;
        public bool Max500 { get; set; } = true;
        public bool ZeigeNurAktiveKunden { get; set; } = true;
        public bool ZeigeNurAktiveAdressen { get; set; } = true;
        /// <summary>
        /// Get-only, so the list keeps the same instance and is refilled in place.
        /// </summary>
        public ObservableCollection<vmObjekt> Objekte { get; } = new ObservableCollection<vmObjekt>();
    }
}
