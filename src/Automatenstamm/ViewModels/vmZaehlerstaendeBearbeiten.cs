/*
 * Loads the counter readings of one object into an observable collection for editing and passes
 * the whole collection back to DBLayerAT on save.
 */
using zenlera.Vending.Core;
using System.Collections.ObjectModel;

namespace zenlera.Vending.Automatenstamm.ViewModels
{
    public class vmZaehlerstaendeBearbeiten : zenlera.Vending.Core.vmBase
    {
        public string Objektnummer { get; }

        private ObservableCollection<vmZaehlerstand> zaehlerstaende = null;
        public ObservableCollection<vmZaehlerstand> Zaehlerstaende { get => zaehlerstaende; set => SetProperty(ref zaehlerstaende, value, nameof(Zaehlerstaende)); }

        public vmZaehlerstaendeBearbeiten(string _Objektnummer)
        {
            this.Objektnummer = _Objektnummer;
            Zaehlerstaende = new ObservableCollection<vmZaehlerstand>(AppCore.DBLayerAT.GetZaehlerstaende(_Objektnummer));
        }

        public void Save()
        {
            // Every row is handed over, changed or not. Each vmZaehlerstand exposes Dirty to tell
            // which rows differ from the values they were loaded with.
            AppCore.DBLayerAT.SaveZaehlerstaende(this.Zaehlerstaende);
        }
    }
}
