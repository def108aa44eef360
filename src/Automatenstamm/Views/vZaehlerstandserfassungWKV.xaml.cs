/*
 * Counter-reading dialog like vZaehlerstandserfassung, except that ShowDialog requires a
 * _WKVVerlaufID and passes that int to the vmZaehlerstandserfassung constructor instead of an
 * object number. The view model is the DataContext for the life of the dialog, and btnOK_Click
 * calls its Save. Success sets the result true and closes the window. A MessageException shows its
 * text as information and any other exception goes to ExMessageBox; the window stays open after
 * either failure. Return advances focus, Escape cancels, and btnZaehlerTauschen_Click delegates to
 * ZaehlerVersionErstellen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using zenlera.Vending.Core;
using zenlera.Vending.Automatenstamm.ViewModels;


namespace zenlera.Vending.Automatenstamm.Views
{
    /// <summary>
    /// Interaction logic for vZaehlerstandserfassungWKV.xaml
    /// </summary>
    public partial class vZaehlerstandserfassungWKV : Window
    {
        /// <summary>
        /// Defaults to false; only the success path of btnOK_Click changes it.
        /// </summary>
        private Boolean? InternalDialogResult = false;
        private vmZaehlerstandserfassung vmZaehlerstandserfassung = null;

        public vZaehlerstandserfassungWKV()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides Window.ShowDialog. Unlike the other counter dialog there is no parameterless form,
        /// so the id must always be supplied.
        /// </summary>
        public new Boolean? ShowDialog(int _WKVVerlaufID)
        {
            this.DataContext = this.vmZaehlerstandserfassung = new vmZaehlerstandserfassung(_WKVVerlaufID);

            base.ShowDialog();
            return this.InternalDialogResult;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                vmZaehlerstandserfassung.Save();

                this.InternalDialogResult = true;
                this.Close();
            }
            catch(MessageException ex)
            {
                 // Exception order matters here: MessageException is caught first and treated as a
                 // message for the user, not as an error.
                 System.Windows.MessageBox.Show(ex.Message, "zenlera Vending", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        private void txtAutomatennummer_LostFocus(object sender, RoutedEventArgs e)
        {
            var vm = ((vmZaehlerstandserfassung)this.DataContext);

            if (vm == null)
                return;

            // Makes bound controls refresh Objektnummer when focus leaves the machine-number box.
            vm.NotifyPropertyChanged("Objektnummer");
        }

        private void txtAutomatennummer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    var vm = ((vmZaehlerstandserfassung)this.DataContext);

                    if (vm == null || String.IsNullOrWhiteSpace(txtAutomatennummer.Text))
                        return;

                    // Writes the box text into Objektnummer itself instead of waiting for a
                    // binding update, then moves focus to the next control.
                    vm.Objektnummer = txtAutomatennummer.Text;
                    ((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    break;
            }
        }

        private void btnAutomatSuchen_Click(object sender, RoutedEventArgs e)
        {
            var vm = ((vmZaehlerstandserfassung)this.DataContext);

            if (vm == null)
                return;

            // A null result leaves Objektnummer untouched; any non-null string, even an empty one,
            // replaces it.
            var result = AppCore.OpenAutomatenSuche();
            if (result != null)
                vm.Objektnummer = result;
        }

        private void cmbZaehler_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    ((ComboBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    break;
            }
        }

        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    ((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    break;
            }
        }

        private void dtp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    // Return in a date picker skips ahead to txtBemerkungNeu.
                    txtBemerkungNeu.FocusAndSelect();
                    break;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    e.Handled = true;
                    btnCancel_Click(null, null);
                    break;
            }
        }

        private void btnZaehlerTauschen_Click(object sender, RoutedEventArgs e)
        {
            // Uses the field directly; ShowDialog has already set it.
            vmZaehlerstandserfassung.ZaehlerVersionErstellen();
        }

    }
}
