/*
 * Modal termination dialog bound to a view model loaded for the given contract. Callers must use
 * ShowDialog with the contract id, because it sets the data context that the date and reason
 * fields bind to.
 */
using System.Windows;
using zenlera.Vending.Vertragsverwaltung.ViewModels;

namespace zenlera.Vending.Vertragsverwaltung.Views
{
    /// <summary>
    /// Interaktionslogik für VertragKuendigen.xaml
    /// </summary>
    public partial class vVertragKuendigen : Window
    {
        public vVertragKuendigen()
        {
            InitializeComponent();
        }

        private vmVertragKuendigen vmVertragKuendigen = null;

        public bool? ShowDialog(int _VertragID)
        {
            this.DataContext = vmVertragKuendigen = Core.AppCore.DBLayerV.GetKuendigungDaten(_VertragID);
            return base.ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // When Kuendigen returns false the dialog stays open, so the user can correct the
            // entries.
            if (!vmVertragKuendigen.Kuendigen())
                return;
            this.DialogResult = true;
            Close();
        }
    }
}
