/*
 * Lists objects in a non-modal window, reloads them on a background thread and adds each object's
 * visit count. A filter edit, combo change, checkbox toggle or Refresh command restarts a 500 ms
 * DispatcherTimer, so rapid edits collapse into one reload. The tick disables the timer and starts
 * the BackgroundWorker. DoWork fetches objects with the view model as input, and the completion
 * handler, on the UI thread, replaces the bound collection. Closing only hides the window until
 * ForceClose sets the shutdown flag, so the instance and its filters are reused on every Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using System.ComponentModel;
using System.Windows.Threading;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vObjektBesuche.xaml
    /// </summary>
    public partial class vObjektBesuche : Window
    {
        /// <summary>
        /// Serves as DataContext for the grid and count label, and the same instance is passed to
        /// GetObjekte as the query input.
        /// </summary>
        private vmObjektPicker vmObjektPicker = new vmObjektPicker();
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private DispatcherTimer timer = new DispatcherTimer();
        private bool shutdown = false;

        public vObjektBesuche()
        {
            InitializeComponent();

            this.DataContext = vmObjektPicker;

            // Lists every FilterArten value in declaration order. Selecting index 0 raises
            // SelectionChanged, which already starts the timer.
            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmObjektPicker.FilterArten)).Cast<vmObjektPicker.FilterArten>();
            cmbFilter.SelectedIndex = 0;

            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += new EventHandler(timer_Tick);
        }

        public void Show(Window _Owner)
        {
            // Calls the tick handler directly so the list loads at once instead of after 500 ms.
            // If a load is still running, the call does nothing.
            timer_Tick(null, null);
            this.Owner = _Owner;
            base.Show();
            this.Activate();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // A running load is not interrupted. The timer stays enabled and ticks again every 500
            // ms until the worker is free, so a filter change made during a load is still picked
            // up.
            if (backgroundWorker.IsBusy)
                return;
            // Disabling here turns each restart into a single delayed reload.
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. Counts come from the shared dctObjektBesuche keyed by
            // Objektnummer, and objects without an entry keep the AnzahlBesuche that GetObjekte
            // returned.
            List<vmObjekt> Objekte = AppCore.DBLayer.GetObjekte(this.Dispatcher, vmObjektPicker);
            foreach (var objekt in Objekte)
            {
                if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(objekt.Objektnummer))
                {
                    ViewModels.vmObjektBesuche objektBesuche = AppCore.VMTourenuebersicht.dctObjektBesuche[objekt.Objektnummer];
                    objekt.AnzahlBesuche = objektBesuche.AnzahlBesuche;
                }
            }

            e.Result = Objekte;

        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Refills the existing collection instead of replacing it, so the bindings keep the
            // same instance. If DoWork threw, its exception is shown, since reading e.Result would
            // rethrow it.
            if (e.Error != null)
            {
                e.Error.Show(Title);
                return;
            }
            vmObjektPicker.Objekte.Clear();
            foreach (var liste in (List<vmObjekt>)e.Result)
                vmObjektPicker.Objekte.Add(liste);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unless ForceClose ran, every close, Escape included, is cancelled and the window is
            // only hidden.
            if (!shutdown)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        public void ForceClose()
        {
            // The flag must be set before Close so that Window_Closing lets the close go through.
            shutdown = true;
            this.Close();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    e.Handled = true;
                    this.Close();
                    break;
            }
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stop then Start restarts the full interval. For example, five keystrokes 100 ms
            // apart lead to one reload 500 ms after the last one.
            timer.Stop();
            timer.Start();
        }

        private void cmbFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }

        private void chk_CheckChanged(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }

        private void mniRefresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }

    }
}
