/*
 * Carries the criteria and results of a filling-slip search: a hit limit, flags for billed slips
 * and other origins, a free-text filter with the field it applies to, and the found slips. It
 * holds no logic of its own. The constructor sets the defaults so that a new instance describes a
 * limited, unfiltered search with an empty result list.
 */
using Sagede.OfficeLine.Compatibility;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using System.Collections.ObjectModel;
using zenlera.Vending.Core;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	/// <summary>
	/// The properties are plain auto-properties, so nothing here validates a combination such as
	/// FilterText set while FilterArt is Alle.
	/// </summary>
	public class vmFuellzettelSuche
    {
        /// <summary>
        /// Maxiamal 500 Treffer anzeigen
        /// </summary>
        public bool Max500 { get; set; }
        /// <summary>
        /// eAbrechnung erfolgt, wenn false auch nach Abgerechneten suchen
        /// </summary>
        public bool IsAbgerechnet { get; set; }
        /// <summary>
        /// Befüller: andere Herkunft wenn false
        /// </summary>
        public bool IsAndereHerkunft { get; set; }
        /// <summary>
        /// Freitext-Filter, NULL wenn kein Filter definiert/null wenn keine Filter
        /// </summary>
        public string FilterText { get; set; }
        /// <summary>
        /// Text in welchem Feld der Freitext gesucht wird (Freitext-Filter)
        /// </summary>
        public FilterArten FilterArt { get; set; }
        /// <summary>
        /// Liste der gefundenen Fuellzettel
        /// </summary>
        public ObservableCollection<vmFuellzettelSuchergebnis> FuellzettelSuchergebnisse { get; set; }

        /// <summary>
        /// Mögliche Filterarten
        /// </summary>
        public enum FilterArten
        {
			/// <summary>
			/// Alle Filter auf Standardwert setzen
			/// </summary>
			Alle = 0,
			/// <summary>
			/// Automatennummer setzen
			/// </summary>
			Automatennummer,
			/// <summary>
			/// Automatenkennung setzen
			/// </summary>
			Automatenkennung,
			/// <summary>
			/// Automatenbezeichnung
			/// </summary>
			Automatenbezeichnung,
			/// <summary>
			/// Kundennummer
			/// </summary>
			Kundennummer, 
            /// <summary>
            /// Kundenbezeichnung
            /// </summary>
            Kundenbezeichnung,
			/// <summary>
			/// Befüller
			/// </summary>
			Befüller, 
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public vmFuellzettelSuche()
        {
            // The search starts limited to 500 hits.
            Max500 = true;
            IsAbgerechnet = false;
            IsAndereHerkunft = false;
            FilterText = null;
            // Alle has the value 0, which is also what an unset FilterArten holds.
            FilterArt = FilterArten.Alle;
            // The list is created here so that results can be added without a null check, unless a
            // caller replaces it through the public setter.
            FuellzettelSuchergebnisse = new ObservableCollection<vmFuellzettelSuchergebnis>();
        }
    }
}
