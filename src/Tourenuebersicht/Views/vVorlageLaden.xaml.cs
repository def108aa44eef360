/*
 * Lists saved weekly route templates (Wochenvorlagen) for loading, filtered by a text and a filter
 * kind, and lets the user delete one. Filter changes restart a 500 ms DispatcherTimer whose tick
 * starts a BackgroundWorker calling AppCore.DBLayer.GetWochenVorlagen with the view model. The
 * completion handler replaces the bound WochenVorlagen collection on the UI thread. Show and
 * delete call the tick handler directly to reload without waiting. Closing hides the window for
 * reuse until ForceClose sets shutdown.
 */
using zenlera.Vending.Tourenuebersicht.ViewModels;
using Sagede.OfficeLine.Wawi.BelegEngine;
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
    /// Interaction logic for vVorlageLaden.xaml
    /// </summary>
    public partial class vVorlageLaden : Window
    {
        private vmVorlageLaden vmVorlageLaden = new vmVorlageLaden();

        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private DispatcherTimer timer = new DispatcherTimer();
        private bool shutdown = false;

        public vVorlageLaden()
        {
            InitializeComponent();
            DataContext = vmVorlageLaden;
            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmVorlageLaden.FilterArten)).Cast<vmVorlageLaden.FilterArten>();
            // This fires cmbFilter_SelectionChanged and so starts the timer, giving a first load
            // 500 ms after construction.
            cmbFilter.SelectedIndex = 0;
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = AppCore.DBLayer.GetWochenVorlagen(vmVorlageLaden);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This runs on the UI thread; reading e.Result rethrows any exception raised in
            // DoWork.
            if (e.Error != null)
            {
                e.Error.Show("Wochenvorlagen laden");
                return;
            }
            vmVorlageLaden.WochenVorlagen.Clear();
            foreach (var tmp in (System.Collections.Generic.List<vmWochenVorlage>)e.Result)
                vmVorlageLaden.WochenVorlagen.Add(tmp);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // If a load is still running, the timer is kept enabled and the tick tries again 500 ms
            // later.
            if (backgroundWorker.IsBusy)
            {
                timer.IsEnabled = true;
                return;
            }
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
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

        public void Show(Window _Owner, string _Mitarbeiter)
        {
            // Calling the tick directly starts a load at once and stops any pending timer, so the
            // list is fresh when the window appears.
            timer_Tick(null, null);
            Owner = _Owner;
            base.Show();
            Activate();
            txtFilter.FocusAndSelect();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    {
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

        private void mniDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            vmWochenVorlage tmpSelection = dgWochenVorlagen.SelectedItem as vmWochenVorlage;
            if (tmpSelection == null)
                return;

            // The default button is No, so pressing Enter on the prompt does not delete.
            MessageBoxResult tmpResult = MessageBox.Show("Möchten Sie die gewählte Wochenvorlage wirklich löschen?", "Wochenvorlage löschen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (tmpResult != MessageBoxResult.Yes)
                return;

            try
            {
                AppCore.DBLayer.DeleteWochenVorlage(tmpSelection);
            }
            catch (Exception ex)
            {
                // A failed delete is reported, but the list is still reloaded below, so the grid
                // shows what the database holds.
                ex.Show("Wochenvorlage löschen");
            }
            timer_Tick(null,null);

        }

        private void mniRefresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }
    }
}
