/*
 * Dialog for sending an e-mail for one BelID through vmEmailVersand, which is created with the
 * window and loaded before the window is shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace zenlera.Vending.Servicemanagement.Views
{
    public partial class vEmailVersand : Window
    {
        zenlera.Vending.Servicemanagement.ViewModels.vmEmailVersand vmEmailVersand = null;
        public vEmailVersand()
        {
            InitializeComponent();

            this.DataContext = vmEmailVersand = new zenlera.Vending.Servicemanagement.ViewModels.vmEmailVersand();
        }

        /// <summary>
        /// Laden und ggf öffnen
        /// </summary>
        /// <returns></returns>
        public bool? ShowDialog(int _BelID)
        {
            // If Load reports failure, the window is closed without ever being shown and false is
            // returned.
            if (!vmEmailVersand.Load(_BelID))
            {
                this.Close();
                return false;
            }

            return this.ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // A failed send leaves DialogResult unset, so the dialog stays open for another
            // attempt.
            if (vmEmailVersand.SendEmail())
                DialogResult = true;
        }
    }
}
