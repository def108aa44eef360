/*
 * Dialog that binds a vmAbschlussAuftrag for one BelID and saves it when confirmed.
 */
using System.Windows;
using zenlera.Vending.Core;

namespace zenlera.Vending.Servicemanagement.Views
{
    public partial class vAbschlussAuftrag : Window
    {
        private ViewModels.vmAbschlussAuftrag vmModel { get; set; } = null;

        public vAbschlussAuftrag()
        {
            InitializeComponent();
        }

        public bool? ShowDialog(int _BelID)
        {
            // The view model is created on each call. The parameterless ShowDialog overload would
            // leave vmModel null.
            this.DataContext = vmModel = new ViewModels.vmAbschlussAuftrag(_BelID);

            return this.ShowDialog();
        }


        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                vmModel.Save();

                // Setting DialogResult closes the window and makes ShowDialog return true. If Save
                // throws, the error is shown and the dialog stays open.
                this.DialogResult = true;
            }
            catch (System.Exception exc)
            {
                ExMessageBox.Show(exc, null, null);
            }
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
