/*
 * Code-behind for a WPF dialog that records entries against Fuellzettel, grouped by tour and date.
 * One view model instance serves as the DataContext. Its events drive reloads through
 * AppCore.DBLayer: the tour entry list is refetched when invalidated, and the AnwahlFaecher rows
 * are refetched when the selected entry changes. The ShowDialog(owner, date) overload fills the
 * tour list and date before the window opens. Keyboard-bound routed commands step through dates
 * and tours, save the current entry and advance, open meter reading capture and reveal ID columns.
 * Buttons add or remove articles in the grid, the Fuellzettel and the object master.
 */
using zenlera.Vending.Automatenstamm;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using Sagede.Common.Framework.WPF;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction for vFuellzettelErfassungV.xaml
    /// </summary>
    public partial class vFuellzettelErfassungV : Window
    {
        /// <summary>
        /// The single view model for the window's lifetime; it is both the DataContext and the
        /// source of the events subscribed in the constructor.
        /// </summary>
        private readonly vmFuellzettelErfassungV VmFuellzettelErfassungV = new vmFuellzettelErfassungV();

        public vFuellzettelErfassungV()
        {
            InitializeComponent();

            // The DataContext is set after InitializeComponent so the XAML bindings resolve
            // against this view model; the handlers below then keep the grids in sync with it.
            DataContext = VmFuellzettelErfassungV;
            VmFuellzettelErfassungV.ToureintragFuellzettelInvalidated += VmFuellzettelErfassungV_DataSourceInvalidated;
            VmFuellzettelErfassungV.ToureintragFuellzettelErfassungChanging += VmFuellzettelErfassungV_ToureintragFuellzettelErfassungChanging;
            VmFuellzettelErfassungV.ToureintragFuellzettelErfassungChanged += VmFuellzettelErfassungV_ToureintragFuellzettelErfassungChanged;
        }

        /// <summary>
        /// Pushes pending cell edits of both grids into the view model, so typed values are not
        /// lost before a save, a date or tour change, or closing; any exception from a commit is
        /// swallowed.
        /// </summary>
        private void CommitBindings()
        {
            try
            {
                dgAnwahlFaecher.CommitEdit();
                bgToureintragFuellzettelErfassung?.CommitEdit();
            }
            catch { }
        }

        /// <summary>
        /// Empty; it is also called directly from Window_Closing and the tour commands, so anything
        /// added here runs before those actions.
        /// </summary>
        private void VmFuellzettelErfassungV_ToureintragFuellzettelErfassungChanging()
        {
        }

        private void VmFuellzettelErfassungV_ToureintragFuellzettelErfassungChanged()
        {
            try
            {
                // Uses the selected entry's FuellzettelID and ErfassungID plus Datum; with no
                // selected entry both IDs are passed as null.
                VmFuellzettelErfassungV.SetAnwahlenFaecher(AppCore.DBLayer.GetAnwahlFaecherErfassungen(VmFuellzettelErfassungV.ToureintragFuellzettelErfassung?.FuellzettelID, VmFuellzettelErfassungV.ToureintragFuellzettelErfassung?.ErfassungID, VmFuellzettelErfassungV.Datum));
                if (VmFuellzettelErfassungV.AnwahlenFaecher.Count > 0)
                    dgAnwahlFaecher.ScrollIntoView(VmFuellzettelErfassungV.AnwahlenFaecher[0]);
            }
            catch(Exception ex)
            {
                // Shows load errors here instead of letting them propagate back to the view model
                // that raised the event.
                ExMessageBox.Show(ex);
            }
        }

        /// <summary>
        /// Entry point for callers: hides Window.ShowDialog, loads the tour list together with
        /// vmTour.Empty and sets the date before the dialog blocks.
        /// </summary>
        public bool? ShowDialog(Window _Owner, DateTime? _Datum)
        {
            Owner = _Owner;
            VmFuellzettelErfassungV.Touren.ClearAddRange(AppCore.DBLayer.GetTouren(), vmTour.Empty);
            // Strips the time of day: a null date at 14:30 becomes today at 00:00.
            VmFuellzettelErfassungV.Datum = (_Datum ?? DateTime.Now).Date;
            // Calls the inherited parameterless ShowDialog, not this overload.
            return ShowDialog();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Edits are committed before the question, so they reach the view model even if the
            // close is cancelled.
            CommitBindings();
            VmFuellzettelErfassungV_ToureintragFuellzettelErfassungChanging();
            // No is the default button; any answer other than Yes keeps the window open.
            if (MessageBox.Show("Möchten Sie die Erfassung wirklich beenden?", "Erfassung beenden?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                e.Cancel = true;
                        
        }

        /// <summary>
        /// Reloads the entries for Datum and the selected tour's IdTour (null when no tour is
        /// selected), then focuses the first row whose AbgeschlossenAm is null.
        /// </summary>
        private void VmFuellzettelErfassungV_DataSourceInvalidated()
        {
            VmFuellzettelErfassungV.ToureintragFuellzettel.ClearAddRange(AppCore.DBLayer.GetFuellzettelToureintrag(VmFuellzettelErfassungV.Datum, VmFuellzettelErfassungV.Tour?.IdTour));
            if (VmFuellzettelErfassungV.ToureintragFuellzettel.Count > 0)
                dgToureintragFuellzettel.ScrollIntoView(VmFuellzettelErfassungV.ToureintragFuellzettel[0]);

            // Example: if rows 0 and 1 have AbgeschlossenAm set and row 2 does not, focus goes to
            // row 2; if every row is set, focus is not moved.
            for (int r = 0; r < VmFuellzettelErfassungV.ToureintragFuellzettel.Count; r++)
                if (VmFuellzettelErfassungV.ToureintragFuellzettel[r].AbgeschlossenAm == null)
                {
                    dgToureintragFuellzettel.SetFocusByIndex(r);
                    break;
                }
        }

        /// <summary>
        /// Wenn die Entertaste bei einer ausgewählten Row gedrückt wird, wird der Focus auf die erste Zeile der Anwahlfächer gelegt
        /// </summary>
        private void DataGridRow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {            
            switch (e.Key)
            {
                case Key.Return:
                    // Marked handled so the entry grid does not process Enter itself; focus jumps
                    // to the first AnwahlFaecher row instead.
                    e.Handled = true;
                    dgAnwahlFaecher.SetFocusToFirstRow();
                    break;
                default:
                    break;
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox txt)) return;
            // Selects the whole text on focus, so typing replaces the value.
            txt.FocusAndSelect();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox txt)) return;
            switch (e.Key)
            {
                case Key.Return:
                    // Enter is consumed and moves focus onward, like Tab.
                    e.Handled = true;
                    txt.AdvanceFocus();
                    break;
                default:
                    break;
            }

        }

        #region Commands
        /// <summary>
        /// F3 moves one day back; bindings are committed first so the edits belong to the old date.
        /// </summary>
        public static RoutedCommand CmdDatumZurueck = new RoutedCommand("CmdDatumZurueck", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.F3) });
        private void CmdDatumZurueck_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CommitBindings();
            VmFuellzettelErfassungV.Datum = VmFuellzettelErfassungV.Datum.AddDays(-1);
        }

        public static RoutedCommand CmdDatumVor = new RoutedCommand("CmdDatumVor", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.F4) });
        private void CmdDatumVor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CommitBindings();
            VmFuellzettelErfassungV.Datum = VmFuellzettelErfassungV.Datum.AddDays(1);
        }

        /// <summary>
        /// Ctrl+G puts the cursor into the date picker's text.
        /// </summary>
        public static RoutedCommand CmdDatumGeheZu = new RoutedCommand("CmdDatumGeheZu", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.G, ModifierKeys.Control) });
        private void CmdDatumGeheZu_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CommitBindings();
            dtpDatum.FocusOnText();
        }

        public static RoutedCommand CmdTourZurueck = new RoutedCommand("CmdTourZurueck", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.F7) });
        private void CmdTourZurueck_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CommitBindings();
            VmFuellzettelErfassungV_ToureintragFuellzettelErfassungChanging();
            // Stops at the first tour: with SelectedIndex 0 nothing happens.
            if (cmbTouren.SelectedIndex > 0) cmbTouren.SelectedIndex--;
        }

        public static RoutedCommand CmdTourVor = new RoutedCommand("CmdTourVor", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.F8) });
        private void CmdTourVor_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CommitBindings();
            VmFuellzettelErfassungV_ToureintragFuellzettelErfassungChanging();
            // Stops at the last tour: with 5 items and index 4 nothing happens.
            if (cmbTouren.SelectedIndex < cmbTouren.Items.Count - 1) cmbTouren.SelectedIndex++;
        }

        public static RoutedCommand CmdNaechsteZeile = new RoutedCommand("CmdNaechsteZeile", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.F12) });
        /// <summary>
        /// F12 saves the current entry and moves to the next one. The entry is marked dirty before
        /// the commit and save, and HatLagerbuchung is re-announced afterwards so bound cells read
        /// the value after saving.
        /// </summary>
        private void CmdNaechsteZeile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (VmFuellzettelErfassungV.ToureintragFuellzettelErfassung != null) VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.IsDirty = true;
            CommitBindings();
            AppCore.DBLayer.SaveAnwahlFaecherErfassung(VmFuellzettelErfassungV);
            VmFuellzettelErfassungV.ToureintragFuellzettelErfassung?.NotifyPropertyChanged(nameof(VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.HatLagerbuchung));

            // SetFocusToNextRow returns false at the last row; the user is then told the end of
            // the list is reached and focus stays put.
            if (dgToureintragFuellzettel.SetFocusToNextRow() == false)
                MessageBox.Show("Es kann nicht zum nächsten Eintrag gewechselt werden, da das Ende der Liste erreicht wurde.", "Ende der Liste erreicht", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);

        }

        public static RoutedCommand CmdZaehlerstandErfassen = new RoutedCommand("CmdZaehlerstandErfassen", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.F9) });
        /// <summary>
        /// F9 needs a selected entry with a non-empty Objektnummer; otherwise it returns, with a
        /// message only in the second case.
        /// </summary>
        private void CmdZaehlerstandErfassen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (VmFuellzettelErfassungV.ToureintragFuellzettelErfassung == null)
                return;

            if (string.IsNullOrEmpty(VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Objektnummer))
            {
                MessageBox.Show("Der aktuelle Eintrag besitzt keine Automatennummer", "Keine Automatennummer", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            Automatenstamm.OLStart _olStart = new Automatenstamm.OLStart();
            // Opens meter reading capture for the current Mandant and the entry's Objektnummer.
            _olStart.ShowZaehlerstandserfassung(AppCore.DBLayer.Mandant, VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Objektnummer);
            
        }

        /// <summary>
        /// No input gesture; Close still runs Window_Closing, so the confirmation question applies
        /// here too.
        /// </summary>
        public static RoutedCommand CmdErfassungBeenden = new RoutedCommand("CmdErfassungBeenden", typeof(vFuellzettelErfassungV));
        private void CmdErfassungBeenden_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        public static RoutedCommand CmdSetZaehlungFocus = new RoutedCommand("CmdSetZaehlungFocus", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.F5) });
        private void CmdSetZaehlungFocus_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // F5 jumps to the cash field.
            txtEntnommenBargeld.FocusAndSelect();
        }

        public static RoutedCommand CmdShowErfassungID = new RoutedCommand("CmdShowErfassungID", typeof(vFuellzettelErfassungV), new InputGestureCollection() { new KeyGesture(Key.F5, ModifierKeys.Control) });
        private void CmdShowErfassungID_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Ctrl+F5 makes the three ID columns visible; this code only sets them to Visible.
            dgtcErfassungID.Visibility = Visibility.Visible;
            dgtcLagerJobID.Visibility = Visibility.Visible;
            dgtcBelID.Visibility = Visibility.Visible;
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts with focus on the first entry row.
            dgToureintragFuellzettel.SetFocusToFirstRow();
        }

        
        private void dgAnwahlFaecherGridRow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Only on the last row (5 items, index 4) does Enter jump to
                    // txtEntnommenBargeld; on other rows the grid handles Enter. With no items and
                    // no selection, -1 >= -1 also jumps.
                    if (dgAnwahlFaecher.SelectedIndex >= dgAnwahlFaecher.Items.Count - 1)
                    {
                        e.Handled = true;
                        txtEntnommenBargeld.FocusAndSelect();
                    }
                    break;
                default:
                    break;
            }
            
        }

        #region Artikel hinzufügen/entfernen

        /// <summary>
        /// Adds an article chosen in a child dialog to the current entry's AnwahlFaecher. Depending
        /// on the dialog's flags it also writes the article to the Fuellzettel and/or to the object
        /// master.
        /// </summary>
        private void BtnArtikelHinzufuegen_Click(object sender, RoutedEventArgs e)
        {
            if (VmFuellzettelErfassungV?.ToureintragFuellzettelErfassung == null)
                return;

            var dlg = new vFuellzettelErfassungAddArtikel(this);
            // A cancelled dialog leaves everything unchanged.
            if (dlg.ShowDialog() != true) return;

            var artnr = dlg.VmFuellzettelErfassungAddArtikel.Artikelnummer;
            var anw = dlg.VmFuellzettelErfassungAddArtikel.Anwahl;

            // New Reihenfolge is the highest existing one plus one: orders 1, 2, 5 give 6; an
            // empty list gives 1 via DefaultIfEmpty(0).
            var anwFach = AppCore.DBLayer.GetAnwahlFaecherErfassungByArtikelnummer(VmFuellzettelErfassungV.AnwahlenFaecher.Select(x => x.Reihenfolge).DefaultIfEmpty(0).Max() + 1, artnr);
            anwFach.AnwahlBehaelter = anw;
            VmFuellzettelErfassungV.AnwahlenFaecher.Add(anwFach);

            if (dlg.VmFuellzettelErfassungAddArtikel.InFuellzettelEintragen)
            {
                // A missing FuellzettelID is passed as 0.
                AppCore.DBLayer.SaveFuellzettelArtikel(VmFuellzettelErfassungV.ToureintragFuellzettelErfassung?.FuellzettelID ?? 0, anwFach.Reihenfolge, artnr, anwFach.Bezeichnung, anw);
            }

            if (dlg.VmFuellzettelErfassungAddArtikel.InAutomatEintragen)
            {
                AppCore.DBLayer.SaveObjektArtikel(VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Objektnummer, artnr, anw);
            }

            // Marks the entry changed so the next save includes the added row.
            VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.IsDirty = true;

        }

        /// <summary>
        /// Removes the selected row from the grid and the Fuellzettel after confirmation. It then
        /// offers to remove the article from the object master when it exists there.
        /// </summary>
        private void BtnArtikelEntfernen_Click(object sender, RoutedEventArgs e)
        {
            if (VmFuellzettelErfassungV?.ToureintragFuellzettelErfassung == null)
                return;

            // Needs a selected row of type vmAnwahlFaecherErfassung; otherwise nothing happens.
            if (!(dgAnwahlFaecher.SelectedItem is vmAnwahlFaecherErfassung anwAufbuchung))
                return;

            // Answering No returns before any change, so the object question and the dirty flag
            // are skipped.
            if (MessageBox.Show("Möchten Sie den Artikel aus der Erfassung und dem Füllzettel entfernen?", "Artikel entfernen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                VmFuellzettelErfassungV.AnwahlenFaecher.Remove(anwAufbuchung);
                AppCore.DBLayer.DeleteFuellzettelArtikel(VmFuellzettelErfassungV.ToureintragFuellzettelErfassung?.FuellzettelID ?? 0, anwAufbuchung.Reihenfolge, anwAufbuchung.ArtikelnummerElement);
            }
            else
                return;

            // Asked only when the object master holds this article number; declining keeps it
            // there while the grid and Fuellzettel removals stay done.
            if (AppCore.DBLayer.ExistsObjektArtikelnummer(VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Objektnummer, anwAufbuchung.ArtikelnummerElement))
            {
                if (MessageBox.Show("Möchten Sie den Artikel aus den Objektstammdaten entfernen?", "Artikel aus Objektstammdaten entfernen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    AppCore.DBLayer.RemoveObjektArtikel(VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Objektnummer, anwAufbuchung.ArtikelnummerElement);
            }


            // Reached after any confirmed removal, whatever the answer to the object question.
            VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.IsDirty = true;
        }

        #endregion
    }
}
