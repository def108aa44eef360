/*
 * Code-behind for a weekly tour planning window with seven day columns. It replaces the shared
 * weekly view model on AppCore and gives each day view model this window's message box and
 * template-loading callbacks. It then handles employee and tour selection, week navigation,
 * templates, saving and printing. Most actions that leave the current week or employee first write
 * all seven days through btnWocheSave_Click and mniSave_Executed, which uses one database
 * transaction. Choosing a tour does not filter entries; it dims other tours' entries by opacity.
 * Shortcuts and other handlers call many handlers with null sender and arguments, so those
 * parameters must stay unused.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using zenlera.Tourenplanung;
using zenlera.Vending.Fuellzettel.Views;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using zenlera.Vending;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using combit.Reporting;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vWochentourenplanung.xaml
    /// </summary>
    public partial class vWochentourenplanung : Window
    {
        /// <summary>
        /// Helper windows are created once with this window and reused for every call;
        /// Window_Closing calls ForceClose on each of them.
        /// </summary>
        private vObjektAuswahl vObjektAuswahl = new vObjektAuswahl();
        private vVorlageLaden winVorlageLaden = new vVorlageLaden();
        private vVorlageSpeichern winVorlageSpeichern = new vVorlageSpeichern();
        private vDatePicker winDatePicker = new vDatePicker();

        /// <summary>
        /// Given to every day view model as MessageBoxAction, so day columns can show the extended
        /// message box owned by this window; note that title and message are passed to Show in the
        /// opposite order from this method's parameters.
        /// </summary>
        private vMessageBoxExt.MessageBoxExtResults MessageBoxExtAction(string _Title, string _Message)
        {
            return vMessageBoxExt.Show(this, _Message, _Title);
        }

        /// <summary>
        /// Adds a week template's entries to the days now shown, reached through each day's
        /// LoadWochentagVorlageAction. It only adds entries and never removes existing ones.
        /// Entries are kept only if their tour belongs to the selected employee and their date
        /// matches one of the seven days.
        /// </summary>
        private void LoadWochentagVorlage(vmWochenVorlage _WochenVorlage)
        {
            // An employee is required because template entries are checked against that employee's
            // tours.
            if (AppCore.VMTourenuebersicht.Mitarbeiter == null)
            {
                MessageBox.Show("Bitte wählen Sie einen Mitarbeiter", "Kein Mitarbeiter gewählt", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Maps each shown day's Datum to its view model so an entry goes to the column with an
            // exactly equal DateTime, time part included; the seven dates must be distinct, since
            // Dictionary.Add throws on a duplicate key.
            Dictionary<DateTime, vmWochentag> _dctWochentage = new Dictionary<DateTime, vmWochentag>();

            _dctWochentage.Add(AppCore.VMTourenuebersicht.Wochentag1.Datum, AppCore.VMTourenuebersicht.Wochentag1);
            _dctWochentage.Add(AppCore.VMTourenuebersicht.Wochentag2.Datum, AppCore.VMTourenuebersicht.Wochentag2);
            _dctWochentage.Add(AppCore.VMTourenuebersicht.Wochentag3.Datum, AppCore.VMTourenuebersicht.Wochentag3);
            _dctWochentage.Add(AppCore.VMTourenuebersicht.Wochentag4.Datum, AppCore.VMTourenuebersicht.Wochentag4);
            _dctWochentage.Add(AppCore.VMTourenuebersicht.Wochentag5.Datum, AppCore.VMTourenuebersicht.Wochentag5);
            _dctWochentage.Add(AppCore.VMTourenuebersicht.Wochentag6.Datum, AppCore.VMTourenuebersicht.Wochentag6);
            _dctWochentage.Add(AppCore.VMTourenuebersicht.Wochentag7.Datum, AppCore.VMTourenuebersicht.Wochentag7);

            // Builds a lookup of the employee's tour ids; the ContainsKey check keeps the first
            // tour of a repeated IdTour instead of letting Add throw.
            List<vmTour> _tourenListe = AppCore.DBLayer.GetTourByMitarbeiter(AppCore.VMTourenuebersicht.Mitarbeiter);
            Dictionary<string, vmTour> _dctMitarbeiterTouren = new Dictionary<string, vmTour>();
            // Counts skipped entries per unknown tour id, next to the overall count kept in
            // _ungueltigeToureintraege.
            Dictionary<string, int> _dctUngueltigeTouren = new Dictionary<string, int>();
            int _ungueltigeToureintraege = 0;


            foreach (vmTour _tour in _tourenListe)
            {
                if (!_dctMitarbeiterTouren.ContainsKey(_tour.IdTour)) 
                {
                    _dctMitarbeiterTouren.Add(_tour.IdTour, _tour);
                }
            }

            // Template positions are requested for the current StartDatum; a null result is
            // handled like an empty template and adds nothing.
            List<vmToureintrag> _vorlageToureintraege = AppCore.DBLayer.GetWochenVorlagePositionen(_WochenVorlage, AppCore.VMTourenuebersicht.StartDatum);
            if (_vorlageToureintraege != null)
            {
                foreach (vmToureintrag _eintrag in _vorlageToureintraege)
                {
                    // An entry whose tour is not one of the employee's is counted and skipped; for
                    // example three entries of an unassigned tour "T9" give a total of 3 and a
                    // per-tour count of 3 for "T9".
                    if (!_dctMitarbeiterTouren.ContainsKey(_eintrag.Tour))
                    {
                        _ungueltigeToureintraege++;

                        if (!_dctUngueltigeTouren.ContainsKey(_eintrag.Tour))
                            _dctUngueltigeTouren.Add(_eintrag.Tour, 1);
                        else
                            _dctUngueltigeTouren[_eintrag.Tour] = _dctUngueltigeTouren[_eintrag.Tour] + 1;

                        continue;
                    }

                    // Entries dated outside the seven shown days are dropped without being counted
                    // or reported.
                    if (!_dctWochentage.ContainsKey(_eintrag.Datum))
                        continue;
                    _dctWochentage[_eintrag.Datum].Toureintraege.Add(_eintrag);
                    // Each added entry raises the visit count of its object number in the shared
                    // dctObjektBesuche, or creates that object with a count of 1; an object added
                    // twice from the template ends up 2 higher than before.
                    if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(_eintrag.Objektnummer))
                        AppCore.VMTourenuebersicht.dctObjektBesuche[_eintrag.Objektnummer].AnzahlBesuche = AppCore.VMTourenuebersicht.dctObjektBesuche[_eintrag.Objektnummer].AnzahlBesuche + 1;
                    else
                        AppCore.VMTourenuebersicht.dctObjektBesuche.Add(_eintrag.Objektnummer, new vmObjektBesuche(_eintrag.Objektnummer, 1));
                }
            }

            // Only skipped tours are reported: a count of 1 selects the singular title and text,
            // and any higher count, say 4, is inserted into the plural text through {0}.
            if (_ungueltigeToureintraege > 0)
            {
                MessageBox.Show(_ungueltigeToureintraege == 1 ? "In der Vorlage gab es ein Toureintrag aus einer Tour, die dem Mitarbeiter nicht zugeordnet ist. Dieser Eintrag wurde nicht berücksichtigt" : string.Format("In der Vorlage waren {0} Toureinträge aus Touren, die nicht dem Mitarbeiter zugeordnet sind. Diese Einträge wurden nicht berücksichtigt.", _ungueltigeToureintraege), _ungueltigeToureintraege == 1 ? "Ungültiger Toureintrag" : "Ungültige Toureinträge", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Each construction replaces AppCore.VMTourenuebersicht with a new view model built for
        /// DateTime.Now and registers this window in AppCore.VWochentourenplanung, so other code
        /// reaching AppCore sees this instance.
        /// </summary>
        public vWochentourenplanung()
        {
            InitializeComponent();

            AppCore.VMTourenuebersicht = new vmTourenuebersicht(DateTime.Now);
            AppCore.VWochentourenplanung = this;

            // The callbacks are wired before DataContext is set and before any template can be
            // loaded, because the day view models call back into this window through them.
            AppCore.VMTourenuebersicht.Wochentag1.MessageBoxAction = MessageBoxExtAction;
            AppCore.VMTourenuebersicht.Wochentag2.MessageBoxAction = MessageBoxExtAction;
            AppCore.VMTourenuebersicht.Wochentag3.MessageBoxAction = MessageBoxExtAction;
            AppCore.VMTourenuebersicht.Wochentag4.MessageBoxAction = MessageBoxExtAction;
            AppCore.VMTourenuebersicht.Wochentag5.MessageBoxAction = MessageBoxExtAction;
            AppCore.VMTourenuebersicht.Wochentag6.MessageBoxAction = MessageBoxExtAction;
            AppCore.VMTourenuebersicht.Wochentag7.MessageBoxAction = MessageBoxExtAction;

            AppCore.VMTourenuebersicht.Wochentag1.LoadWochentagVorlageAction = LoadWochentagVorlage;
            AppCore.VMTourenuebersicht.Wochentag2.LoadWochentagVorlageAction = LoadWochentagVorlage;
            AppCore.VMTourenuebersicht.Wochentag3.LoadWochentagVorlageAction = LoadWochentagVorlage;
            AppCore.VMTourenuebersicht.Wochentag4.LoadWochentagVorlageAction = LoadWochentagVorlage;
            AppCore.VMTourenuebersicht.Wochentag5.LoadWochentagVorlageAction = LoadWochentagVorlage;
            AppCore.VMTourenuebersicht.Wochentag6.LoadWochentagVorlageAction = LoadWochentagVorlage;
            AppCore.VMTourenuebersicht.Wochentag7.LoadWochentagVorlageAction = LoadWochentagVorlage;

            this.DataContext = AppCore.VMTourenuebersicht;

            // Loads the employee list, then selects the first view entry; when that changes the
            // index, cmbAnsichten_SelectionChanged applies the weekend column layout.
            btnRefreshTouren_Click(null, null);
            cmbAnsichten.SelectedIndex = 0;
        }

        /// <summary>
        /// The shown week is saved first, but only when an employee is selected; then the view
        /// model changes week and the current tour's dimming is reapplied to the entries now shown.
        /// </summary>
        private void btnPrevWoche_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
                btnWocheSave_Click(null, null);
            AppCore.VMTourenuebersicht.VorigeWoche();
            cmbTouren_SelectionChanged(null, null);
        }

        private void btnNextWoche_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
                btnWocheSave_Click(null, null);
            AppCore.VMTourenuebersicht.NaechsteWoche();
            cmbTouren_SelectionChanged(null, null);
        }

        private void btnRefreshTouren_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the employee combo's items with a fresh list from the database layer; also
            // reached through the constructor and mniRefreshTouren_Executed.
            cmbMitarbeiter.ItemsSource = AppCore.DBLayer.GetMitarbeiter();
        }

        private void cmbAnsichten_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Compares the x:Name of the selected ComboBoxItem: "cbi7TageWoche" shows day columns
            // 6 and 7 with a minimum width of 200, and any other item collapses them with a
            // minimum width of 0.
            if (cmbAnsichten.SelectedItem<ComboBoxItem>().GetStringProperty("Name") == "cbi7TageWoche")
            {
                // Zeige die Wochenenden an
                colWochentag6.MinWidth = 200;
                colWochentag6.Width = new GridLength(1, GridUnitType.Auto);

                colWochentag7.MinWidth = 200;
                colWochentag7.Width = new GridLength(1, GridUnitType.Auto);

                ucWochentag6.Visibility = Visibility.Visible;
                ucWochentag7.Visibility = Visibility.Visible;
            }
            else
            {
                // Blende die Wochenenden aus
                colWochentag6.MinWidth = 0;
                colWochentag6.Width = new GridLength(1, GridUnitType.Auto);

                colWochentag7.MinWidth = 0;
                colWochentag7.Width = new GridLength(1, GridUnitType.Auto);

                ucWochentag6.Visibility = Visibility.Collapsed;
                ucWochentag7.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The save runs before Mitarbeiter changes, so the week being left is stored under the
        /// employee it belongs to.
        /// </summary>
        private void cmbMitarbeiter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
                btnWocheSave_Click(null, null);
            vmMitarbeiter _mitarbeiter = cmbMitarbeiter.SelectedItem<vmMitarbeiter>();
            // A null selection clears the tour list and Mitarbeiter, so later saves and the
            // template loader stop at their employee check.
            if (_mitarbeiter == null)
            {
                // Dieser Fall kann eigentlich nur auftreten, wenn eine ungültige Mitarbeiternummer eingegeben wurde
                cmbTouren.ItemsSource = null;
                AppCore.VMTourenuebersicht.Mitarbeiter = null;
            }
            else
            {
                // The new employee's tour list becomes the combo source, and setting SelectedIndex
                // to 0 selects the first tour, which updates the dimming through
                // cmbTouren_SelectionChanged.
                cmbTouren.ItemsSource = _mitarbeiter.TourenListe;
                AppCore.VMTourenuebersicht.Mitarbeiter = _mitarbeiter.IdMitarbeiter;
                cmbTouren.SelectedIndex = 0;
            }
        }

        private void cmbTouren_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the selected tour and sets each entry's opacity: 1 when the entry's tour
            // matches, when "--- Alle ---" is chosen or when nothing is selected, otherwise 0.2;
            // with tour "T2" selected, an entry of "T1" gets 0.2.
            string _tour = cmbTouren.SelectedItem<string>();
            AppCore.VMTourenuebersicht.Tour = _tour;

            // Day view models are read from the day controls' DataContext and cast to vmWochentag,
            // so each control must carry one or the cast throws.
            vmWochentag _wochentag = (vmWochentag)ucWochentag1.DataContext;
            foreach (vmToureintrag _eintrag in _wochentag.Toureintraege)
                _eintrag.ItemOpacity = _eintrag.Tour == _tour || _tour == "--- Alle ---" || null==_tour ? 1 : 0.2;
            _wochentag = (vmWochentag)ucWochentag2.DataContext;
            foreach (vmToureintrag _eintrag in _wochentag.Toureintraege)
                _eintrag.ItemOpacity = _eintrag.Tour == _tour || _tour == "--- Alle ---" || null == _tour ? 1 : 0.2;
            _wochentag = (vmWochentag)ucWochentag3.DataContext;
            foreach (vmToureintrag _eintrag in _wochentag.Toureintraege)
                _eintrag.ItemOpacity = _eintrag.Tour == _tour || _tour == "--- Alle ---" || null == _tour ? 1 : 0.2;
            _wochentag = (vmWochentag)ucWochentag4.DataContext;
            foreach (vmToureintrag _eintrag in _wochentag.Toureintraege)
                _eintrag.ItemOpacity = _eintrag.Tour == _tour || _tour == "--- Alle ---" || null == _tour ? 1 : 0.2;
            _wochentag = (vmWochentag)ucWochentag5.DataContext;
            foreach (vmToureintrag _eintrag in _wochentag.Toureintraege)
                _eintrag.ItemOpacity = _eintrag.Tour == _tour || _tour == "--- Alle ---" || null == _tour ? 1 : 0.2;
            _wochentag = (vmWochentag)ucWochentag6.DataContext;
            foreach (vmToureintrag _eintrag in _wochentag.Toureintraege)
                _eintrag.ItemOpacity = _eintrag.Tour == _tour || _tour == "--- Alle ---" || null == _tour ? 1 : 0.2;
            _wochentag = (vmWochentag)ucWochentag7.DataContext;
            foreach (vmToureintrag _eintrag in _wochentag.Toureintraege)
                _eintrag.ItemOpacity = _eintrag.Tour == _tour || _tour == "--- Alle ---" || null == _tour ? 1 : 0.2;
        }

        /// <summary>
        /// Writes all seven days for the selected employee in one transaction, calling
        /// UpdateIndizes on each day before SaveTagestour stores its entries under that day's
        /// Datum. Any exception rolls back every day's write and is shown to the user. Public, and
        /// reached from buttons, shortcuts, navigation and closing.
        /// </summary>
        public void mniSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Without an employee the user gets an error message and nothing is written.
            if (string.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
            {
                MessageBox.Show("Es wurde kein Mitarbeiter ausgewählt. Daher können diese Toureinträge nicht sinnvoll gespeichert werden.", "Kein Mitarbeiter gewählt", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                AppCore.DBLayer.Mandant.MainDevice.GenericConnection.BeginTransaction();

                vmWochentag _wochentag = (vmWochentag)ucWochentag1.DataContext;
                _wochentag.UpdateIndizes();
                AppCore.DBLayer.SaveTagestour(AppCore.VMTourenuebersicht.Mitarbeiter, _wochentag.Datum, _wochentag.Toureintraege);

                _wochentag = (vmWochentag)ucWochentag2.DataContext;
                _wochentag.UpdateIndizes();
                AppCore.DBLayer.SaveTagestour(AppCore.VMTourenuebersicht.Mitarbeiter, _wochentag.Datum, _wochentag.Toureintraege);

                _wochentag = (vmWochentag)ucWochentag3.DataContext;
                _wochentag.UpdateIndizes();
                AppCore.DBLayer.SaveTagestour(AppCore.VMTourenuebersicht.Mitarbeiter, _wochentag.Datum, _wochentag.Toureintraege);

                _wochentag = (vmWochentag)ucWochentag4.DataContext;
                _wochentag.UpdateIndizes();
                AppCore.DBLayer.SaveTagestour(AppCore.VMTourenuebersicht.Mitarbeiter, _wochentag.Datum, _wochentag.Toureintraege);

                _wochentag = (vmWochentag)ucWochentag5.DataContext;
                _wochentag.UpdateIndizes();
                AppCore.DBLayer.SaveTagestour(AppCore.VMTourenuebersicht.Mitarbeiter, _wochentag.Datum, _wochentag.Toureintraege);

                _wochentag = (vmWochentag)ucWochentag6.DataContext;
                _wochentag.UpdateIndizes();
                AppCore.DBLayer.SaveTagestour(AppCore.VMTourenuebersicht.Mitarbeiter, _wochentag.Datum, _wochentag.Toureintraege);

                _wochentag = (vmWochentag)ucWochentag7.DataContext;
                _wochentag.UpdateIndizes();
                AppCore.DBLayer.SaveTagestour(AppCore.VMTourenuebersicht.Mitarbeiter, _wochentag.Datum, _wochentag.Toureintraege);

                AppCore.DBLayer.Mandant.MainDevice.GenericConnection.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rollback covers the days already written in this call, so a failure on a later
                // day leaves none of the week stored.
                AppCore.DBLayer.Mandant.MainDevice.GenericConnection.RollbackTransaction();
                ex.Show();
            }
        }

        private void mniInsert_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Shows the reused object selection window with this window as owner, using its own
            // Show overload.
            vObjektAuswahl.Show(this);
        }

        private void mniInsertKunde_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The customer picker is a new window for each call and opened modally.
            vKundePicker _rechnungPicker = new vKundePicker();
            _rechnungPicker.ShowDialog();
        }

        private void mniInsertVKBelege_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The sales document picker is also created fresh for each call and opened modally.
            vVKBelegePicker _VKBelegePicker = new vVKBelegePicker();
            _VKBelegePicker.ShowDialog();
        }

        /// <summary>
        /// On closing, the week is saved when an employee is selected, then each reused helper
        /// window is closed through ForceClose.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!string.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
                btnWocheSave_Click(null, null);
            vObjektAuswahl.ForceClose();
            winVorlageSpeichern.ForceClose();
            winVorlageLaden.ForceClose();
            winDatePicker.ForceClose();
        }

        /// <summary>
        /// Collects the entries of all seven days into one flat list in day order, after each day's
        /// UpdateIndizes, and passes it with StartDatum to the template save dialog; unlike saving,
        /// no employee is required.
        /// </summary>
        private void mniSaveVorlage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<vmToureintrag> _vorlageToureintraege = new List<vmToureintrag>();
            AppCore.VMTourenuebersicht.Wochentag1.UpdateIndizes();
            _vorlageToureintraege.AddRange(AppCore.VMTourenuebersicht.Wochentag1.Toureintraege);
            AppCore.VMTourenuebersicht.Wochentag2.UpdateIndizes();
            _vorlageToureintraege.AddRange(AppCore.VMTourenuebersicht.Wochentag2.Toureintraege);
            AppCore.VMTourenuebersicht.Wochentag3.UpdateIndizes();
            _vorlageToureintraege.AddRange(AppCore.VMTourenuebersicht.Wochentag3.Toureintraege);
            AppCore.VMTourenuebersicht.Wochentag4.UpdateIndizes();
            _vorlageToureintraege.AddRange(AppCore.VMTourenuebersicht.Wochentag4.Toureintraege);
            AppCore.VMTourenuebersicht.Wochentag5.UpdateIndizes();
            _vorlageToureintraege.AddRange(AppCore.VMTourenuebersicht.Wochentag5.Toureintraege);
            AppCore.VMTourenuebersicht.Wochentag6.UpdateIndizes();
            _vorlageToureintraege.AddRange(AppCore.VMTourenuebersicht.Wochentag6.Toureintraege);
            AppCore.VMTourenuebersicht.Wochentag7.UpdateIndizes();
            _vorlageToureintraege.AddRange(AppCore.VMTourenuebersicht.Wochentag7.Toureintraege);


            winVorlageSpeichern.ShowDialog(this, AppCore.VMTourenuebersicht.StartDatum, _vorlageToureintraege);
        }

        private void mniOpenVorlage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the template loading window with the current employee id, which may be null
            // when no employee is selected.
            winVorlageLaden.Show(this, AppCore.VMTourenuebersicht.Mitarbeiter);
        }

        private void btnWocheDatum_Click(object sender, RoutedEventArgs e)
        {
            // The start date changes only when the dialog returns true and a date was picked; a
            // null dialog result counts as false, and .Date drops any time part before
            // SetStartdatum.
            if (winDatePicker.ShowDialog(this, AppCore.VMTourenuebersicht.StartDatum).GetValueOrDefault() && winDatePicker.SelectedDate.HasValue)
            {
                AppCore.VMTourenuebersicht.SetStartdatum(winDatePicker.SelectedDate.Value.Date);
                cmbTouren_SelectionChanged(null, null);
            }
        }

        private void mniGotoDatum_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            btnWocheDatum_Click(null, null);
        }

        private void mniRefreshTouren_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            btnRefreshTouren_Click(null, null);
        }

        private void btnRefreshTagestourEintraege_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the day entries by passing the current StartDatum back to SetStartdatum;
            // unlike week navigation, nothing is saved first.
            AppCore.VMTourenuebersicht.SetStartdatum(AppCore.VMTourenuebersicht.StartDatum);
        }

        private void mniRefreshTagestourEintraege_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            btnRefreshTagestourEintraege_Click(null, null);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The outer test accepts any modifiers that include Ctrl. Exactly Ctrl+Shift maps O
            // and S to loading and saving templates without setting e.Handled. Every other Ctrl
            // combination, Ctrl+Alt included, uses the second table.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
                {
                    switch (e.Key)
                    {
                        case Key.O: btnVorlageLaden_Click(null, null); break;
                        case Key.S: btnVorlageSave_Click(null, null); break;
                    }
                }
                else
                {
                    // These shortcuts set e.Handled before acting so the key does not also reach
                    // the focused control.
                    switch (e.Key)
                    {
                        case Key.Left:
                            e.Handled = true;
                            btnPrevWoche_Click(null, null);
                            break;
                        case Key.Right:
                            e.Handled = true;
                            btnNextWoche_Click(null, null);
                            break;
                        case Key.Insert:
                            e.Handled = true;
                            btnObjektAuswahl_Click(null, null);
                            break;
                        case Key.S:
                            e.Handled = true;
                            btnWocheSave_Click(null, null);
                            break;
                        case Key.O:
                            e.Handled = true;
                            btnVorlageLaden_Click(null, null);
                            break;
                        case Key.G:
                            e.Handled = true;
                            btnWocheDatum_Click(null, null);
                            break;
                    }
                }
            }
        }

        #region Buttons
        /// <summary>
        /// Each button only forwards to the matching command handler with null arguments, so
        /// buttons, menu commands and shortcuts share one code path.
        /// </summary>
        private void btnWocheSave_Click(object sender, RoutedEventArgs e)
        {
            mniSave_Executed(null, null);
        }

        private void btnVorlageLaden_Click(object sender, RoutedEventArgs e)
        {
            mniOpenVorlage_Executed(null, null);
        }

        private void btnVorlageSave_Click(object sender, RoutedEventArgs e)
        {
            mniSaveVorlage_Executed(null, null);
        }

        private void btnObjektAuswahl_Click(object sender, RoutedEventArgs e)
        {
            mniInsert_Executed(null, null);
        }

        private void btnTourOptimierung_Click(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread.Sleep(3000);
            MessageBox.Show("Keine Verbindung zum Server möglich", "Keine Verbindung", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        /// <summary>
        /// Saves the week when an employee is selected, then opens the week print dialog with a
        /// week number that OLStart.JahrWoche derives from StartDatum, plus the employee id.
        /// </summary>
        private void btnWochenplanDrucken_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
                btnWocheSave_Click(null, null);
            try
            {
                int _woche = OLStart.JahrWoche(AppCore.VMTourenuebersicht.StartDatum);
                vWochendruck _wochendruck = new vWochendruck();
                _wochendruck.ShowDialog(this, _woche, AppCore.VMTourenuebersicht.Mitarbeiter);
            }
            catch (LL_User_Aborted_Exception)
            {
            }
            catch (Exception ex)
            {
                ex.Show();
            }
        }

        private void btnKundenPicker_Click(object sender, RoutedEventArgs e)
        {
            mniInsertKunde_Executed(null, null);
        }

        private void btnVKBelegePicker_Click(object sender, RoutedEventArgs e)
        {
            mniInsertVKBelege_Executed(null, null);
        }

        /// <summary>
        /// Saves the week first when an employee is selected, then opens the tour creation form
        /// modally; the using block disposes the form, and the day entries are reloaded afterwards
        /// so results written by the form can show up.
        /// </summary>
        private void btnToureintraegeErstellen_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
                btnWocheSave_Click(null, null);
            using (frmTourenErstellen _TourenFrom = new frmTourenErstellen())
            {
                _TourenFrom.ShowDialog(AppCore.DBLayer.Mandant);
            }
            btnRefreshTagestourEintraege_Click(null, null);
        }
        /// <summary>
        /// Opens the object-to-tour assignment form modally and disposes it afterwards; nothing is
        /// saved or reloaded around it.
        /// </summary>
        private void btnAutomatenTourenZuordnung_Click(object sender, RoutedEventArgs e)
        {
            using (frmObjektZuordnung _ObjektForm = new frmObjektZuordnung())
            {
                _ObjektForm.ShowDialog(AppCore.DBLayer.Mandant);
            }
        }
        /// <summary>
        /// Saves the week when an employee is selected, then prints fill slips from StartDatum to
        /// seven days later for that one employee.
        /// </summary>
        private void btnDokumenteDrucken_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
                btnWocheSave_Click(null, null);
            vFuellzetteldruck _winFuellzetteldruck = new vFuellzetteldruck(this);
            // The tour filter is null, meaning no restriction, when the tour is empty, whitespace
            // or "--- Alle ---", and a one-element array otherwise; with no employee selected the
            // employee array holds a single null.
            _winFuellzetteldruck.ShowDialog(AppCore.VMTourenuebersicht.StartDatum, AppCore.VMTourenuebersicht.StartDatum.AddDays(7), new string[] { AppCore.VMTourenuebersicht.Mitarbeiter }, string.IsNullOrWhiteSpace(AppCore.VMTourenuebersicht.Tour) || AppCore.VMTourenuebersicht.Tour == "--- Alle ---" ? null : new string[] { AppCore.VMTourenuebersicht.Tour });
        }
        #endregion
    }
}
