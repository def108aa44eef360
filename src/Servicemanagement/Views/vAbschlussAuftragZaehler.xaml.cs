/*
 * Dialog for entering counter readings for one BelID, bound to a vmAbschlussAuftragZaehler whose
 * AutomatList holds one vmZaehlerstandserfassung per Automat. On OK it warns once about a missing
 * Zaehler or Zaehlerstand, then saves. The key handlers turn Return into a move to the next field,
 * so data can be entered without the mouse.
 */
using zenlera.Vending.Automatenstamm.ViewModels;
using zenlera.Vending.Servicemanagement.ViewModels;
using zenlera.Vending.Tourenuebersicht;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zenlera.Vending.Servicemanagement.Views
{
    public partial class vAbschlussAuftragZaehler : Window
    {
        private vmAbschlussAuftragZaehler vmAbschlussAuftragZaehler = null;

        public vAbschlussAuftragZaehler()
        {
            InitializeComponent();
        }

        public bool? ShowDialog(int _BelID)
        {
            this.DataContext = vmAbschlussAuftragZaehler = new vmAbschlussAuftragZaehler(_BelID);

            return this.ShowDialog();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the first incomplete entry is asked about: answering No aborts before saving,
            // and answering Yes skips checking the rest. For entry A without a Zaehler and entry B
            // with a Zaehler but no Zaehlerstand, only the Zaehler question appears.
            foreach (vmZaehlerstandserfassung _item in vmAbschlussAuftragZaehler.AutomatList)
            {
                if (_item.Zaehler == null)
                {
                    if (MessageBox.Show("Sie haben nicht in allen Automaten einen Zähler ausgewählt. Möchten Sie trotzdem fortfahren?", "Keinen Zähler ausgewählt", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;

                    break;
                }
                else if (_item.Zaehler != null && !_item.Zaehlerstand.HasValue)
                {
                    if (MessageBox.Show("Sie haben nicht in allen Automaten einen Zählerstand eingegeben. Möchten Sie trotzdem fortfahren?", "Keinen Zählerstand eingegeben", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;

                    break;
                }
            }

            // Save runs only after the user has accepted any gaps. Success closes the dialog with
            // true; failure shows the error and keeps the entered values for correction.
            try
            {
                vmAbschlussAuftragZaehler.Save();

                this.DialogResult = true;
            }
            catch (System.Exception exc)
            {
                ExMessageBox.Show(exc, null, null);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Selecting all text on focus lets a typed value replace the current one.
        /// </summary>
        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        private void cmb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        // Marking the key handled stops the control from processing Return itself
                        // before focus moves to the next element in tab order.
                        e.Handled = true;
                        ((ComboBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        break;
                    }
            }
        }

        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        e.Handled = true;
                        ((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        break;
                    }
            }
        }

        private void dtp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        e.Handled = true;
                        // From the date picker, Return jumps straight to txtBemerkungNeu instead
                        // of the next element in tab order.
                        txtBemerkungNeu.FocusAndSelect();
                        break;
                    }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses the first focusable element so input can start without clicking.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
    }
}
