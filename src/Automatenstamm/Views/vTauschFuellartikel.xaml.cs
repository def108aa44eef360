/*
 * Lets the user pick an old and a new article (FuellartikelAlt, FuellartikelNeu) and an AutomatVon
 * to AutomatBis range, then applies the swap through vmTauschFuellartikel. The constructor creates
 * that view model once and sets it as DataContext. ShowDialog can prefill both ends of the range,
 * blocks until the window closes and then returns InternalDialogResult. The apply button checks
 * the inputs first, then wraps vmTauschFuellartikel.Apply in a transaction on
 * AppCore.Mandant.MainDevice.GenericConnection. The search buttons open lookup dialogs and write a
 * result back to the view model only when it is not empty.
 */
using System;
using System.Windows;
using zenlera.Vending.Automatenstamm.ViewModels;
using zenlera.Vending.Core;

namespace zenlera.Vending.Automatenstamm.Views
{
    /// <summary>
    /// Interaction logic for vTauschFuellartikel.xaml
    /// </summary>
    public partial class vTauschFuellartikel : Window
    {
        /// <summary>
        /// Starts false, so closing by Cancel or the title bar returns false rather than null; only
        /// a successful apply sets it true.
        /// </summary>
        private Boolean? InternalDialogResult = false;
        private vmTauschFuellartikel vmTauschFuellartikel = null;

        public vTauschFuellartikel()
        {
            InitializeComponent();

            this.DataContext = this.vmTauschFuellartikel = new vmTauschFuellartikel();
        }

        /// <summary>
        /// Hides Window.ShowDialog with new rather than overriding it, so a caller holding this
        /// object as a Window gets the base method without the prefill. A given key is written to
        /// both AutomatVon and AutomatBis, so the range covers just that one value.
        /// </summary>
        public new Boolean? ShowDialog(String _AutomatKennung = null)
        {
            if(!String.IsNullOrWhiteSpace(_AutomatKennung))
            {
                vmTauschFuellartikel.AutomatVon = _AutomatKennung;
                vmTauschFuellartikel.AutomatBis = _AutomatKennung;
            }

            base.ShowDialog();
            return this.InternalDialogResult;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if(String.IsNullOrWhiteSpace(vmTauschFuellartikel.FuellartikelAlt))
            {
                this.txtFuellartikelAlt.Focus();
                MessageBox.Show("Bitte geben Sie einen Artikel an.", "Füllartikel tauschen", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (String.IsNullOrWhiteSpace(vmTauschFuellartikel.FuellartikelNeu))
            {
                this.txtFuellartikelNeu.Focus();
                MessageBox.Show("Bitte geben Sie einen Artikel an.", "Füllartikel tauschen", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A null or empty Eintraege list stops here, before any transaction is opened.
            if(vmTauschFuellartikel.Eintraege == null || vmTauschFuellartikel.Eintraege.Count == 0)
            {
                MessageBox.Show("Keine Einträge vorhanden.", "Füllartikel tauschen", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            try
            {
                // Commit runs whether Apply returns true or false; only an exception reaches the
                // rollback below. When Apply returns false, the window stays open and the result
                // remains false.
                AppCore.Mandant.MainDevice.GenericConnection.BeginTransaction();

                Boolean applied = vmTauschFuellartikel.Apply();

                AppCore.Mandant.MainDevice.GenericConnection.CommitTransaction();

                if (applied)
                {
                    this.InternalDialogResult = true;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                AppCore.Mandant.MainDevice.GenericConnection.RollbackTransaction();
                ExMessageBox.Show(ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            vmTauschFuellartikel.LoadList();
        }

        private void btnFuellartikelAlt_Click(object sender, RoutedEventArgs e)
        {
            var win = new Datensatzsuche.Views.vArtikelsuche();
            var result = win.ShowDialog(this, vmTauschFuellartikel.FuellartikelAlt);
            // A null or blank search result leaves the current article unchanged.
            if (!String.IsNullOrWhiteSpace(result))
                vmTauschFuellartikel.FuellartikelAlt = result;
        }

        private void btnFuellartikelNeu_Click(object sender, RoutedEventArgs e)
        {
            var win = new Datensatzsuche.Views.vArtikelsuche();
            var result = win.ShowDialog(this, vmTauschFuellartikel.FuellartikelNeu);
            if (!String.IsNullOrWhiteSpace(result))
                vmTauschFuellartikel.FuellartikelNeu = result;
        }

        private void btnAutomatVon_Click(object sender, RoutedEventArgs e)
        {
            var win = new Datensatzsuche.Views.vAutomatensuche();
            var result = win.ShowDialog(this, null, vmTauschFuellartikel.AutomatVon);
            // Only the Objektkennung of the chosen record is kept.
            if (result != null)
                vmTauschFuellartikel.AutomatVon = result.Objektkennung;
        }

        private void btnAutomatBis_Click(object sender, RoutedEventArgs e)
        {
            var win = new Datensatzsuche.Views.vAutomatensuche();
            var result = win.ShowDialog(this, null, vmTauschFuellartikel.AutomatBis);
            if (result != null)
                vmTauschFuellartikel.AutomatBis = result.Objektkennung;
        }
    }
}
