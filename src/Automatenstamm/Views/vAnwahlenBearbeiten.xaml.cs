/*
 * Modal WPF dialog for editing the Anwahlen of one machine object. ShowDialog builds the view
 * model for the given Objektnummer and binds it as DataContext. It can also attach the window to a
 * native host window, then blocks until the window closes. OK first commits the pending grid row
 * and closes with a true result only when Save succeeds. Cancel or closing the window returns
 * false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using zenlera.Vending.Automatenstamm.ViewModels;

namespace zenlera.Vending.Automatenstamm.Views
{
    /// <summary>
    /// Interaction logic for vAnwahlenBearbeiten.xaml
    /// </summary>
    public partial class vAnwahlenBearbeiten : Window
    {
        /// <summary>
        /// Stays false unless OK saves successfully. ShowDialog returns this value instead of the
        /// base DialogResult.
        /// </summary>
        private Boolean? InternalDialogResult = false;
        private vmAnwahlenBearbeiten vmAnwahlenBearbeiten = null;

        public vAnwahlenBearbeiten()
        {
            InitializeComponent();
        }

        public Boolean? ShowDialog(int _AccessHandleID, String _Objektnummer)
        {
            this.DataContext = this.vmAnwahlenBearbeiten = new vmAnwahlenBearbeiten(_Objektnummer);
            // A zero handle means no owner. Any other value is used as a Win32 window handle, so
            // the dialog stays above that host window.
            if (_AccessHandleID != 0)
                new WindowInteropHelper(this).Owner = new IntPtr(_AccessHandleID);

            base.ShowDialog();
            return this.InternalDialogResult;
        }

        private void dgAnwahlen_AddingNewItem(object sender, AddingNewItemEventArgs e)
        {
            // New grid rows get a vmAnwahl tied to this dialog's view model instead of a
            // default-constructed item.
            e.NewItem = new vmAnwahl(vmAnwahlenBearbeiten);
        }

        private void btnAnwahlenLeeren_Click(object sender, RoutedEventArgs e)
        {
            vmAnwahlenBearbeiten.ClearAnwahlen();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Commits an edit still open in the grid so Save sees the last changed row.
            dgAnwahlen.CommitEdit(DataGridEditingUnit.Row, true);
            // When Save returns false the dialog stays open for correction.
            if (vmAnwahlenBearbeiten.Save())
            {
                this.InternalDialogResult = true;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
