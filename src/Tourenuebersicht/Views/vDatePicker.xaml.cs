/*
 * Small reusable date dialog of the week planning. Closing only hides it (until ForceClose), so
 * the result is kept in a field: WPF resets DialogResult on a cancelled close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    public partial class vDatePicker : Window
    {
        /// <summary>
        /// Set only by ForceClose; while it is false, every close just hides the window so it can
        /// be shown again.
        /// </summary>
        private bool shutdown = false;
        /// <summary>
        /// Holds the result separately, because a cancelled close resets DialogResult.
        /// </summary>
        private bool? returnValue = null;

        public DateTime? SelectedDate { get; private set; }

        public vDatePicker()
        {
            InitializeComponent();
        }

        public bool? ShowDialog(Window _Owner, DateTime _Datum)
        {
            Owner = _Owner;
            // Both values are reset before each showing so an earlier result cannot leak into this
            // one; closing through the title bar then returns null.
            returnValue = null;
            SelectedDate = null;
            // Date drops the time part so the calendar can match the day.
            calDatum.SelectedDate = _Datum.Date;
            calDatum.DisplayDate = _Datum.Date;
            ShowDialog();
            return returnValue;
        }

        private void Uebernehmen(bool _Ok)
        {
            returnValue = _Ok;
            // On cancel SelectedDate stays null; on OK it is whatever the calendar holds, which
            // may itself be null.
            SelectedDate = _Ok ? calDatum.SelectedDate : null;
            // Close passes through Window_Closing, which hides the window instead while shutdown
            // is false.
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Uebernehmen(true);
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Uebernehmen(false);
        }

        private void calDatum_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click accepts the date the calendar currently has selected.
            Uebernehmen(true);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) { Uebernehmen(true); e.Handled = true; }
            else if (e.Key == Key.Escape) { Uebernehmen(false); e.Handled = true; }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!shutdown)
            {
                e.Cancel = true;
                // Hiding ends the modal ShowDialog call, so the caller gets control back with
                // returnValue.
                Hide();
            }
        }

        /// <summary>
        /// The owner must call this to really close the window; once closed, WPF does not allow it
        /// to be shown again.
        /// </summary>
        public void ForceClose()
        {
            shutdown = true;
            Close();
        }
    }
}
