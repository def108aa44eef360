/*
 * Modal dialog that edits the object, customer and address assignment of one purchase position
 * through vmZuordnungEinkaufsposition. ShowDialog(BelegPosition) creates the view model as
 * DataContext and returns true only after OK has validated and saved it. The text boxes commit
 * their text to the bindings on leaving a field or on Enter. The three search buttons open lookups
 * narrowed by a WHERE fragment built from the other two fields, so the picked value fits the
 * assignment already entered.
 */
using zenlera.Vending.Datensatzsuche.Models;
using zenlera.Vending.Einkauf.ViewModels;
using Sagede.OfficeLine.Wawi.BelegEngine;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using zenlera.Vending.Core;

namespace zenlera.Vending.Einkauf.Views
{
    /// <summary>
    /// Interaktionslogik für vZuordnungEinkaufsposition.xaml
    /// </summary>
    public partial class vZuordnungEinkaufsposition : Window
    {
        /// <summary>
        /// Stays false unless OK saves, so closing by Cancel or the window frame returns false.
        /// </summary>
        private bool? InternalDialogResult = false;
        private vmZuordnungEinkaufsposition vmZuordnungEinkaufsposition = null;

        public vZuordnungEinkaufsposition()
        {
            InitializeComponent();
        }

        public bool? ShowDialog(BelegPosition _Position)
        {
            // Window.ShowDialog blocks until Close, then the result set by the OK handler is
            // returned.
            DataContext = vmZuordnungEinkaufsposition = new vmZuordnungEinkaufsposition(_Position);
            base.ShowDialog();
            return InternalDialogResult;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pushes text not yet committed into the view model so validation and Save see the
                // current input.
                txtAutomatennummer.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                txtKundennummer.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                txtAdresse.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                // With any validation error the dialog stays open and nothing is saved.
                if (!Validation.GetHasError(txtAutomatennummer) && !Validation.GetHasError(txtKundennummer) &&
                    !Validation.GetHasError(txtAdresse))
                {
                    vmZuordnungEinkaufsposition.Save();
                    InternalDialogResult = true;
                    Close();
                }
            }
            catch (MessageException mex)
            {
                // MessageException is shown as a plain notice; any other exception goes to
                // ExMessageBox.
                MessageBox.Show(mex.Message, "zenlera Vending", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Selecting all text on focus lets typing replace the whole value.
        /// </summary>
        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        private void txtAutomatennummer_LostFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void txtAutomatennummer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        // Marking Enter handled stops its further processing; on empty or blank
                        // text the focus stays and nothing is assigned.
                        e.Handled = true;
                        if (!string.IsNullOrWhiteSpace(txtAutomatennummer.Text))
                        {
                            // Setting the property directly runs the object setter's cascade to
                            // customer and address.
                            vmZuordnungEinkaufsposition.Objektnummer = txtAutomatennummer.Text;
                            ((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }

                        break;
                    }
            }
        }

        private void btnAutomatSuchen_Click(object sender, RoutedEventArgs e)
        {
            var wc = new StringBuilder();
            // Fragments are appended only for set values; a null Adresse makes Adresse > 0 false,
            // so no address filter is added.
            if (!string.IsNullOrWhiteSpace(vmZuordnungEinkaufsposition.Kunde))
                wc.Append(" AND o.Kto=" + vmZuordnungEinkaufsposition.Kunde.ToSQL());
            if (vmZuordnungEinkaufsposition.Adresse > 0)
                wc.Append(string.Format(" AND o.Adresse={0}", vmZuordnungEinkaufsposition.Adresse));
            var vmAutomat = AppCore.OpenAutomatenSuche(vmZuordnungEinkaufsposition.Objektnummer, wc.ToString());
            // When the search returns nothing the object number is kept as it was.
            if (vmAutomat != null)
                vmZuordnungEinkaufsposition.Objektnummer = vmAutomat.Objektnummer;
        }

        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        // Unlike UebernehmenUndWeiter, this only moves focus and does not push the
                        // binding itself.
                        e.Handled = true;
                        ((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        break;
                    }
            }
        }

        private void btnKundeSuchen_Click(object sender, RoutedEventArgs e)
        {
            var wc = new StringBuilder();
            // Limits customers to the account that owns the entered object in the same Mandant.
            if (!string.IsNullOrWhiteSpace(vmZuordnungEinkaufsposition.Objektnummer))
                wc.Append(" AND k.Kto=(SELECT Kto FROM netSMObjekte WHERE Objektnummer=" +
                          vmZuordnungEinkaufsposition.Objektnummer.ToSQL() + " AND Mandant=k.Mandant)");
            if (vmZuordnungEinkaufsposition.Adresse > 0)
                wc.Append(string.Format(" AND k.Adresse={0}", vmZuordnungEinkaufsposition.Adresse));
            var vmKunde = AppCore.OpenKundensuche(vmZuordnungEinkaufsposition.Kunde, wc.ToString());
            if (vmKunde != null)
                vmZuordnungEinkaufsposition.Kunde = vmKunde.Kto;
        }

        private void btnAdresseSuchen_Click(object sender, RoutedEventArgs e)
        {
            var wc = new StringBuilder();
            // Both filters can apply at once, so a listed address must equal both the customer's
            // and the object's address.
            if (!string.IsNullOrWhiteSpace(vmZuordnungEinkaufsposition.Kunde))
                wc.Append(" AND a.Adresse=(SELECT Adresse FROM KHKKontokorrent WHERE Kto=" +
                          vmZuordnungEinkaufsposition.Kunde.ToSQL() + " AND Mandant=a.Mandant)");
            if (!string.IsNullOrWhiteSpace(vmZuordnungEinkaufsposition.Objektnummer))
                wc.Append(" AND a.Adresse=(SELECT Adresse FROM netSMObjekte WHERE Objektnummer=" +
                          vmZuordnungEinkaufsposition.Objektnummer.ToSQL() + " AND Mandant=a.Mandant)");
            var vmAdresse = AppCore.OpenAdressensuche(vmZuordnungEinkaufsposition.Adresse?.ToString(), wc.ToString());
            if (vmAdresse != null)
                vmZuordnungEinkaufsposition.Adresse = vmAdresse.AdresseID;
        }

        /// <summary>
        /// Commits the customer text when leaving the field, which runs the Kunde setter's address
        /// lookup.
        /// </summary>
        private void txtKundennummer_LostFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void txtKundennummer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UebernehmenUndWeiter(sender, e);
        }

        private void txtAdresse_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UebernehmenUndWeiter(sender, e);
        }

        private void txtAdresse_LostFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        /// <summary>
        /// Enter schreibt den Text der TextBox in die Bindung und geht zum nächsten Feld
        /// </summary>
        private static void UebernehmenUndWeiter(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        // Handled stops further processing of Enter; updating the source before
                        // moving focus commits the typed value right away.
                        e.Handled = true;
                        ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        ((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        break;
                    }
            }
        }
    }
}
