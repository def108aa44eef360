/*
 * Progress window of the Vensoft batch run: starts the run when loaded, shows its progress, lets
 * the user cancel it and closes with the result when the run has ended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using zenlera.Vending.Core;
using zenlera.Vending.Schnittstellen.Functions;

namespace zenlera.Vending.Schnittstellen.Views
{
    public partial class vVensoftFortschritt : Window
    {
        private readonly List<Automatenstamm.Models.Automat> automaten;
        private readonly VensoftWrapper wrapper = new VensoftWrapper();
        /// <summary>
        /// Set by abbrechen, whether the cancel comes from the button or from a close attempt.
        /// Completed then reports the dialog result as false, even if the run ended normally.
        /// </summary>
        private bool abgebrochen = false;
        /// <summary>
        /// Set by beenden before DialogResult is assigned, so that Window_Closing lets the
        /// resulting close through instead of cancelling it again.
        /// </summary>
        private bool beendet = false;

        public vVensoftFortschritt(List<Automatenstamm.Models.Automat> _Automaten)
        {
            InitializeComponent();
            automaten = _Automaten;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Progress values are posted to the window's Dispatcher, so the bar is updated on the
            // UI thread whichever thread raises the event.
            wrapper.ReportProgress += p => Dispatcher.BeginInvoke(new Action(() => pbFortschritt.Value = p));
            try
            {
                // Starts the run; Completed is called when it ends. A MessageException thrown here
                // closes the dialog with false.
                wrapper.CreateUpdateMachines(automaten, Completed);
            }
            catch (MessageException ex)
            {
                MessageBox.Show(ex.Message, ex.Caption, ex.Button, ex.Icon);
                beenden(false);
            }
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            abbrechen();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // While the run is busy, a close is turned into a cancel request. The window closes
            // later from Completed, once the worker stops.
            if (!beendet && wrapper.Worker.IsBusy)
            {
                e.Cancel = true;
                abbrechen();
            }
        }

        private void abbrechen()
        {
            abgebrochen = true;
            btnAbbrechen.IsEnabled = false;
            wrapper.Worker.CancelAsync();
        }

        private void Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ExMessageBox.Show(e.Error);
                beenden(false);
                return;
            }
            MessageBox.Show(e.Result as string, "Vensoft", MessageBoxButton.OK, MessageBoxImage.Information);
            beenden(!abgebrochen);
        }

        private void beenden(bool _Ergebnis)
        {
            beendet = true;
            DialogResult = _Ergebnis; // schließt das modale Fenster
        }
    }
}
