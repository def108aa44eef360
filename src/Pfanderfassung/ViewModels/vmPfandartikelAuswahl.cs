/*
 * Backs the deposit article picker: PfandartikelAuswahlItems feeds its grid, and SelectedItem
 * holds the choice the window returns on a confirmed close.
 */
using System.Collections.ObjectModel;
using zenlera.Vending.Pfanderfassung.Models;

namespace zenlera.Vending.Pfanderfassung.ViewModels
{
    public class vmPfandartikelAuswahl
    {
        #region Properties
        public PfandartikelAuswahlItem SelectedItem { get; set; }
        public ObservableCollection<PfandartikelAuswahlItem> PfandartikelAuswahlItems { get; } = new ObservableCollection<PfandartikelAuswahlItem>();

        #endregion
    }
}
