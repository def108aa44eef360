/*
 * Lets the user pick customer machine sites (Objekte) from a filtered grid and reloads the list in
 * the background whenever a filter changes. Every change to the text, combo box, checkboxes or
 * refresh command restarts a 500 ms DispatcherTimer. Its tick starts the BackgroundWorker, which
 * queries AppCore.DBLayer.GetObjekte off the UI thread, and the completion handler replaces the
 * bound Objekte collection on the UI thread. Closing only hides the window so it can be shown
 * again, and ForceClose is the only way to really close it.
 */
using zenlera.Vending.Tourenuebersicht.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vVKBelegePicker.xaml
    /// </summary>
    public partial class vVKBelegePicker : Window
    {
        private vmObjektPicker vmObjektPicker = new vmObjektPicker();

        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Debounce timer: each restart resets the 500 ms countdown, so three keystrokes 200 ms
        /// apart run one query, 500 ms after the last key.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        private bool shutdown = false;

        public vVKBelegePicker()
        {
            InitializeComponent();
            DataContext = vmObjektPicker;
            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmObjektPicker.FilterArten)).Cast<vmObjektPicker.FilterArten>();
            // Selecting index 0 fires cmbFilter_SelectionChanged, which starts the timer, so the
            // first load runs about 500 ms after construction.
            cmbFilter.SelectedIndex = 0;
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
        }

        public void Show(Window _Owner)
        {
            base.Show();
            Activate();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // While a query is still running, the timer stays enabled, so the load is retried on
            // the next tick instead of being lost.
            if (backgroundWorker.IsBusy)
                return;
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = AppCore.DBLayer.GetObjekte(Dispatcher, vmObjektPicker);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This runs on the UI thread, so the bound collection can be changed here; an
            // exception raised in DoWork is shown instead of reading e.Result, which would rethrow it.
            if (e.Error != null)
            {
                e.Error.Show(Title);
                return;
            }
            vmObjektPicker.Objekte.Clear();
            foreach (var tmp in (System.Collections.Generic.List<vmObjekt>)e.Result)
                vmObjektPicker.Objekte.Add(tmp);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!shutdown)
            {
                // Don't close the window
                e.Cancel = true;

                // Hide window instead
                Hide();
            }
        }

        public void ForceClose()
        {
            shutdown = true;
            Close();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        // Close goes through Window_Closing, so Escape hides the window rather
                        // than closing it.
                        e.Handled = true;
                        Close();
                    }
                    break;
            }
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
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
