/*
 * A modal search window that queries in the background while the user edits the filter. Each
 * filter, check box or refresh change restarts a 500 ms timer. The tick starts a BackgroundWorker,
 * which calls AppCore.DBLayerAT.GetObjekte with this view model, and the completion handler
 * refills Objekte. Picking a row sets SelectedKey and dialogResult, then closes the window.
 * Closing becomes hiding unless ForceClose was called, so one instance keeps its filters and
 * results between ShowDialog calls.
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
	/// Interaktionslogik für vAutomatensuche.xaml
	/// </summary>
	public partial class vAutomatensuche : Window
    {
        /// <summary>
        /// This object is the DataContext and is also passed whole to the worker, so the query
        /// reads whatever the filter properties hold when it starts.
        /// </summary>
        ViewModels.vmAutomatensuche vmAutomatensuche = new vmAutomatensuche();
        readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        DispatcherTimer timer = new DispatcherTimer();
        public vmAutomat SelectedKey { get; private set; }
        /// <summary>
        /// Each ShowDialog resets this to null, and only a row selection sets it to true.
        /// </summary>
        bool? dialogResult = null;
        bool shutdown = false;

        public vAutomatensuche()
        {
            InitializeComponent();
            DataContext = vmAutomatensuche;

            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmAutomatensuche.FilterArten)).Cast<vmAutomatensuche.FilterArten>();
            cmbFilter.SelectedIndex = 0;

            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;

            // For example, typing three letters 200 ms apart restarts the timer each time, so one
            // query runs 500 ms after the last letter.
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
        }
        /// <summary>
        /// Automatnummer wins when both it and Automatkennung are non-blank; if both are blank, the
        /// previous filter stays. Kundennummer is overwritten on every call. Returns the chosen
        /// row, or null when none was picked.
        /// </summary>
        public vmAutomat ShowDialog(Window _Owner, string _Automatnummer = null, string _Automatkennung = null, string _Kundennummer = null)
        {
            if (_Owner != null)
                Owner = _Owner;

            if (!string.IsNullOrWhiteSpace(_Automatnummer))
            {
                vmAutomatensuche.FilterText = _Automatnummer;
                vmAutomatensuche.FilterArt = vmAutomatensuche.FilterArten.Automatennummer;
            }
            else if (!string.IsNullOrWhiteSpace(_Automatkennung))
            {
                vmAutomatensuche.FilterText = _Automatkennung;
                vmAutomatensuche.FilterArt = vmAutomatensuche.FilterArten.Automatenkennung;
            }

            vmAutomatensuche.Kundennummer = _Kundennummer;

            SelectedKey = null;
            dialogResult = null;
            this.ShowDialog();
            return SelectedKey;
        }
        public bool? ShowDialog(string _Matchcode)
        {
            return ShowDialog(_Matchcode, null);
        }
        /// <summary>
        /// A null filter kind becomes Automatenkennung, and Kundennummer keeps whatever an earlier
        /// call set. A non-null matchcode, even an empty one, starts a query at once instead of
        /// waiting for the timer.
        /// </summary>
        public bool? ShowDialog(string _Matchcode, vmAutomatensuche.FilterArten? _FilterArt, string _WhereClause = null)
        {
            vmAutomatensuche.WhereClause = _WhereClause;
            vmAutomatensuche.FilterArt = _FilterArt ?? vmAutomatensuche.FilterArten.Automatenkennung;

            if (_Matchcode != null)
            {
                vmAutomatensuche.FilterText = _Matchcode;
                timer_Tick(null, null);
            }

            SelectedKey = null;
            dialogResult = null;
            this.ShowDialog();
            return dialogResult;
        }

        /// <summary>
        /// While a query runs, the tick returns without disabling the timer, so it retries every
        /// 500 ms. When the worker is idle, the timer is stopped so each burst of changes gives one
        /// query.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (backgroundWorker.IsBusy) return;
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = AppCore.DBLayerAT.GetObjekte(this.Dispatcher, this.vmAutomatensuche);
        }
        /// <summary>
        /// The list is cleared before the error check, so after a failed query the grid is empty
        /// and the exception goes to the Show extension with the window title.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            vmAutomatensuche.Objekte.Clear();
            if (e.Error != null)
            {
                e.Error.Show(Title);
                return;
            }
            ((List<vmAutomat>)e.Result).ForEach(x => vmAutomatensuche.Objekte.Add(x));
        }
        /// <summary>
        /// Every close not started by ForceClose is cancelled and becomes Hide, which keeps the
        /// instance reusable.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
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
                // Close goes through Window_Closing, so Escape hides the window and leaves
                // dialogResult as it was.
                case Key.Escape:
                    e.Handled = true;
                    Close();

                    break;
            }
        }
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stop then Start restarts the 500 ms countdown; the three handlers below do the same.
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

                    // The row item comes from the cells presenter's DataContext. An item that is
                    // not a vmAutomat gives null here, while dialogResult is still set to true.
                    SelectedKey = ((DataGridCellsPresenter)e.Source).DataContext as vmAutomat;
                    dialogResult = true;
                    this.Close();

                    break;
            }
        }
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            SelectedKey = ((DataGridRow)e.Source).DataContext as vmAutomat;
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
