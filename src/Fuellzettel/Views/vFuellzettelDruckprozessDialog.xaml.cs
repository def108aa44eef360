/*
 * Progress window for a print run. Once its content is rendered, it creates a FuellzettelDrucken,
 * sends its progress events to the text fields through the dispatcher and runs Print on a separate
 * STA background thread. isRunning and isCanceled are read and written only on the UI thread.
 * Cancel and closing both go through btnAbbrechen_Click, and the window closes itself by setting
 * DialogResult after the thread ends.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Models;
using zenlera.Vending.Fuellzettel.ViewModels;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace zenlera.Vending.Fuellzettel.Views
{
    /// <summary>
    /// Fortschritt des Druckvorgangs; der Druck läuft in einem STA-Thread, "Abbrechen" hält ihn nach dem laufenden Beleg an.
    /// </summary>
    public partial class vFuellzettelDruckprozessDialog : Window
    {
        private vmFuellzetteldruck viewModel = null;
        private FuellzettelDrucken drucken = null;
        private bool isCanceled = false;
        private bool isRunning = false;

        public vFuellzettelDruckprozessDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the view model for the worker thread, then shows the window modally; the run
        /// starts later in Window_ContentRendered.
        /// </summary>
        public bool? ShowDialog(vmFuellzetteldruck _ViewModel)
        {
            viewModel = _ViewModel;
            return ShowDialog();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // ContentRendered can fire again; because drucken is already set by then, the print
            // job starts only once per window.
            if (drucken != null) return;

            drucken = new FuellzettelDrucken(AppCore.Mandant);
            // The event is raised on the worker thread, so the text fields are set through
            // Dispatcher.BeginInvoke on the UI thread.
            drucken.PrintJobUpdated += (s, args) => Dispatcher.BeginInvoke(new Action(() =>
            {
                txtJob.Text = args.CurrentJob;
                txtMitarbeiter.Text = args.Mitarbeiter;
                txtDatum.Text = args.Datum.ToShortDateString();
                txtFuellzettelID.Text = args.FuellzettelID?.ToString();
            }));

            isRunning = true;
            Thread thread = new Thread(() =>
            {
                // Exceptions are caught on the worker thread so they can be shown on the UI thread
                // instead of ending the thread without a message.
                Exception fehler = null;
                try
                {
                    drucken.Print(viewModel);
                }
                catch (Exception ex)
                {
                    fehler = ex;
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    isRunning = false;
                    if (fehler != null)
                        ExMessageBox.Show(fehler);
                    // Setting DialogResult closes the window. isRunning is already false at this
                    // point, so OnClosing lets it close. The result is true only when Print threw
                    // nothing and the user did not cancel.
                    DialogResult = fehler == null && !isCanceled;
                }));
            });
            // SetApartmentState must be called before Start. As a background thread it does not
            // keep the process alive after the main thread ends.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the cancel request so the final DialogResult is false even
            // when Print ends normally after this.
            isCanceled = true;
            btnAbbrechen.IsEnabled = false;
            drucken?.Cancel();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Schließen erst, wenn der laufende Beleg fertig ist
            if (isRunning)
            {
                // The close is refused and turned into a cancel request; the worker's dispatcher
                // callback closes the window once Print returns.
                e.Cancel = true;
                btnAbbrechen_Click(this, null);
            }
            base.OnClosing(e);
        }
    }
}
