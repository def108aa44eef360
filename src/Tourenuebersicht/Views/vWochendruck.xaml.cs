/*
 * Print dialog of the week plan: week key yyyyww and employee, then preview, print or design the
 * List & Label report Wochenuebersicht_OL.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using zenlera.Vending.Tourenuebersicht.Auswertungen;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    public partial class vWochendruck : Window
    {
        public vWochendruck()
        {
            InitializeComponent();
            // Every new instance queries the employee list from the database.
            cmbMitarbeiter.ItemsSource = AppCore.DBLayer.GetMitarbeiter();
        }

        public bool? ShowDialog(Window _Owner, int _JahrWoche, string _Mitarbeiter)
        {
            Owner = _Owner;
            return Anzeigen(_JahrWoche, _Mitarbeiter);
        }

        public bool? ShowDialog(int _AccessHandleID, int _JahrWoche, string _Mitarbeiter)
        {
            // For the COM entry point, the host's window handle becomes the owner, so the dialog
            // stays in front of the host window.
            WindowInteropHelper owner = new WindowInteropHelper(this);
            owner.Owner = new IntPtr(_AccessHandleID);
            return Anzeigen(_JahrWoche, _Mitarbeiter);
        }

        private bool? Anzeigen(int _JahrWoche, string _Mitarbeiter)
        {
            // The week key is shown as a plain number, for example 202503 for week 3 of 2025.
            txtWoche.Text = _JahrWoche.ToString();
            // If the value is null or not in the list, no employee is selected and Drucken passes
            // null.
            cmbMitarbeiter.SelectedValue = _Mitarbeiter;
            return ShowDialog();
        }

        private void Drucken(bool _Design, bool _Vorschau)
        {
            // Only text that ToInt turns into null is rejected here; any number, such as 202599,
            // is passed on.
            int? woche = txtWoche.Text.ToInt();
            if (woche == null)
            {
                MessageBox.Show("Bitte geben Sie die Woche in der Form JJJJWW an.", "Wochenplan drucken", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string ma = cmbMitarbeiter.SelectedValue as string;
            // The same week and the same employee serve as both lower and upper bound, so the
            // report covers exactly one week and one employee.
            new LLAuswertungen().Wochenuebersicht(woche.Value, woche.Value, ma, ma, _Design, _Vorschau);
            // The dialog closes after preview, print and design alike.
            DialogResult = true;
        }

        private void btnVorschau_Click(object sender, RoutedEventArgs e)
        {
            Drucken(false, true);
        }

        private void btnDrucken_Click(object sender, RoutedEventArgs e)
        {
            Drucken(false, false);
        }

        private void btnDesign_Click(object sender, RoutedEventArgs e)
        {
            Drucken(true, false);
        }
    }
}
