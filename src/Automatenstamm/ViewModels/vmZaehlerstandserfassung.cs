/*
 * Backs the entry of a new meter reading for a vending machine. Choosing a machine, either by
 * number or through a recurring-task history entry, loads it with its meters, clears the form and
 * preselects a meter. The entered reading and test count are rounded to the meter's decimals and
 * feed the difference and net total shown to the user. Save checks the required inputs and hands
 * the whole view model to the data layer. ZaehlerVersionErstellen reloads the machine after a new
 * meter version is created so the selected meter shows fresh values.
 */
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using zenlera.Vending.Automatenstamm.Models;
using System;
using System.Text;
using System.Windows.Media;

namespace zenlera.Vending.Automatenstamm.ViewModels
{
    public class vmZaehlerstandserfassung : vmBase
    {
        public Automat Automat { get; private set; }

        /// <summary>
        /// Set only when the entry comes from a recurring-task history record; IstAusWKV reflects
        /// it.
        /// </summary>
        public int? WKVVerlaufID { get; set; }

        private Zaehler zaehler = null;
        public Zaehler Zaehler
        {
            get { return zaehler; }
            set { SetProperty(ref zaehler, value); }
        }

        private decimal? zaehlerstand = null;
        [DependentProperties("Differenz", "DifferenzString", "DifferenzBackcolor", "Summe", "SummeString")]
        public decimal? Zaehlerstand
        {
            get { return zaehlerstand; }
            // Rounds to the selected meter's NKS, or to whole numbers when no meter is selected.
            // Example: NKS 2 turns 1234.567 into 1234.57.
            set { SetCalcProperty(ref zaehlerstand, value != null ? Math.Round(value.Value, Zaehler?.NKS ?? 0) : (decimal?)null); }
        }

        public string ZaehlerstandString
        {
            get { return Zaehlerstand?.ToString(string.Format("N{0}", Zaehler?.NKS ?? 0)); }
            // Input that does not parse in the current culture, including an empty string, is
            // ignored and leaves the previous reading in place.
            set
            {
                decimal wert;
                if (decimal.TryParse(value, out wert))
                    Zaehlerstand = wert;
            }
        }


        private DateTime? datum = DateTime.Today;
        public DateTime? Datum
        {
            get { return datum; }
            set { SetProperty(ref datum, value); }
        }

        private string bemerkung = null;
        public string Bemerkung
        {
            get { return bemerkung; }
            set { SetProperty(ref bemerkung, value); }
        }

        /// <summary>
        /// Taken from the current user when the view model is created.
        /// </summary>
        public string UserName { get; set; } = AppCore.Mandant.Benutzer.Name;

        public decimal? Differenz
        {
            // Null unless a machine, a meter, an entered reading and the meter's stored reading
            // all exist. Example: stored 1000 and entered 1050 give 50.
            get
            {
                if (Automat == null || Zaehler == null || Zaehlerstand == null || Zaehler.Zaehlerstand == null)
                    return null;

                return Zaehlerstand - Zaehler.Zaehlerstand;
            }
        }

        public string DifferenzString
        {
            get { return Differenz?.ToString(string.Format("N{0}", Zaehler?.NKS ?? 0)); }
        }

        public Brush DifferenzBackcolor
        {
            get
            {
                // Only a negative difference, meaning a reading below the stored one, turns red.
                // Each read creates a new brush.
                if (Differenz == null || Differenz >= 0)
                    return new SolidColorBrush(Colors.White);
                else
                    return new SolidColorBrush(Colors.Red);
            }
        }

        private decimal? anzahlTest = null;
        [DependentProperties("Summe", "SummeString")]
        public decimal? AnzahlTest
        {
            get { return anzahlTest; }
            // Rounded the same way as Zaehlerstand.
            set
            {
                decimal? test = null;
                if (value != null)
                    test = Math.Round(value.Value, Zaehler?.NKS ?? 0);
                SetCalcProperty(ref anzahlTest, test);
            }
        }

        public string AnzahlTestString
        {
            get { return AnzahlTest?.ToString(string.Format("N{0}", Zaehler?.NKS ?? 0)); }
            set
            {
                decimal wert;
                if (decimal.TryParse(value, out wert))
                    AnzahlTest = wert;
            }
        }

        public decimal? Summe
        {
            // A missing test count counts as 0, and a null Differenz keeps the total null.
            // Example: a difference of 50 and 5 test units give 45.
            get
            {
                if (Zaehlerstand == null)
                    return null;

                return Differenz - (AnzahlTest ?? 0);
            }
        }
        public string SummeString
        {
            get { return Summe?.ToString(string.Format("N{0}", Zaehler?.NKS ?? 0)); }
        }

