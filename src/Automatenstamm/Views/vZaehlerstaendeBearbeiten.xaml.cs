/*
 * Modal WPF dialog for editing the Zählerstände of one machine object. The view model for the
 * Objektnummer becomes the DataContext, a nonzero host handle sets the owner, and ShowDialog
 * returns the internal result. Save reports failure by throwing. OK shows the exception through
 * ExMessageBox and leaves the dialog open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using zenlera.Vending.Automatenstamm.ViewModels;

namespace zenlera.Vending.Automatenstamm.Views
{
    /// <summary>
    /// Interaction logic for vZaehlerstaendeBearbeiten.xaml
    /// </summary>
    public partial class vZaehlerstaendeBearbeiten : Window
    {
        /// <summary>
        /// Set to true only after Save returns without throwing, so Cancel yields false.
        /// </summary>
        private Boolean? InternalDialogResult = false;
        private vmZaehlerstaendeBearbeiten vmZaehlerstaendeBearbeiten = null;

        public vZaehlerstaendeBearbeiten()
        {
            InitializeComponent();
        }

        public Boolean? ShowDialog(int _AccessHandleID, String _Objektnummer)
        {
            this.DataContext = this.vmZaehlerstaendeBearbeiten = new vmZaehlerstaendeBearbeiten(_Objektnummer);
            if (_AccessHandleID != 0)
                new WindowInteropHelper(this).Owner = new IntPtr(_AccessHandleID);

            base.ShowDialog();
            return this.InternalDialogResult;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Pending row edits are committed first so Save includes them.
            dgZaehlerstaende.CommitEdit(DataGridEditingUnit.Row, true);
            try
            {
                vmZaehlerstaendeBearbeiten.Save();

                this.InternalDialogResult = true;
                this.Close();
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
    }
}
