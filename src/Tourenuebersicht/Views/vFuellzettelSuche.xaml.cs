/*
 * Search for a fill slip. Every filter change restarts a 500 ms timer; its tick loads the slips in
 * the background. Double-click or Enter returns the chosen slip, Esc returns null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using zenlera.Vending.Tourenuebersicht.ViewModels;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    public partial class vFuellzettelSuche : Window
    {
        /// <summary>
        /// The field shares its type's name, so vmFuellzettelSuche.FilterArten below still resolves
        /// to the nested enum.
        /// </summary>
        private readonly vmFuellzettelSuche vmFuellzettelSuche = new vmFuellzettelSuche();
        /// <summary>
        /// A single worker, so at most one load runs at a time.
        /// </summary>
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private vmFuellzettelSuchergebnis ergebnis = null;

        public vFuellzettelSuche()
        {
            InitializeComponent();
            DataContext = vmFuellzettelSuche;
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            // Debounce: if "ab" is typed within 500 ms, only one load starts, 500 ms after the
            // last change.
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
            // The combo box lists every FilterArten value and preselects the view model's starting
            // filter.
            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmFuellzettelSuche.FilterArten)).Cast<vmFuellzettelSuche.FilterArten>();
            cmbFilter.SelectedItem = vmFuellzettelSuche.FilterArt;
        }

        public vmFuellzettelSuchergebnis ShowDialog(Window _Owner)
        {
            Owner = _Owner;
            // Reset so that Esc or closing the window returns null and not an earlier choice.
            ergebnis = null;
            txtFilter.Focus();
            ShowDialog();
            return ergebnis;
        }

        private void Filter_Changed(object sender, RoutedEventArgs e)
        {
            // Stopping before starting restarts the full interval.
            timer.Stop();
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // While a load is running, the timer keeps ticking, so the next tick 500 ms later
            // retries; it stops only once a load starts.
            if (backgroundWorker.IsBusy)
                return;
            timer.Stop();
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread; the Dispatcher is passed on to the DB layer together with
            // the filter view model.
            e.Result = AppCore.DBLayer.GetFuellzettel(this.Dispatcher, vmFuellzettelSuche);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // After an error the message is shown and the previous results stay in the list.
            if (e.Error != null)
            {
                ExMessageBox.Show(e.Error, "Füllzettel suchen");
                return;
            }
            // The worker was created on the UI thread, so this handler runs there and may change
            // the bound collection.
            vmFuellzettelSuche.FuellzettelSuchergebnisse.Clear();
            foreach (vmFuellzettelSuchergebnis f in (List<vmFuellzettelSuchergebnis>)e.Result)
                vmFuellzettelSuche.FuellzettelSuchergebnisse.Add(f);
        }

        private void Uebernehmen()
        {
            // Without a selection ergebnis becomes null and the dialog stays open.
            ergebnis = dgFuellzettel.SelectedItem as vmFuellzettelSuchergebnis;
            if (ergebnis != null) DialogResult = true;
        }

        private void dgFuellzettel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Uebernehmen();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter counts only when a row is selected; otherwise the key is not handled here.
            if (e.Key == Key.Enter && dgFuellzettel.SelectedItem != null)
            {
                Uebernehmen();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                ergebnis = null;
                DialogResult = false;
                e.Handled = true;
            }
        }
    }
}
