/*
 * Main print dialog for fill sheets. ShowDialog builds a fresh view model, sets the date range and
 * preselection, binds it as DataContext and loads the customer list before the window opens. Date
 * changes and the load button reload customers through the same view model. Printing closes the
 * dialog with true only when BelegeDrucken reports success.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace zenlera.Vending.Fuellzettel.Views
{
    /// <summary>
    /// Druckdialog der Füllzettel-Belege.
    /// </summary>
    public partial class vFuellzetteldruck : Window
    {
        private vmFuellzetteldruck vm = null;

        public vFuellzetteldruck()
        {
            InitializeComponent();
        }

        public vFuellzetteldruck(Window _Owner) : this()
        {
            Owner = _Owner;
        }

        public bool? ShowDialog(DateTime _DatumVon, DateTime _DatumBis, string[] _Mitarbeiter, string[] _Touren)
        {
            // A null array for employees or tours selects nothing, because Contains on null gives
            // null and null == true is false.
            vm = new vmFuellzetteldruck();
            vm.DatumVon = _DatumVon;
            vm.DatumBis = _DatumBis;

            // leere Auswahl = alle
            foreach (vmSelectableViewModel item in vm.MitarbeiterList.Where(x => _Mitarbeiter?.Contains(x.Key) == true))
                item.IsSelected = true;
            foreach (vmSelectableViewModel item in vm.TourList.Where(x => _Touren?.Contains(x.Key) == true))
                item.IsSelected = true;
            // DataContext is set only after the view model is fully set up, so the bindings see
            // the final date range and selection.
            DataContext = vm;

            vm.VmFilterLadevorschlagsliste.LoadKunden();

            return ShowDialog();
        }

        private void FilterDatum_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The date pickers can fire while the window is being built; IsLoaded stops that from
            // loading the customers a second time before the window is shown.
            if (IsLoaded)
                vm?.VmFilterLadevorschlagsliste.LoadKunden();
        }

        private void btnKundenLaden_Click(object sender, RoutedEventArgs e)
        {
            vm?.VmFilterLadevorschlagsliste.LoadKunden();
        }

        private void chkArtikelgruppe_Loaded(object sender, RoutedEventArgs e)
        {
            // Einrückung nach der Ebene der Artikelgruppe (Anzahl "." im Key)
            CheckBox chk = (CheckBox)sender;
            string key = (chk.DataContext as vmSelectableViewModel)?.Key ?? string.Empty;
            // Sixteen units per dot: key "10.20.30" has two dots, so its left margin is 32; a
            // missing key gives 0.
            chk.Margin = new Thickness(16 * key.Count(c => c == '.'), 0, 0, 0);
        }

        private void btnDrucken_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When BelegeDrucken returns false the dialog stays open and the group selection
                // is not saved; on an exception the error is shown and the dialog also stays open.
                if (vm.BelegeDrucken())
                {
                    vm.VmFilterLadevorschlagsliste.SaveSelectedArtikelgruppe();
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex);
            }
        }

        private void btnSchliessen_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