        public string Objektnummer
        {
            get { return Automat?.Objektnummer; }
            // Blank or unchanged input is ignored, and a null result from ValidateAutomat aborts.
            // Otherwise the returned number is loaded, which resets the entry fields.
            set
            {
                if (string.IsNullOrWhiteSpace(value) || value.Equals(Objektnummer))
                    return;

                string o = AppCore.ValidateAutomat(value);
                if (o == null)
                    return;

                loadAutomat(o);
            }
        }

        public bool IstAusWKV
        {
            get { return WKVVerlaufID != null; }
        }

        #region Constructors

        public vmZaehlerstandserfassung() { }

        public vmZaehlerstandserfassung(string _Objektnummer)
        {
            loadAutomat(_Objektnummer);
        }

        public vmZaehlerstandserfassung(int _WKVVerlaufID)
        {
            // Loading the machine preselects its first meter and clears the remark. The history
            // record's meter and the remark are therefore set afterwards so they survive that
            // reset.
            Zaehler z = AppCore.DBLayerSM.GetWKVVerlaufZaehler(_WKVVerlaufID);
            if (z == null)
                throw new Exception(string.Format("Datensatz in Tabelle \"netSMObjekteWKVVerlauf\" mit ID \"{0}\" konnte nicht gefunden werden.", _WKVVerlaufID));
            loadAutomat(z.Objektnummer);
            this.Zaehler = z;
            WKVVerlaufID = _WKVVerlaufID;
            Bemerkung = "Erfassung durch wiederkehrenden Vorgang";
        }

        /// <summary>
        /// Unlike the ID constructor, a null meter from the history lookup is assigned as is,
        /// leaving no meter selected.
        /// </summary>
        public vmZaehlerstandserfassung(IGenericReader _Reader)
        {
            loadAutomat(_Reader.GetString("Objektnummer"));

            WKVVerlaufID = _Reader.GetNullableInt32("WKVVerlaufID");
            if (WKVVerlaufID != null)
            {
                Bemerkung = "Erfassung durch wiederkehrenden Vorgang";
                Zaehler = AppCore.DBLayerSM.GetWKVVerlaufZaehler(WKVVerlaufID.Value);
            }

        }

        #endregion


        #region Private methods

        private void loadAutomat(string _Objektnummer)
        {
            // Clearing runs after the machine is replaced and before a meter is chosen, so old
            // entries never carry over and the first entry of ZaehlerList becomes the default.
            Automat = AppCore.DBLayerAT.GetAutomat(_Objektnummer, false, true);
            EmptyFields();
            if (Automat != null && Automat.ZaehlerList != null && Automat.ZaehlerList.Count > 0)
                Zaehler = Automat.ZaehlerList[0];

            NotifyPropertyChanged("Objektnummer");
            NotifyPropertyChanged("Automat");
        }

        private void EmptyFields()
        {
            Zaehler = null;
            Datum = DateTime.Today;
            Bemerkung = null;
            AnzahlTest = null;
            Zaehlerstand = null;
        }

        #endregion


        #region Database access methods

        public void Save()
        {
            // The checks run in this order, so only the first missing input is reported.
            if (Objektnummer == null)
                throw new MessageException("Bitte wählen Sie einen Automat aus.");
            if (Zaehler == null)
                throw new MessageException("Bitte wählen Sie einen Zähler aus.");
            if (Zaehlerstand == null)
                throw new MessageException("Bitte tragen Sie einen Zählerstand ein.");
            if (Datum == null)
                throw new MessageException("Bitte tragen Sie ein Datum ein.");

            AppCore.DBLayerAT.SaveZaehlerstand(this, true);
        }

        public bool ZaehlerVersionErstellen()
        {
            // Returns false when there is no machine or meter, and when Tools reports failure.
            if (string.IsNullOrWhiteSpace(Objektnummer) || Zaehler == null)
                return false;

            Tools tools = new Tools();
            if (tools.ZaehlerVersionErstellen(Objektnummer, Zaehler.ZaehlerID))
            {
                // Keeps the old meter so its ID can be found in the reloaded list. If no entry
                // matches, the old meter object stays selected.
                Zaehler z = Zaehler;
                // neuen Zaehlerstand holen
                Automat = AppCore.DBLayerAT.GetAutomat(Objektnummer, false, true);
                NotifyPropertyChanged("Automat");

                #region eigenen Zähler neu setzen

                NotifyPropertyChanged("Zaehler");
                NotifyPropertyChanged("Differenz");
                NotifyPropertyChanged("DifferenzBackcolor");
                NotifyPropertyChanged("Summe");

                // Assigning the fresh meter object brings in the new stored reading and version,
                // while the entered reading is kept.
                foreach (Zaehler z2 in Automat.ZaehlerList)
                    if (z.ZaehlerID == z2.ZaehlerID)
                    {
                        Zaehler = z2;
                        break;
                    }

                #endregion

                return true;
            }
            else
                return false;
        }

        #endregion

    }
}
