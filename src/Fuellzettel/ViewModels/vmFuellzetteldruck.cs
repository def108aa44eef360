/*
 * Collects the options for printing fill slips and related documents: employees, tours, a date
 * range, a sort order, and a document type and printer for each document. It then runs the print
 * through a progress dialog. The constructor loads the lists from the database layer and builds
 * one Druckbeleg per document with a default printer. It then overlays stored preferences and
 * finally sets the week-based dates and the filter child. BelegeDrucken checks the choices, warns
 * about machines without a fill-slip report, shows the dialog with this instance, and saves
 * preferences only when the dialog returns true.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Views;
using zenlera.Vending.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace zenlera.Vending.Fuellzettel.ViewModels
{
    public class vmFuellzetteldruck : vmBase
    {
        /// <summary>
        /// Sentinel inserted at index 0 of BelegdruckListe; when DruckFuellzettel.Beleg equals it,
        /// the report is taken per machine and BelegeDrucken checks which machines have none set.
        /// </summary>
        public static readonly string FuellzettelAusAutomat = "[Aus Automat ermitteln]";

        #region Felder

        private List<vmSelectableViewModel> mitarbeiterList = null;
        private List<vmSelectableViewModel> tourList = null;
        private List<string> belegdruckListe = null;

        #endregion Felder

        public int? FuellzettelVon { get; set; }
        public int? FuellzettelBis { get; set; }

        public DateTime? DatumVon { get; set; }
        public DateTime? DatumBis { get; set; }

        public vmFuellzetteldruckFilterLadevorschlagsliste VmFilterLadevorschlagsliste { get; set; }

        /// <summary>
        /// Keys are the strings held in Sortierung and saved as a preference, values are the labels
        /// shown; the default in loadPreferences must equal one of these keys.
        /// </summary>
        public Dictionary<string, string> SortierungListe { get; } = new Dictionary<string, string>()
        {
            { "ttt.Tour, ttt.Reihenfolge", "Toureintrag" },
            { "o.Objektkennung", "Automatenkennung" },
            { "o.Kto", "Kunde" }
        };

        public List<vmSelectableViewModel> MitarbeiterList
        {
            get { return mitarbeiterList; }
            set { SetProperty(ref mitarbeiterList, value); }
        }

        public List<vmSelectableViewModel> TourList
        {
            get { return tourList; }
            set { SetProperty(ref tourList, value); }
        }

        /// <summary>
        /// An empty selection means all employees: with nothing selected the whole MitarbeiterList
        /// is returned, so the result is null or empty only when the list itself is. SelectedTouren
        /// follows the same rule for tours.
        /// </summary>
        public List<vmSelectableViewModel> SelectedMitarbeiter
        {
            get
            {
                List<vmSelectableViewModel> tmpResult = MitarbeiterList?.GetSelectedItems();
                if (tmpResult == null || tmpResult.Count == 0)
                    tmpResult = MitarbeiterList;

                return tmpResult;
            }
        }

        public List<vmSelectableViewModel> SelectedTouren
        {
            get
            {
                List<vmSelectableViewModel> tmpResult = TourList?.GetSelectedItems();
                if (tmpResult == null || tmpResult.Count == 0)
                    tmpResult = TourList;

                return tmpResult;
            }
        }

        public List<string> BelegdruckListe
        {
            get { return belegdruckListe; }
            set { SetProperty(ref belegdruckListe, value); }
        }

        public List<Models.Drucker> DruckerListe { get; private set; }

        public List<Models.Drucker> DruckerListeAutomat { get; private set; }

        public Models.Druckbeleg DruckTagesuebersicht { get; set; }
        public Models.Druckbeleg DruckDeckblatt { get; set; }
        public Models.Druckbeleg DruckLadevorschlagsliste { get; set; }
        public Models.Druckbeleg DruckRuecknahmezettel { get; set; }
        public Models.Druckbeleg DruckFuellzettel { get; set; }
        public Models.Druckbeleg DruckKontrollzettel { get; set; }

        public string Sortierung { get; set; }
        public string Periode { get; set; }
        public string Hinweistext { get; set; }

        public vmFuellzetteldruck()
        {
            // The document list is filled first because DruckFuellzettel below takes its default
            // Beleg from index 0, which after the Insert is always FuellzettelAusAutomat.
            belegdruckListe = AppCore.DBLayerG.GetEtikettenListe("zenlera.Vending.Fuellzettel", "Fuellzettel");
            belegdruckListe.Insert(0, FuellzettelAusAutomat);
            mitarbeiterList = AppCore.DBLayerFZ.GetMitarbeiter(null, false).ToSelectableViewModel<MitarbeiterFZ>("Nummer", "Matchcode");
            tourList = AppCore.DBLayerG.GetTouren(null).ToSelectableViewModel<Tour>("ID", "Bezeichnung");

            DruckerListe = Models.Drucker.GetDruckerListe();
            DruckerListe.Insert(0, Models.Drucker.Standarddrucker);

            // Unlike DruckerListe, this list starts with AusDruckerkonfig and then
            // Standarddrucker, for documents whose printer may come from the machine
            // configuration.
            DruckerListeAutomat = Models.Drucker.GetDruckerListe();
            DruckerListeAutomat.Insert(0, Models.Drucker.AusDruckerkonfig);
            DruckerListeAutomat.Insert(1, Models.Drucker.Standarddrucker);

            DruckTagesuebersicht = new Models.Druckbeleg(Models.Drucker.Standarddrucker, "Tagesuebersicht");
            DruckDeckblatt = new Models.Druckbeleg(Models.Drucker.Standarddrucker, "Deckblatt");
            DruckRuecknahmezettel = new Models.Druckbeleg(Models.Drucker.Standarddrucker, "Ruecknahmezettel");
            DruckLadevorschlagsliste = new Models.Druckbeleg(Models.Drucker.Standarddrucker, "Ladevorschlagsliste");
            DruckFuellzettel = new Models.Druckbeleg(Models.Drucker.AusDruckerkonfig, belegdruckListe.Count > 0 ? belegdruckListe[0] : null);
            DruckKontrollzettel = new Models.Druckbeleg(Models.Drucker.AusDruckerkonfig, "Kontrollzettel");

            // Loaded only after every Druckbeleg and printer list exists, since loadPreferences
            // writes into those objects and searches DruckerListe; the values set above are the
            // defaults it overrides.
            loadPreferences();

            // The dates are not stored as preferences and are reset on each construction: the
            // start of the current week with Monday as first day, and DatumBis five days later, a
            // Saturday when DatumVon is a Monday.
            DatumVon = DateTime.Now.Date.StartOfWeek(DayOfWeek.Monday);
            DatumBis = DatumVon.Value.AddDays(5);

            // Created last because the filter keeps this instance and later passes it to the
            // database layer when loading customers.
            VmFilterLadevorschlagsliste = new vmFuellzetteldruckFilterLadevorschlagsliste(this);
        }

        public List<vmSelectableViewModel> GetSelectedMitarbeiter()
        {
            List<vmSelectableViewModel> vmMitarbeiter = null;

            if (SelectedMitarbeiter != null && SelectedMitarbeiter.Count > 0)
                vmMitarbeiter = SelectedMitarbeiter;
            else
                vmMitarbeiter = MitarbeiterList;

            return vmMitarbeiter;
        }

        /// <summary>
        /// Returns false without a message when a date, the employees or the tours are missing; no
        /// preferences are saved on any false path.
        /// </summary>
        public bool BelegeDrucken()
        {
            if (!DatumVon.HasValue || !DatumBis.HasValue)
                return false;
            if (SelectedMitarbeiter == null || SelectedMitarbeiter.Count == 0)
                return false;
            if (TourList == null || TourList.Count == 0)
                return false;

            // Caps the machine names shown in the warning: with 45 machines the message lists the
            // first 30 and appends " und 15 weitere...".
            int tmpMaxMsgItems = 30;
            // Machines without a set report are fetched only when the fill slip is enabled and
            // taken per machine; any answer but Yes stops before the dialog opens.
            if (DruckFuellzettel.IsEnabled && DruckFuellzettel.Beleg == vmFuellzetteldruck.FuellzettelAusAutomat)
            {
                List<string> tmpNone = AppCore.DBLayerFZ.CheckObjektFuellzettelReportGefuellt(SelectedMitarbeiter, SelectedTouren, DatumVon, DatumBis);
                if (tmpNone != null && tmpNone.Count() > 0)
                {
                    if (MessageBox.Show("Bei folgenden Automaten ist kein Füllzettelbeleg eingestellt und werden nicht gedruckt:" + Environment.NewLine +
                            String.Join(", ", tmpNone.Take(tmpMaxMsgItems)) + (tmpNone.Count > tmpMaxMsgItems ? $" und {tmpNone.Count - tmpMaxMsgItems} weitere..." : null) + Environment.NewLine + Environment.NewLine +
                            "Möchten Sie trotzdem fortfahren?", "Füllzettel für Bargeldabrechnung", MessageBoxButton.YesNo, MessageBoxImage.Question
                        ) != MessageBoxResult.Yes)
                        return false;
                }
            }

            // The dialog receives this view model; any result other than true reports the abort
            // and skips saving preferences.
            vFuellzettelDruckprozessDialog dlg = new vFuellzettelDruckprozessDialog();
            if  (dlg.ShowDialog(this) != true)
            {
                MessageBox.Show("Der Druckvorgang wurde abgebrochen.", "zenlera Vending", MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            MessageBox.Show("Der Druckvorgang ist abgeschlossen", "Vorgang abgeschlossen", MessageBoxButton.OK, MessageBoxImage.Information);

            // Preferences are stored only after a completed print, so choices from a cancelled run
            // are not remembered.
            savePreferences();

            return true;
        }

        #region Preferences

        private void loadPreferences()
        {
            // When ToBool yields no value, GetValueOrDefault(true) leaves the document enabled.
            DruckTagesuebersicht.IsEnabled = AppCore.GetPreference(this, "TagesuebersicherEnabled").ToBool().GetValueOrDefault(true);
            DruckDeckblatt.IsEnabled = AppCore.GetPreference(this, "DeckblattEnabled").ToBool().GetValueOrDefault(true);
            DruckLadevorschlagsliste.IsEnabled = AppCore.GetPreference(this, "LadevorschlagslisteEnabled").ToBool().GetValueOrDefault(true);
            DruckRuecknahmezettel.IsEnabled = AppCore.GetPreference(this, "RuecknahmezettelEnabled").ToBool().GetValueOrDefault(true);
            DruckKontrollzettel.IsEnabled = AppCore.GetPreference(this, "KontrollzettelEnabled").ToBool().GetValueOrDefault(true);
            DruckFuellzettel.IsEnabled = AppCore.GetPreference(this, "FuellzettelEnabled").ToBool().GetValueOrDefault(true);
            // The third argument is the fallback, so without a stored value Beleg keeps the
            // FuellzettelAusAutomat default from the constructor.
            DruckFuellzettel.Beleg = AppCore.GetPreference(this, "FuellzettelBeleg", DruckFuellzettel.Beleg);

            // Printers are matched by Name within DruckerListe only; a stored name not found there
            // falls back to Standarddrucker here and to AusDruckerkonfig for the Kontrollzettel
            // and Fuellzettel lines below.
            DruckTagesuebersicht.Drucker = DruckerListe.FirstOrDefault(x => x.Name == AppCore.GetPreference(this, "TagesuebersicherDrucker")) ?? Models.Drucker.Standarddrucker;
            DruckDeckblatt.Drucker = DruckerListe.FirstOrDefault(x => x.Name == AppCore.GetPreference(this, "DeckblattDrucker")) ?? Models.Drucker.Standarddrucker;
            DruckLadevorschlagsliste.Drucker = DruckerListe.FirstOrDefault(x => x.Name == AppCore.GetPreference(this, "LadevorschlagslisteDrucker")) ?? Models.Drucker.Standarddrucker;
            DruckRuecknahmezettel.Drucker = DruckerListe.FirstOrDefault(x => x.Name == AppCore.GetPreference(this, "RuecknahmezettelDrucker")) ?? Models.Drucker.Standarddrucker;
            DruckKontrollzettel.Drucker = DruckerListe.FirstOrDefault(x => x.Name == AppCore.GetPreference(this, "KontrollzettelDrucker")) ?? Models.Drucker.AusDruckerkonfig;
            DruckFuellzettel.Drucker = DruckerListe.FirstOrDefault(x => x.Name == AppCore.GetPreference(this, "FuellzettelDrucker")) ?? Models.Drucker.AusDruckerkonfig;

            // Without a stored value the sort uses the tour order key, the first entry of
            // SortierungListe.
            Sortierung = AppCore.GetPreference(this, "Sortierung", "ttt.Tour, ttt.Reihenfolge");
            Periode = AppCore.GetPreference(this, "Periode");
            Hinweistext = AppCore.GetPreference(this, "Hinweistext");
        }

        private void savePreferences()
        {
            // Each key must match its counterpart in loadPreferences exactly, including the
            // "Tagesuebersicher" spelling; printers are stored by Name, which is how
            // loadPreferences finds them again.
            AppCore.SetPreference(this, "TagesuebersicherEnabled", DruckTagesuebersicht.IsEnabled);
            AppCore.SetPreference(this, "DeckblattEnabled", DruckDeckblatt.IsEnabled);
            AppCore.SetPreference(this, "LadevorschlagslisteEnabled", DruckLadevorschlagsliste.IsEnabled);
            AppCore.SetPreference(this, "RuecknahmezettelEnabled", DruckRuecknahmezettel.IsEnabled);
            AppCore.SetPreference(this, "KontrollzettelEnabled", DruckKontrollzettel.IsEnabled);
            AppCore.SetPreference(this, "FuellzettelEnabled", DruckFuellzettel.IsEnabled);
            AppCore.SetPreference(this, "FuellzettelBeleg", DruckFuellzettel.Beleg);

            AppCore.SetPreference(this, "TagesuebersicherDrucker", DruckTagesuebersicht.Drucker?.Name);
            AppCore.SetPreference(this, "DeckblattDrucker", DruckDeckblatt.Drucker?.Name);
            AppCore.SetPreference(this, "LadevorschlagslisteDrucker", DruckLadevorschlagsliste.Drucker?.Name);
            AppCore.SetPreference(this, "RuecknahmezettelDrucker", DruckRuecknahmezettel.Drucker?.Name);
            AppCore.SetPreference(this, "KontrollzettelDrucker", DruckKontrollzettel.Drucker?.Name);
            AppCore.SetPreference(this, "FuellzettelDrucker", DruckFuellzettel.Drucker?.Name);

            AppCore.SetPreference(this, "Sortierung", Sortierung);
            AppCore.SetPreference(this, "Periode", Periode);
            AppCore.SetPreference(this, "Hinweistext", Hinweistext);
        }

        #endregion Preferences
    }
}
