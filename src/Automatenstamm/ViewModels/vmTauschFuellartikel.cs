/*
 * Replaces one fill article with another across a filtered set of machines. The user sets the old
 * and new article, a machine range and a category range. LoadList then fetches the matching
 * machine entries, and Apply writes the new article into each of them. Setting either article
 * number also looks up its Bezeichnung1 from KHKArtikel for display.
 */
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.LagerEngine.Structures;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace zenlera.Vending.Automatenstamm.ViewModels
{
    public class vmTauschFuellartikel : vmBase
    {
        public List<BehaelterTyp> BehaelterTypen { get; private set; }

        public List<Kategorie> Kategorien { get; private set; }

        public Kategorie KategorieVon { get; set; }
        public Kategorie KategorieBis { get; set; }

        public List<vmAutomatFuellartikel> Eintraege { get; private set; }

        public string FuellartikelAltBezeichnung { get; private set; }
        public string FuellartikelNeuBezeichnung { get; private set; }

        private string fuellartikelAlt = null;
        public string FuellartikelAlt
        {
            get => fuellartikelAlt;
            set
            {
                this.SetProperty(ref fuellartikelAlt, value, nameof(FuellartikelAlt));
                // The value is embedded in the filter through ToSQL. The description is recomputed
                // on every assignment, even when the article number did not change.
                FuellartikelAltBezeichnung = DbLookup.GetString("Bezeichnung1", "KHKArtikel", "Artikelnummer=" + value.ToSQL());
                NotifyPropertyChanged(nameof(FuellartikelAltBezeichnung));
            }
        }

        private string fuellartikelNeu = null;
        public string FuellartikelNeu
        {
            get => fuellartikelNeu;
            set
            {
                this.SetProperty(ref fuellartikelNeu, value, nameof(FuellartikelNeu));
                FuellartikelNeuBezeichnung = DbLookup.GetString("Bezeichnung1", "KHKArtikel", "Artikelnummer=" + value.ToSQL());
                NotifyPropertyChanged(nameof(FuellartikelNeuBezeichnung));
            }
        }

        private string automatVon = null;
        public string AutomatVon
        {
            get => automatVon;
            set => this.SetProperty(ref automatVon, value, nameof(AutomatVon));
        }

        private string automatBis = null;
        public string AutomatBis
        {
            get => automatBis;
            set => this.SetProperty(ref automatBis, value, nameof(AutomatBis));
        }

        public vmTauschFuellartikel()
        {
            // Categories and container types are loaded once here. The container types are later
            // passed to the list query so that each entry can resolve its own type.
            Kategorien = AppCore.DBLayerAT.GetAutomatKategorien();
            BehaelterTypen = AppCore.DBLayerAT.GetAutomatBehaelterTypen();
        }

        public void LoadList()
        {
            // Replaces Eintraege entirely. Apply iterates this list, so LoadList has to run before
            // Apply.
            Eintraege = AppCore.DBLayerAT.GetAutomatFuellartikelTauschListe(FuellartikelAlt, AutomatVon, AutomatBis, KategorieVon, KategorieBis, BehaelterTypen);
            NotifyPropertyChanged(nameof(Eintraege));
        }

        public bool Apply()
        {
            // Each entry is updated with the old and new article, its Anwahl, its numeric capacity
            // and its container type.
            foreach (vmAutomatFuellartikel eintrag in Eintraege)
                AppCore.DBLayerAT.UpdateAutomatFuellartikel(eintrag.AutomatNummer, FuellartikelAlt, FuellartikelNeu, eintrag.Anwahl, eintrag.KapazitaetDec, eintrag.BehaelterTyp);
            MessageBox.Show("Füllartikel wurden erfolgreich umgestellt.", "Füllartikel tauschen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // Returns true whenever the loop finishes. Exceptions from an update are not caught
            // here and propagate to the caller.
            return true;
        }
    }
}
