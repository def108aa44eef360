/*
 * Lists objects in a non-modal picker window and reloads them on a background thread whenever the
 * filters change. The filter box, combo, checkboxes and Refresh command all restart a 500 ms
 * DispatcherTimer. Its tick starts the BackgroundWorker unless a load is already running, and the
 * completion handler refills the view model's collection on the UI thread. The first load comes
 * from the timer that the constructor's initial combo selection starts. Closing only hides the
 * window until ForceClose is called.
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
    /// Interaction logic for vObjektPicker.xaml
    /// </summary>
    public partial class vObjektPicker : Window
    {
        /// <summary>
        /// Both the DataContext for the bindings and the input handed to GetObjekte.
        /// </summary>
        private vmObjektPicker vmObjektPicker = new vmObjektPicker();
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private DispatcherTimer timer = new DispatcherTimer();
        private bool shutdown = false;

        public vObjektPicker()
        {
            InitializeComponent();

            this.DataContext = vmObjektPicker;

            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmObjektPicker.FilterArten)).Cast<vmObjektPicker.FilterArten>();
            // Raises SelectionChanged, which starts the timer that performs the first load.
            cmbFilter.SelectedIndex = 0;

            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += new EventHandler(timer_Tick);
        }

        public void Show(Window _Owner)
        {
            // No load is triggered here, so reopening the window shows the previous list until a
            // filter changes or Refresh runs.
            this.Owner = _Owner;
            base.Show();
            this.Activate();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // While busy, the timer is left enabled so the tick retries every 500 ms until the
            // worker finishes.
            if (backgroundWorker.IsBusy)
                return;
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. The list travels to RunWorkerCompleted through e.Result.
            e.Result = AppCore.DBLayer.GetObjekte(this.Dispatcher, vmObjektPicker);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clears and refills the same collection that the grid and count label are bound to.
            // If DoWork failed, its exception is shown, since reading e.Result would rethrow it.
            if (e.Error != null)
            {
                e.Error.Show(Title);
                return;
            }
            vmObjektPicker.Objekte.Clear();
            foreach (vmObjekt liste in (List<vmObjekt>)e.Result)
                vmObjektPicker.Objekte.Add(liste);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Hides instead of closing so the instance and its filter state survive, until
            // shutdown has been set.
            if (!shutdown)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        public void ForceClose()
        {
            // Must precede Close so Window_Closing does not cancel it.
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
            // Restarts the 500 ms wait on every keystroke, so only a pause in typing triggers a
            // reload.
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
