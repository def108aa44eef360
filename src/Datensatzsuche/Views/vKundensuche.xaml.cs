/*
 * A modal customer search window. Edits to the filter restart a 500 ms timer, whose tick runs
 * AppCore.DBLayerG.GetKunden with this view model on a BackgroundWorker. The completion handler
 * then refills Kunden. Enter or a double-click on a row stores the Kunde in SelectedKey, sets
 * dialogResult to true and closes the window. Closing only hides it unless ForceClose set
 * shutdown, so filters and results survive between calls.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Shared.RealTimeData;
using zenlera.Vending.Datensatzsuche.Models;
using zenlera.Vending.Datensatzsuche.ViewModels;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Data;

namespace zenlera.Vending.Datensatzsuche.Views
{
	/// <summary>
	/// Interaktionslogik für vKundensuche.xaml
	/// </summary>
	public partial class vKundensuche : Window
    {
        /// <summary>
        /// This object is both the DataContext and the query input; the worker reads its properties
        /// while the query runs.
        /// </summary>
        ViewModels.vmKundensuche vmKundensuche = new vmKundensuche();
        readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        DispatcherTimer timer = new DispatcherTimer();
        public Kunde SelectedKey { get; private set; }
        /// <summary>
        /// ShowDialog returns this: true after a row was picked, null when the window was left any
        /// other way.
        /// </summary>
        bool? dialogResult = null;
        bool shutdown = false;

        public vKundensuche()
        {
            InitializeComponent();
            DataContext = vmKundensuche;

            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmKundensuche.FilterArten)).Cast<vmKundensuche.FilterArten>();
            cmbFilter.SelectedIndex = 0;

            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;

            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
        }
        /// <summary>
        /// Result and selection are cleared first, and WhereClause is replaced on each call. Unlike
        /// vAutomatensuche, a blank or whitespace matchcode starts no immediate query and leaves
        /// the previous filter text in place.
        /// </summary>
        public bool? ShowDialog(string _Matchcode, string _WhereClause = null)
        {
            dialogResult = null;
            SelectedKey = null;
            vmKundensuche.WhereClause = _WhereClause;

            if (!string.IsNullOrWhiteSpace(_Matchcode))
            {
                vmKundensuche.FilterText = _Matchcode;
                timer_Tick(null, null);
            }

            // A call with no arguments resolves to the base Window.ShowDialog, not to this
            // overload.
            this.ShowDialog();
            return dialogResult;
        }

        /// <summary>
        /// While the worker is busy, the tick skips the run but keeps the timer enabled, so it
        /// retries every 500 ms. When idle, it stops the timer first, so one burst of changes gives
        /// one query.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (backgroundWorker.IsBusy) return;
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = AppCore.DBLayerG.GetKunden(this.vmKundensuche);
        }
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clearing before the error check leaves the grid empty after a failed query. The
            // exception goes to the Show extension with the window title.
            vmKundensuche.Kunden.Clear();
            if (e.Error != null)
            {
                e.Error.Show(Title);
                return;
            }
            ((List<Kunde>)e.Result).ForEach(x => vmKundensuche.Kunden.Add(x));
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Any close not started by ForceClose is cancelled and turned into Hide.
            if (!shutdown)
            {
                e.Cancel = true;
                Hide();
            }
        }
        public void ForceClose()
        {
            shutdown = true;
            this.Close();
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
            // Restarts the countdown, so the query runs 500 ms after the last edit; the check box
            // and refresh handlers below do the same.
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
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtFilter.Focus();
            timer.Stop();
            // Runs the first query at once and drops any tick already pending.
            timer_Tick(null, null);
        }
        private void txtFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Down:
                    {
                        if (dgObjekte.Items.Count == 0) return;

                        e.Handled = true;
                        dgObjekte.SelectedIndex = 0;
                        dgObjekte.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                        break;
                    }
            }
        }

        private void DataGridRow_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    e.Handled = true;

                    // A DataContext that is not a Kunde yields null here, while dialogResult is
                    // still set to true.
                    SelectedKey = ((DataGridCellsPresenter)e.Source).DataContext as Kunde;
                    dialogResult = true;
                    this.Close();

                    break;
            }
        }
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            SelectedKey = ((DataGridRow)e.Source).DataContext as Kunde;
            dialogResult = true;
            this.Close();
        }
        private void dgObjekte_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }

    }
}
