/*
 * Saves the current tour entries as a new weekly route template under a name the user enters, and
 * shows the existing templates with an option to delete them. The ShowDialog overload resets the
 * reusable window, reloads the template list synchronously, hands the reference date and tour
 * entries to the view model and opens the window modally. btnSpeichern_Click, which the Save
 * command also reaches, passes that view model to AppCore.DBLayer.SaveWochenVorlage. Closing only
 * hides the window, so one instance can be shown many times until ForceClose.
 */
using zenlera.Vending.Tourenuebersicht.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vVorlageSpeichern.xaml
    /// </summary>
    public partial class vVorlageSpeichern : Window
    {
        private vmVorlageSpeichern vmVorlageSpeichern = new vmVorlageSpeichern();
        /// <summary>
        /// This is the result the ShowDialog overload hands back: null unless a save succeeded
        /// during the current showing, and true after one did.
        /// </summary>
        private bool? returnValue = null;

        private bool shutdown = false;

        public vVorlageSpeichern()
        {
            InitializeComponent();
            DataContext = vmVorlageSpeichern;
        }

        public bool? ShowDialog(Window _Owner, DateTime _Referenzdatum, System.Collections.Generic.List<vmToureintrag> _Toureintraege)
        {
            Owner = _Owner;
            // This is reset on each showing, so a save from an earlier showing does not report
            // success again.
            returnValue = null;

            updateList();
            txtNameVorlage.Text = null;
            txtBeschreibung.Text = null;
            vmVorlageSpeichern.Referenzdatum = _Referenzdatum;
            vmVorlageSpeichern.Positionen = _Toureintraege;
            ShowDialog();
            return returnValue;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!shutdown)
            {
                // Don't close the window
                e.Cancel = true;

                // Hide window instead
                Hide();
            }
        }

        public void ForceClose()
        {
            shutdown = true;
            Close();
        }

        private void updateList()
        {
            // This loads synchronously on the UI thread with a new vmVorlageLaden, using whatever
            // filter its defaults give, and replaces the grid contents in one call.
            vmVorlageSpeichern.WochenVorlagen.ClearAddRange(AppCore.DBLayer.GetWochenVorlagen(new vmVorlageLaden()));
        }


        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        e.Handled = true;
                        Close();
                    }
                    break;
            }
        }

        private void txtNameVorlage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        e.Handled = true;
                        // Enter keeps focus in the name box while it counts as empty under
                        // IsEmpty(true), and otherwise moves focus to the description.
                        if (txtNameVorlage.IsEmpty(true))
                            txtNameVorlage.FocusAndSelect();
                        else
                            txtBeschreibung.FocusAndSelect();
                    }
                    break;
            }
        }

        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            // A name made only of spaces is rejected here, before any database call.
            if (string.IsNullOrWhiteSpace(txtNameVorlage.Text))
            {
                MessageBox.Show("Bitte vergeben Sie einen Namen für die Vorlage.", "Ungültiger Name", MessageBoxButton.OK, MessageBoxImage.Error);
                txtNameVorlage.FocusAndSelect();
                return;
            }
            try
            {
                AppCore.DBLayer.SaveWochenVorlage(vmVorlageSpeichern);
                updateList();
                MessageBox.Show("Die Vorlage wurde gespeichert.", "Vorlage gespeichert", MessageBoxButton.OK, MessageBoxImage.Information);
                returnValue = true;
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // On failure the error is shown, returnValue stays null, and the dialog remains
                // open for another try.
                ex.Show("Wochenvorlage speichern");
            }
        }

        private void cmdSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Routes the Save command (Ctrl+S by default) through the same validation and save
            // path as the button.
            btnSpeichern_Click(null, null);
        }

        private void mniDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            vmWochenVorlage tmpSelection = dgWochenVorlagen.SelectedItem as vmWochenVorlage;
            if (tmpSelection == null)
                return;

            MessageBoxResult tmpResult = MessageBox.Show("Möchten Sie die gewählte Wochenvorlage wirklich löschen?", "Wochenvorlage löschen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (tmpResult != MessageBoxResult.Yes)
                return;

            try
            {
                AppCore.DBLayer.DeleteWochenVorlage(tmpSelection);
            }
            catch (Exception ex)
            {
                ex.Show("Wochenvorlage löschen");
            }
            updateList();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // This runs on every activation, including when focus returns after one of the message
            // boxes, so the name box gets focus back.
            txtNameVorlage.FocusAndSelect();
        }
    }
}
