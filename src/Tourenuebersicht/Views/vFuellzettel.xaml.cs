/*
 * A WPF window that loads one Füllzettel by its ID and lists its entries in the dgPositionen grid.
 * The ID can be typed, picked in a search dialog or passed to ShowDialog. A date from the picker
 * or from a grid row opens the vFuellzettelErfassung dialog as a normal or inventory entry, and
 * when that dialog returns true the entries are fetched again and the grid rebuilt. Sheets with a
 * non-empty Herkunft or a positive BelID are refused for editing and deletion. The window's bounds
 * are read from settings in the constructor and written back on closing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vFuellzettel.xaml
    /// </summary>
    public partial class vFuellzettel : Window
    {
        /// <summary>
        /// Set only by ShowDialog(int?, DateTime?) before the window opens, and read once in
        /// Window_Loaded.
        /// </summary>
        private int? fuellzettelID = null;
        private DateTime? datum = null;

        public vFuellzettel()
        {
            InitializeComponent();

            //Windowsize & Location
            this.Top = Properties.Settings.Default.winFuellzettelErfassung.Top;
            this.Left = Properties.Settings.Default.winFuellzettelErfassung.Left;
            // A stored width or height of 0 or less falls back to 1400 by 500, while Top and Left
            // are used as stored.
            this.Width = Properties.Settings.Default.winFuellzettelErfassung.Width > 0 ? Properties.Settings.Default.winFuellzettelErfassung.Width : 1400;
            this.Height = Properties.Settings.Default.winFuellzettelErfassung.Height > 0 ? Properties.Settings.Default.winFuellzettelErfassung.Height : 500;
            this.WindowState = Properties.Settings.Default.winFuellzettelErfassungMaximized ? WindowState.Maximized : WindowState.Normal;
        }

        /// <summary>
        /// The fields must be set before the base ShowDialog runs, because Window_Loaded reads
        /// them. A positive ID loads that sheet on open, and a date then opens the entry dialog for
        /// that day straight away.
        /// </summary>
        public bool? ShowDialog(int? _FuellzettelID, DateTime? _Datum)
        {
            this.fuellzettelID = _FuellzettelID;
            this.datum = _Datum;
            return this.ShowDialog();
        }

        /// <summary>
        /// A null, zero or negative ID clears DataContext without calling the DB layer. Otherwise
        /// the lookup result becomes DataContext even when it is null. Callers test DataContext
        /// afterwards to decide whether focus moves on or the ID box is reselected.
        /// </summary>
        private void LoadFuellzettel(int? _FuellzettelID)
        {
            if (_FuellzettelID.GetValueOrDefault(0) > 0)
            {
                try
                {
                    vmFuellzettel fuellzettel = AppCore.DBLayer.GetFuellzettel(_FuellzettelID);
                    this.DataContext = fuellzettel;
                    // Runs before the null check because ReloadDataGrid itself empties the grid
                    // for a null sheet.
                    this.ReloadDataGrid(fuellzettel);

                    if (fuellzettel != null)
                    {
                        this.txtFuellzettelID.Text = fuellzettel.FuellzettelID.ToString();

                        // A sheet with a Herkunft is still loaded and shown; the message only
                        // warns that EditDatum and the delete keys will refuse changes to it.
                        if(!String.IsNullOrEmpty(fuellzettel.Herkunft))
                        {
                            if(fuellzettel.Herkunft=="EVA-DTS")
                                MessageBox.Show("Bitte beachten Sie, dass dieser Füllzettel durch den EVA-DTS-Import erstellt wurde und daher nicht bearbeitet werden kann.", "Füllzettel aus EVA-DTS-Import", MessageBoxButton.OK, MessageBoxImage.Warning);
                            else
                                MessageBox.Show(String.Format("Bitte beachten Sie, dass dieser Füllzettel (Herkunft: \"{0}\") nicht bearbeitet werden kann.", fuellzettel.Herkunft), "Füllzettel aus unbekannter Herkunft", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }    
                    }
                    else
                    {
                        MessageBox.Show("Der gesuchte Füllzettel wurde nicht gefunden", "Füllzettel nicht gefunden", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                }
                catch (Exception ex)
                {
                    // If GetFuellzettel throws, DataContext keeps its previous value, so an
                    // earlier sheet stays on screen.
                    ExMessageBox.Show(ex, "Füllzettel laden");
                }
            }
            else
            {
                this.DataContext = null;
            }
        }

        private void txtFuellzettelID_KeyDown(object sender, KeyEventArgs e)
        {
			switch (e.Key)
			{
				case Key.Return:
				{
                    e.Handled = true;

                    // An empty box opens the search dialog instead; any other text goes through
                    // ToInt to LoadFuellzettel.
                    if (this.txtFuellzettelID.Text.Length == 0)
                    {
                        this.btnFuellzettelSuche_Click(null, null);
                    }
                    else
                    {
                        this.LoadFuellzettel(this.txtFuellzettelID.Text.ToInt());
                        // Focus moves on only when a sheet was loaded; otherwise the ID text is
                        // selected for retyping.
                        if (this.DataContext != null)
                            ((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        else
                            this.txtFuellzettelID.FocusAndSelect();
                    }

				    break;
				}

				default:
					break;
			}
        }

        /// <summary>
        /// Rebinds the grid to the DefaultView of the sheet's DataTable, or to null when the sheet
        /// or its table is null. dgPositionen_AutoGeneratingColumn casts this DataContext to a
        /// DataView, so only a DataView or null may be placed here.
        /// </summary>
        private void ReloadDataGrid(vmFuellzettel _Fuellzettel)
        {
            ((ErfassungenStyleSelector)this.dgPositionen.RowStyleSelector).IsOtherRow = false;

            if (_Fuellzettel != null)
            {
                DataTable dt = _Fuellzettel.GetDataTable();
                if (dt != null)
                {
                    this.dgPositionen.DataContext = dt.DefaultView;
                }
                else
                    this.dgPositionen.DataContext = null;
            }
            else
                this.dgPositionen.DataContext = null;
        }

        /// <summary>
        /// The guards run in order: no sheet, then a non-empty Herkunft, then a positive BelID, and
        /// each one returns without changes. The date always comes from the picker, so callers that
        /// carry a date put it into dtpDatum first. Only a dialog result of true reloads the
        /// entries; false or null leaves the grid as it is.
        /// </summary>
        private void EditDatum(bool _IsInventur = false)
        {
            //Datum in Abhängigkeit der Inventur
            try
            {
                vmFuellzettel fuellzettel = this.DataContext as vmFuellzettel;

                if (fuellzettel == null)
                    return;

                //Nicht bearbeiten, wenn der Füllzettel aus dem EVA-DTS-Import stammt!!
                if (!String.IsNullOrEmpty(fuellzettel.Herkunft))
                {
                    if (fuellzettel.Herkunft == "EVA-DTS")
                        MessageBox.Show("Dieser Füllzettel wurde durch den EVA-DTS-Import erstellt und kann daher nicht bearbeitet werden.", "Füllzettel aus EVA-DTS-Import", MessageBoxButton.OK, MessageBoxImage.Warning);
                    else
                        MessageBox.Show(String.Format("Bitte beachten Sie, dass dieser Füllzettel (Herkunft: \"{0}\") nicht bearbeitet werden kann.", fuellzettel.Herkunft), "Füllzettel aus unbekannter Herkunft", MessageBoxButton.OK, MessageBoxImage.Warning);

                    return;
                }

                if (fuellzettel.BelID.GetValueOrDefault(0) > 0) 
                {
                    MessageBox.Show("Dieser Füllzettel wurde bereits abgerechnet. Es können keine weitere Änderungen vorgenommen werden.", "Füllzettel wurde bereits abgerechnet", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Re-parses the visible text, so a date that was typed but not yet committed by
                // the picker is the one used.
                this.dtpDatum.SelectedDate = this.dtpDatum.Text.ToDateTime();

                if (!this.dtpDatum.SelectedDate.HasValue)
                {
                    this.dtpDatum.FocusOnText();
                    return;
                }

                vFuellzettelErfassung vFuellzettelErfassung = new vFuellzettelErfassung();

                // A null dialog result counts as cancel through GetValueOrDefault(false).
                if (vFuellzettelErfassung.ShowDialog(this, this.dtpDatum.SelectedDate.Value, fuellzettel, _IsInventur).GetValueOrDefault(false))
                {
                    // The entries are fetched again from the DB layer so the grid shows what is
                    // stored after the dialog.
                    fuellzettel.Erfassungen = AppCore.DBLayer.GetErfassungen(fuellzettel.FuellzettelID);
                    this.ReloadDataGrid(fuellzettel);
                }

                this.dtpDatum.FocusOnText();
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex);
            }
        }

        /// <summary>
        /// Enter opens the entry dialog, as an inventory entry when either Ctrl key is held. Ctrl+H
        /// only sets today's date and does not open the dialog.
        /// </summary>
        private void dtpDatum_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        e.Handled = true;
                        this.EditDatum(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
                        break;
                    }

                case Key.H:
                    {
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            e.Handled = true;
                            this.dtpDatum.SelectedDate = DateTime.Now.Date;
                        }

                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on every close, so the bounds are saved even when the window was only opened and
        /// cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Windowsize & Location

            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                // Use the RestoreBounds as the current values will be 0, 0 and the size of the screen
                Properties.Settings.Default.winFuellzettelErfassung = new System.Drawing.Rectangle((int)RestoreBounds.Left, (int)RestoreBounds.Top, (int)RestoreBounds.Width, (int)RestoreBounds.Height);
                Properties.Settings.Default.winFuellzettelErfassungMaximized = true;
            }
            else
            {
                // The casts to int drop fractions of the device-independent values, so a Left of
                // 100.7 is stored as 100.
                Properties.Settings.Default.winFuellzettelErfassung = new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height);
                Properties.Settings.Default.winFuellzettelErfassungMaximized = false;
            }

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Maps a grid row to EditDatum by the text in its Datum column. A value starting with "IV:
        /// " is an inventory entry dated by the rest of the text, "SUMME" marks the totals row and
        /// is ignored, and any other text is parsed as a plain date. An unparsable date does
        /// nothing.
        /// </summary>
        private void ActivateDataRowView(DataRowView _DataRowView)
        {
            if (_DataRowView!=null && _DataRowView["Datum"] != null)
            {
                //Inventur
                if (_DataRowView["Datum"].ToString().StartsWith("IV: "))
                {
                    // Replace removes every occurrence of "IV: ", not just the leading one, before
                    // the remainder is parsed.
                    DateTime? datum = _DataRowView["Datum"].ToString().Replace("IV: ", "").ToDateTime();

                    if (!datum.HasValue)
                        return;

                    // EditDatum takes its date from the picker, so the row's date is placed there
                    // first.
                    this.dtpDatum.SelectedDate = datum.Value;
                    this.EditDatum(true);
                }
                //normale Erfassung
                else
                {
                    if (_DataRowView["Datum"].ToString() == "SUMME")
                        return;

                    DateTime? datum = _DataRowView["Datum"].ToString().ToDateTime();

                    if (!datum.HasValue)
                        return;

                    this.dtpDatum.SelectedDate = datum.Value;
                    this.EditDatum(false);
                }

            }
        }

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = sender as DataGridRow;
            if (row == null) return;

            DataRowView _DataRowView = row.Item as DataRowView;
            if (_DataRowView == null) return;

            ActivateDataRowView(_DataRowView);
        }

        /// <summary>
        /// Callers must check Herkunft and BelID first, because this method deletes without them.
        /// After the delete, the entries are fetched again and the grid is rebuilt.
        /// </summary>
        private void DeleteRow(vmFuellzettel _Fuellzettel, DateTime _Datum)
        {
            if (_Fuellzettel == null)
                return;

            AppCore.DBLayer.DeleteErfassung(_Fuellzettel.FuellzettelID, _Datum);

            _Fuellzettel.Erfassungen = AppCore.DBLayer.GetErfassungen(_Fuellzettel.FuellzettelID);
            this.ReloadDataGrid(_Fuellzettel);
        }

        /// <summary>
        /// Enter edits the grid's selected row the same way a double click does. Delete and
        /// Backspace delete the row that raised the event, but only after all checks pass and the
        /// user confirms.
        /// </summary>
        private void Row_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        e.Handled = true;

                        DataRowView _DataRowView = dgPositionen.SelectedItem as DataRowView;
                        if (_DataRowView == null) return;

                        ActivateDataRowView(_DataRowView);

                        break;
                    }

                case Key.Delete:
                case Key.Back:
                    {
                        e.Handled = true;

                        vmFuellzettel fuellzettel = this.DataContext as vmFuellzettel;

                        if (fuellzettel == null)
                            return;

                        //abgerechnete oder importierte Füllzettel werden nicht geändert
                        if (!String.IsNullOrEmpty(fuellzettel.Herkunft) || fuellzettel.BelID.GetValueOrDefault(0) > 0)
                            return;

                        //liegt eine Zeile vor?
                        DataGridRow row = sender as DataGridRow;
                        if (row == null) return;

                        DataRowView _DataRowView = row.Item as DataRowView;
                        if (_DataRowView == null || _DataRowView["Datum"] == null) return;
                        //die Zeile mit den Summen wird nicht gelöscht
                        if (_DataRowView["Datum"].ToString() == "SUMME")
                            return;
                        // Only dated rows can be deleted; the "SUMME" row and unparsable dates end
                        // the handler before the prompt.
                        DateTime? datum = _DataRowView["Datum"].ToString().ToDateTime();

                        if (!datum.HasValue)
                            return;
                        if (_DataRowView["SummeEntnahme"] == DBNull.Value)
                            return;
                        // The default button is No, so pressing Enter at the prompt keeps the
                        // entry.
                        if (MessageBox.Show("Möchten Sie den gewählten Eintrag wirklich löschen?", "Eintrag löschen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                            return;

                        this.DeleteRow(fuellzettel, datum.Value);
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Selects the whole text whenever such a box gets focus, so typing replaces it.
        /// </summary>
        private void txtSelectAll_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt == null)
                return;

            txt.FocusAndSelect();
        }

        private void txtAdvanceFocus_KeyDown(object sender, KeyEventArgs e)
        {
			switch (e.Key)
			{
				case Key.Return:
				{
					e.Handled = true;
					((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				    break;
				}

				default:
					break;
			}
        }

        private void btnErfassungTag_Click(object sender, RoutedEventArgs e)
        {
            this.EditDatum(false);
        }

        private void btnErfassungInventur_Click(object sender, RoutedEventArgs e)
        {
            this.EditDatum(true);
        }

        /// <summary>
        /// On leaving the box, the text reverts to the loaded sheet's ID, or to empty when none is
        /// loaded, so an ID typed without Enter is discarded.
        /// </summary>
        private void txtFuellzettelID_LostFocus(object sender, RoutedEventArgs e)
        {
            vmFuellzettel fuellzettel = this.DataContext as vmFuellzettel;
            if (fuellzettel == null)
            {
                this.txtFuellzettelID.Text = "";
            }
            else
                this.txtFuellzettelID.Text = fuellzettel.FuellzettelID.ToString();
        }

        /// <summary>
        /// Handled in the preview phase at window level, so F2, F3 and F4 work whichever control
        /// has focus. The keys are not marked handled.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
			switch (e.Key)
			{
                case Key.F2:
                {
                    this.txtFuellzettelID.Focus();
                    break;
                }

                case Key.F3:
                {
                    this.dtpDatum.Focus();
                    break;
                }

                case Key.F4:
                {
                    this.dgPositionen.Focus();
                    this.dgPositionen.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    break;
                }

				default:
				    break;
			}
        }

        /// <summary>
        /// The search dialog returns null on cancel, and focus then goes back to the ID box.
        /// </summary>
        private void btnFuellzettelSuche_Click(object sender, RoutedEventArgs e)
        {
            vFuellzettelSuche vFuellzettelSuche = new vFuellzettelSuche();
            vmFuellzettelSuchergebnis fuellzettel = vFuellzettelSuche.ShowDialog(this);
            if (fuellzettel == null)
            {
                this.txtFuellzettelID.FocusAndSelect();
                return;
            }

            this.LoadFuellzettel(fuellzettel.FuellzettelID);

            if (this.DataContext != null)
                this.txtFuellzettelID.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            else
                this.txtFuellzettelID.FocusAndSelect();

        }

        /// <summary>
        /// Acts only when ShowDialog(int?, DateTime?) supplied a positive ID. EditDatum runs as a
        /// normal entry. If loading failed, EditDatum returns at once because DataContext is not a
        /// sheet.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (fuellzettelID.GetValueOrDefault(0) > 0)
            {
                this.LoadFuellzettel(this.fuellzettelID);

                if (this.datum.HasValue)
                {
                    dtpDatum.SelectedDate = this.datum.Value;
                    this.EditDatum();
                }
            }
        }

        /// <summary>
        /// Both check handlers copy the box state into AlleErfassungenAnzeigen before rebuilding
        /// the grid from GetDataTable. An indeterminate (null) IsChecked counts as false.
        /// </summary>
        private void chkAlleErfassungen_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is vmFuellzettel vmChecked) vmChecked.AlleErfassungenAnzeigen = chkAlleErfassungen.IsChecked == true;
            this.ReloadDataGrid(this.DataContext as vmFuellzettel);
        }

        private void chkAlleErfassungen_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is vmFuellzettel vmUnchecked) vmUnchecked.AlleErfassungenAnzeigen = chkAlleErfassungen.IsChecked == true;
            this.ReloadDataGrid(this.DataContext as vmFuellzettel);
        }

        private void dgPositionen_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridColumn column = e.Column;

            // Assumes the grid's DataContext is the DataView set by ReloadDataGrid and that every
            // column is a DataColumnExt; other values throw on the casts.
            DataTable dt = ((System.Data.DataView)this.dgPositionen.DataContext).Table;
            DataColumnExt DataColumn = (DataColumnExt)dt.Columns[column.Header.ToString()];

            if (String.IsNullOrWhiteSpace(DataColumn.Fach))
                column.Header = DataColumn.Caption;
            else
            {
                column.Header = DataColumn;
                column.Width = 50;
            }

            if (!String.IsNullOrWhiteSpace(DataColumn.HeaderStyleKey))
                column.HeaderStyle = (Style)this.FindResource(DataColumn.HeaderStyleKey);

            if (!String.IsNullOrWhiteSpace(DataColumn.StyleKey))
                column.CellStyle = (Style)this.FindResource(DataColumn.StyleKey);

            // The cast requires every generated column to be a bound column so its Binding can
            // take the column's FormatString.
            DataGridBoundColumn dataGridBoundColumn = (DataGridBoundColumn)column;
            dataGridBoundColumn.Binding.StringFormat = DataColumn.FormatString;
        }
    }
}
