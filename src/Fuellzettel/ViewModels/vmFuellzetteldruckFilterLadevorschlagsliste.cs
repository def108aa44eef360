/*
 * Holds the filter for the loading suggestion list: a date range, customers and article groups.
 * The range ends today and starts a configured number of months earlier. Article group selections
 * are restored from and saved to a JSON preference of DBKey tuples. Selecting a group carries over
 * to every group whose Key extends it with a dot.
 */
using zenlera.Vending.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zenlera.Vending.Fuellzettel.ViewModels
{
    public class vmFuellzetteldruckFilterLadevorschlagsliste : vmBase
    {
        public DateTime DatumVon { get; set; }
        public DateTime DatumBis { get; set; }
        public List<vmSelectableViewModel> KundeList { get; private set; }
        public List<vmSelectableViewModel> SelectedKunde
        {
            get
            {
                return KundeList.GetSelectedItems();
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<vmSelectableViewModel> ArtikelgruppeList { get; private set; }
        public List<vmSelectableViewModel> SelectedArtikelgruppe
        {
            get
            {
                return ArtikelgruppeList.GetSelectedItems();
            }
        }

        private vmFuellzetteldruck vmParent = null;

        public vmFuellzetteldruckFilterLadevorschlagsliste(vmFuellzetteldruck _vmFuellzetteldruck)
        {
            vmParent = _vmFuellzetteldruck;
            DatumBis = DateTime.Now.Date;
            // The month count comes from a base setting and defaults to 3 when it yields no
            // number; negated, it steps back, so by default DatumVon is three months before today.
            DatumVon = DatumBis.AddMonths(AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "BerechnungPicklisteMonate").ToInt().GetValueOrDefault(3) * -1);

            ArtikelgruppeList = new System.Collections.ObjectModel.ObservableCollection<vmSelectableViewModel>(AppCore.DBLayerFZ.GetLadevorschlagslisteArtikelgruppen());
            // Restored before the handlers are attached, so restoring cannot run
            // Artikelgruppe_OnSelectionChanged on the children of a restored group.
            LoadSelectedArtikelgruppe();
            foreach (vmSelectableViewModel tmpItem in ArtikelgruppeList)
                tmpItem.OnSelectionChanged += new vmSelectableViewModel.OnSelectionChangedHandler(Artikelgruppe_OnSelectionChanged);
        }

        private void Artikelgruppe_OnSelectionChanged(object sender)
        {
            //click on main-parent items will apply to all children, as seen in windows explorer;
            vmSelectableViewModel tmpSender = sender as vmSelectableViewModel;
            if (tmpSender == null) return;

            // Matching Key plus "." reaches every descendant: for Key "1" the items "1.2" and
            // "1.2.3" follow, but "12" does not.
            foreach (vmSelectableViewModel tmpItem in ArtikelgruppeList)
                if (tmpItem.Key.StartsWith(tmpSender.Key + "."))
                    tmpItem.IsSelected = tmpSender.IsSelected;
        }

        public void LoadKunden()
        {
            // The selection is captured before KundeList is replaced and reapplied by Key;
            // customers no longer returned are dropped.
            List<vmSelectableViewModel> selKunde = SelectedKunde;
            KundeList = AppCore.DBLayerFZ.GetLadevorschlagslisteKunden(vmParent);
            foreach (vmSelectableViewModel tmpItem in KundeList)
            {
                if (selKunde.Where(x => x.Key == tmpItem.Key).Count() > 0)
                    tmpItem.IsSelected = true;
            }
            // KundeList has no change notification of its own, so the view is told here.
            NotifyPropertyChanged(nameof(KundeList));
        }

        public void SaveSelectedArtikelgruppe()
        {
            string json = JsonConvert.SerializeObject(SelectedArtikelgruppe?.Select(x => x.DBKey));
            AppCore.SetPreference(this, "Artikelgruppen", json);
        }
        public void LoadSelectedArtikelgruppe()
        {
            string json = AppCore.GetPreference(this, "Artikelgruppen");
            if (string.IsNullOrWhiteSpace(json))
                return;

            // Tuple equality compares the three strings, so stored keys match new item instances;
            // items whose DBKey is not such a tuple are skipped.
            IEnumerable<Tuple<string, string, string>> tmpList = JsonConvert.DeserializeObject<IEnumerable<Tuple<string, string, string>>>(json);
            foreach (Tuple<string, string, string> tmpKey in tmpList)
                foreach (vmSelectableViewModel tmpItem in ArtikelgruppeList)
                {
                    Tuple<string, string, string> tmpItemKey = tmpItem.DBKey as Tuple<string, string, string>;
                    if (tmpItemKey == null) continue;
                    if (tmpKey.Equals(tmpItemKey))
                    {
                        tmpItem.IsSelected = true;
                        break;
                    }
                }
        }
    }
}
