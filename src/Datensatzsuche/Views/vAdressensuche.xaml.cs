/*
 * Modal address search window that is hidden instead of closed, so one instance can be shown again
 * and again. Each filter change restarts a 500 ms DispatcherTimer. Its tick starts a
 * BackgroundWorker that queries addresses with the view model's filter, and the completion handler
 * refills the bound Adressen collection. Enter or a double-click on a row sets SelectedKey and
 * dialogResult, while Escape closes with a null result.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Datensatzsuche.Models;
using zenlera.Vending.Datensatzsuche.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace zenlera.Vending.Datensatzsuche.Views
{
    public partial class vAdressensuche : Window
    {
        public Adresse SelectedKey { get; private set; }

        private vmAdressensuche vmAdressensuche = new vmAdressensuche();
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private DispatcherTimer timer = new DispatcherTimer();
        private bool? dialogResult = null;
        private bool shutdown = false;

        public vAdressensuche()
        {
            InitializeComponent();
            DataContext = vmAdressensuche;
            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmAdressensuche.FilterArten)).Cast<vmAdressensuche.FilterArten>();
            cmbFilter.SelectedIndex = 0;
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
        }

        public bool? ShowDialog(string _Matchcode, string _WhereClause = null)
        {
            // Clears the result left from an earlier showing, since the instance is reused. A
            // non-empty matchcode starts a search at once instead of waiting for the timer.
            dialogResult = null;
            SelectedKey = null;
            vmAdressensuche.WhereClause = _WhereClause;
            if (!string.IsNullOrWhiteSpace(_Matchcode))
            {
                vmAdressensuche.FilterText = _Matchcode;
                timer_Tick(null, null);
            }
            base.ShowDialog();
            return dialogResult;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // While a search runs, the tick returns with the timer still enabled, so it fires
            // again after 500 ms until the worker is free.
            if (backgroundWorker.IsBusy) return;
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = AppCore.DBLayerG.GetAdressen(vmAdressensuche);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error the message is shown and the previous results stay in the list.
            if (e.Error != null)
            {
                e.Error.Show(Title);
                return;
            }
            vmAdressensuche.Adressen.Clear();
            ((System.Collections.Generic.List<Adresse>)e.Result).ForEach(x => vmAdressensuche.Adressen.Add(x));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Unless ForceClose has set shutdown, closing only hides the window, so the instance
            // survives for the next ShowDialog call.
            if (!shutdown)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        public void ForceClose()
        {
            // Setting shutdown lets Window_Closing pass, so this ends the window for good.
            shutdown = true;
            Close();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    e.Handled = true;
                    Close();
                    break;
            }
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stop followed by Start restarts the 500 ms wait, so typing triggers one search after
            // a pause rather than one per keystroke.
            timer.Stop();
            timer.Start();
        }

        private void cmbFilter_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtFilter.Focus();
            // Stopping first drops a pending tick; the direct call then searches immediately on
            // load.
            timer.Stop();
            timer_Tick(null, null);
        }

        private void txtFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Down:
                    // Down moves focus from the filter box to the first result. With no results,
                    // the key goes to the text box as usual.
                    if (dgObjekte.Items.Count == 0) break;
                    e.Handled = true;
                    dgObjekte.SelectedIndex = 0;
                    dgObjekte.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    break;
            }
        }

        private void DataGridRow_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    e.Handled = true;
                    // The source here is the row's cells presenter, whose DataContext is that
                    // row's address.
                    SelectedKey = ((DataGridCellsPresenter)e.Source).DataContext as Adresse;
                    dialogResult = true;
                    Close();
                    break;
            }
        }

        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            SelectedKey = ((System.Windows.Controls.DataGridRow)e.Source).DataContext as Adresse;
            dialogResult = true;
            Close();
        }

        private void dgObjekte_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is consumed at the grid so it travels no further up to the window.
            if (e.Key == Key.Enter) e.Handled = true;
        }
    }
}
