/*
 * Modal article search window that returns the chosen article number. Filter changes restart a 500
 * ms DispatcherTimer, whose tick starts a BackgroundWorker that queries articles with the view
 * model's filter. The completion handler refills the bound Artikel collection. Closing really
 * closes this window, so each search needs a new instance.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Datensatzsuche.Models;
using zenlera.Vending.Datensatzsuche.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace zenlera.Vending.Datensatzsuche.Views
{
    public partial class vArtikelsuche : Window
    {
        private vmArtikelsuche VmArtikelSuche = new vmArtikelsuche();
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        private DispatcherTimer timer = new DispatcherTimer();
        private string ReturnString = null;

        public vArtikelsuche()
        {
            InitializeComponent();
            DataContext = VmArtikelSuche;
            cmbFilter.ItemsSource = Enum.GetValues(typeof(vmArtikelsuche.FilterArten)).Cast<vmArtikelsuche.FilterArten>();
            cmbFilter.SelectedIndex = 0;
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the view model and event wiring exist
        /// before these options are set.
        /// </summary>
        public vArtikelsuche(bool _NurAktiveArtikel, bool _Max500, string _WhereClause = null) : this()
        {
            VmArtikelSuche.NurAktiveArtikel = _NurAktiveArtikel;
            VmArtikelSuche.Max500 = _Max500;
            VmArtikelSuche.CustomWhereClause = _WhereClause;
        }

        /// <summary>
        /// A given article number goes into the filter with the Artikelnummer filter type. Returns
        /// null when the window closes without a double-click on an article.
        /// </summary>
        public string ShowDialog(Window _Owner, string _Artikelnummer = null)
        {
            // Parent setzen (dadurch kann der Dialog nicht hinter angelegten Fenster verschwinden)
            if (_Owner != null) Owner = _Owner;
            if (!string.IsNullOrWhiteSpace(_Artikelnummer)) {
                VmArtikelSuche.FilterText = _Artikelnummer;
                VmArtikelSuche.FilterArt = vmArtikelsuche.FilterArten.Artikelnummer;
            }
            base.ShowDialog();
            return ReturnString;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // When the worker is busy, the tick returns with the timer still enabled, so it
            // retries after another 500 ms.
            if (backgroundWorker.IsBusy) return;
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = AppCore.DBLayerAT.GetArtikelSucheArtikel(VmArtikelSuche);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The list is cleared before the error check, so a failed search leaves no results
            // rather than the old ones.
            VmArtikelSuche.Artikel.Clear();
            if (e.Error != null)
            {
                e.Error.Show(Title);
                return;
            }
            foreach (Artikel artikel in (System.Collections.Generic.List<Artikel>)e.Result) VmArtikelSuche.Artikel.Add(artikel);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Escape closes with ReturnString still null.
                    e.Handled = true;
                    Close();
                    break;
            }
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Restarting the timer delays the search until 500 ms after the last change.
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

        private void dgArtikel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with nothing selected leaves the window open and the result unset.
            if (VmArtikelSuche.SelectedArtikel != null)
            {
                ReturnString = VmArtikelSuche.SelectedArtikel?.Artikelnummer;
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtFilter.Focus();
        }
    }
}
