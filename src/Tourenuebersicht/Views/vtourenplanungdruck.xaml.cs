/*
 * Modal dialog for choosing a period, a staff range, a route range and the lists to print for
 * route plans. ShowDialog fills both ends of each range with the single staff member and route it
 * receives, so the default selection covers just that one, and then runs the base modal loop. The
 * print and printer buttons show information messages. Nothing sets DialogResult, so ShowDialog
 * returns false however the window is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using zenlera.Vending.Tourenuebersicht;
using zenlera.Vending.Tourenuebersicht.ViewModels;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vTourenplanungDruck.xaml
    /// </summary>
    public partial class vTourenplanungDruck : Window
    {
        public vTourenplanungDruck()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fields must be filled before base.ShowDialog, because that call blocks until the
        /// window closes.
        /// </summary>
        public bool? ShowDialog(Window _Owner, DateTime _ZeitraumVon, DateTime _ZeitraumBis, String _Mitarbeiter, String _Tour)
        {
            this.Owner = _Owner;
            dtpZeitraumVon.SelectedDate = _ZeitraumVon;
            dtpZeitraumBis.SelectedDate = _ZeitraumBis;
            txtMitarbeiterVon.Text = _Mitarbeiter;
            txtMitarbeiterBis.Text = _Mitarbeiter;
            txtTourVon.Text = _Tour;
            txtTourBis.Text = _Tour;

            return base.ShowDialog();
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    e.Handled = true;
                    // Routes Escape through the same close path as the Abbrechen button. The
                    // handler ignores its null arguments.
                    btnAbbrechen_Click(null, null);
                    break;
            }
        }

        private void btnDrucken_Click(object sender, RoutedEventArgs e)
        {
            // Only informs the user. The window stays open.
            MessageBox.Show("Bitte wählen Sie einen Drucker", "Kein Drucker gewählt", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void btnDrucker_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Es wurden keine Drucker gefunden", "Kein Drucker vorhanden", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
