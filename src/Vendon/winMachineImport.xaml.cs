/*
 * Loads telemetry machines in the background, then lets the user commit the chosen ones to the ERP
 * in one database transaction. The constructor starts a BackgroundWorker on the view model. The
 * worker fetches the machines, looks each one up in the ERP, fetches products only for unrecorded
 * ones and publishes a name-sorted view. Loaded shows the wait window, and completion closes it
 * and enables the import button. The button's handler inserts every checked row and commits, or
 * rolls everything back on the first exception.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Vendon.API;
using zenlera.Vending.Vendon.API.Machine;

namespace zenlera.Vending.Vendon
{
    /// <summary>
    /// Interaction logic for vMachineImport.xaml
    /// </summary>
    public partial class winMachineImport : Window
    {
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        private vBusyIndicator busyIndicator = new vBusyIndicator();

        public winMachineImport()
        {
            InitializeComponent();
            this.DataContext = new vmMachineImport();
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            // The view model is passed as the worker argument, so DoWork reads it from e.Argument
            // instead of touching DataContext.
            backgroundWorker.RunWorkerAsync(this.DataContext);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            busyIndicator.Owner = this;
            busyIndicator.Show();
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This runs whether the load succeeded, found nothing or threw, because DoWork catches
            // its own exceptions and returns normally. The button is therefore enabled even when
            // MachineList stays null, which the click handler checks.
            btnImport.IsEnabled = true;
            busyIndicator.Close();
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var myViewModel = (vmMachineImport)e.Argument;
            try
            {
                var client = new Client(AppCore.VendonToken);
                var response = client.GetMachineResponse();
                if (response == null || response.Result == null || response.Result.Count == 0)
                {
                    MessageBox.Show("Von Vendon wurden keine Maschinen zurückgeliefert.", "Keine Maschinen gefunden", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var machines = new ObservableCollection<vmMachine>();
                foreach (var machine in response.Result)
                {
                    var vMachine = new vmMachine(machine);
                    // A non-null Objektnummer afterwards is treated as already recorded: the row
                    // is unchecked and its products are never fetched.
                    AppCore.DBLayer.ReloadObjektnummer(vMachine);
                    if (vMachine.Objektnummer == null)
                    {
                        var productsResponse = client.GetProductsInMachineResponse(machine.Id);
                        if (productsResponse == null || productsResponse.Result == null)
                        {
                            vMachine.IsChecked = false;
                            vMachine.FehlerText = "Es konnten keine Produkte abgerufen werden";
                        }
                        else
                        {
                            vMachine.Products = productsResponse.Result;
                            AppCore.DBLayer.CheckProducts(vMachine);
                        }
                    }
                    else
                    {
                        vMachine.IsChecked = false;
                    }
                    machines.Add(vMachine);
                }
                // The sort uses the nested path Machine.Name, so rows appear alphabetically by
                // machine name whatever order the telemetry service returned. The view is made on
                // the window's thread, which the binding and the sort use.
                Dispatcher.Invoke(() =>
                {
                    myViewModel.MachineList = CollectionViewSource.GetDefaultView(machines);
                    myViewModel.MachineList.SortDescriptions.Clear();
                    myViewModel.MachineList.SortDescriptions.Add(new SortDescription("Machine.Name", ListSortDirection.Ascending));
                });
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex);
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            btnImport.IsEnabled = false;

            var myViewModel = (vmMachineImport)this.DataContext;

            // Returning here, before the transaction starts, covers a load that failed or returned
            // no machines.
            if (myViewModel.MachineList == null)
                return;

            ((GenericDevice)AppCore.DBLayer.Mandant.MainDevice).GenericConnection.BeginTransaction();
            try
            {
                // Iterates the sorted view, so inserts run in name order. Any exception from
                // InsertMachine rolls back every row inserted so far, which makes the import
                // all-or-nothing.
                foreach (vmMachine machine in myViewModel.MachineList)
                {
                    if (!machine.IsChecked)
                        continue;
                    AppCore.DBLayer.InsertMachine(machine);
                }
                ((GenericDevice)AppCore.DBLayer.Mandant.MainDevice).GenericConnection.CommitTransaction();
                MessageBox.Show("Der Import wurde erfolgreich abgeschlossen", "Import erfolgreich", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                ((GenericDevice)AppCore.DBLayer.Mandant.MainDevice).GenericConnection.RollbackTransaction();
                ExMessageBox.Show(ex);
            }
        }
    }
}
