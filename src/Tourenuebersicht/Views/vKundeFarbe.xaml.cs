/*
 * Lets the user pick the colour of a customer from the named colours (or none). OK stores the
 * choice in KHKKontokorrent.USER_Farbe; Cancel keeps the starting colour in SelectedColor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    public partial class vKundeFarbe : Window
    {
        /// <summary>
        /// Sentinel key for the first list entry; its transparent brush is only for display and is
        /// saved as null.
        /// </summary>
        private const string KeineFarbe = "(keine Farbe)";
        /// <summary>
        /// Set by ShowDialog and used by the OK click when it writes the colour.
        /// </summary>
        private string kundeId = null;

        public Color? SelectedColor { get; private set; }

        public vKundeFarbe()
        {
            InitializeComponent();
            // The list is built once for each instance and sorted by name; Colors has names that
            // share a value, such as Aqua and Cyan, and the preselection below picks the first in
            // sort order (Aqua).
            List<KeyValuePair<string, Brush>> farben = new List<KeyValuePair<string, Brush>>();
            farben.Add(new KeyValuePair<string, Brush>(KeineFarbe, Brushes.Transparent));
            foreach (PropertyInfo p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static).OrderBy(x => x.Name))
                farben.Add(new KeyValuePair<string, Brush>(p.Name, new SolidColorBrush((Color)p.GetValue(null))));
            lstFarben.ItemsSource = farben;
        }

        public bool? ShowDialog(Window _Owner, string _KundeId, string _KundeMatchcode, string _KundeFarbe)
        {
            Owner = _Owner;
            kundeId = _KundeId;
            lblKunde.Content = $"{_KundeId} - {_KundeMatchcode}";
            try
            {
                // ColorConverter accepts names and hex strings such as "#FF0000"; a blank or
                // unparseable value leads to null, which selects the KeineFarbe entry.
                SelectedColor = string.IsNullOrWhiteSpace(_KundeFarbe) ? (Color?)null : (Color)ColorConverter.ConvertFromString(_KundeFarbe);
            }
            catch
            {
                SelectedColor = null;
            }
            // A colour is matched by value against the brushes, and null is matched by the
            // sentinel key.
            lstFarben.SelectedItem = ((List<KeyValuePair<string, Brush>>)lstFarben.ItemsSource)
                .FirstOrDefault(x => SelectedColor.HasValue ? (x.Value as SolidColorBrush)?.Color == SelectedColor.Value : x.Key == KeineFarbe);
            if (lstFarben.SelectedItem != null) lstFarben.ScrollIntoView(lstFarben.SelectedItem);
            return ShowDialog();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Returns without closing when nothing is selected.
            if (!(lstFarben.SelectedItem is KeyValuePair<string, Brush> auswahl)) return;
            Color? farbe = auswahl.Key == KeineFarbe ? (Color?)null : ((SolidColorBrush)auswahl.Value).Color;
            try
            {
                // The database write comes first; SelectedColor and DialogResult change only after
                // it succeeds, and on an exception the window stays open with the starting colour.
                AppCore.DBLayer.SetKundeFarbe(kundeId, farbe);
                SelectedColor = farbe;
                DialogResult = true;
            }
            catch (System.Exception ex)
            {
                ExMessageBox.Show(ex, "Kundenfarbe");
            }
        }

        private void lstFarben_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click runs the same path as OK, including the database write.
            btnOK_Click(sender, e);
        }
    }
}
