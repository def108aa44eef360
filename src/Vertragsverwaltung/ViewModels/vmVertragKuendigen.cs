/*
 * Holds the data for cancelling one contract and checks it before saving. Kuendigen checks four
 * things in a fixed order: the cancellation date, the gekündigt-zum date, the confirmed
 * termination date and the reason. At the first gap it shows a warning and returns false. It then
 * asks for confirmation when the confirmed date falls before the date the contract was invoiced
 * to. Only after that does it hand the whole view model to AppCore.DBLayerV.VertragKuendigen. The
 * get-only properties are fixed once the object exists, and the String properties turn month
 * counts into display text.
 */
using System;
using System.Collections.ObjectModel;

using zenlera.Vending.Core;
using zenlera.Vending.Vertragsverwaltung.Models;
using Sagede.OfficeLine.Data;

using Telerik.Windows.Controls;

namespace zenlera.Vending.Vertragsverwaltung.ViewModels
{
    public class vmVertragKuendigen : vmBase
    {
        #region Variablen

        public int VertragID { get; }

        public string KundeMatchcode { get; }
        public DateTime? Vertragsbeginn { get; }
        public int VerlaengerungUm { get; }
        /// <summary>
        /// Only exactly 1 gives the singular, so 3 gives "3 Monate" and 0 gives "0 Monate". The two
        /// String properties below follow the same rule.
        /// </summary>
        public string VerlaengerungUmString => VerlaengerungUm == 1 ? "1 Monat" : $"{VerlaengerungUm} Monate";
        public int VerlaengerungUmErste { get; }
        public string VerlaengerungUmErsteString => VerlaengerungUmErste == 1 ? "1 Monat" : $"{VerlaengerungUmErste} Monate";

        public int Kuendigungsfrist { get; }
        public string KuendigungsfristString => Kuendigungsfrist == 1 ? "1 Monat" : $"{Kuendigungsfrist} Monate";
        public DateTime? Kuendigungsdatum { get; set; }
        public DateTime? SpaetesterKuendigungstermin { get; }
        public DateTime? GekuendigtZum { get; set; }

        public DateTime? FruehestesVertragsende { get; }

        public DateTime? BestaetigterKuendigungstermin { get; set; }
        public DateTime? AbgerechnetZum { get; }

        public ObservableCollection<Kuendigungsgrund> ListKuendigungsgrund { get; }
        public Kuendigungsgrund Kuendigungsgrund { get; set; }

        public string Kuendigungsweg { get; set; }
        public string Ansprechpartner { get; set; }
        public string Zusatzinfo { get; set; }

        #endregion Variablen

        public vmVertragKuendigen(int _VertragID, IGenericReader _Reader)
        {
            VertragID = _VertragID;
            KundeMatchcode = _Reader.GetString("Matchcode");
            Vertragsbeginn = _Reader.GetNullableDateTime("VertragslaufzeitVon");
            VerlaengerungUm = _Reader.GetNullableInt32("VerlaengernUm") ?? 0;
            VerlaengerungUmErste = _Reader.GetNullableInt32("VerlaengernUmErste") ?? 0;
            Kuendigungsfrist = _Reader.GetNullableInt32("Kuendigungsfrist") ?? 0;
            AbgerechnetZum = _Reader.GetNullableDateTime("AbgerechnetZum");
            ListKuendigungsgrund = new ObservableCollection<Kuendigungsgrund>(AppCore.DBLayerV.GetKuendigungsgrundList());
            VertragsterminBerechnen(Vertragsbeginn, VerlaengerungUmErste, VerlaengerungUm, Kuendigungsfrist, DateTime.Today, out DateTime? fruehestesEnde, out DateTime? spaetesterKuendigungstermin);
            FruehestesVertragsende = fruehestesEnde;
            SpaetesterKuendigungstermin = spaetesterKuendigungstermin;
        }

        /// <summary>
        /// Earliest contract end whose notice date is not before the reference day: the first term, then
        /// whole renewal periods, always counted from the start. Notice date = end minus the notice months.
        /// </summary>
        public static void VertragsterminBerechnen(DateTime? _Beginn, int _Erste, int _Um, int _Frist, DateTime _Stichtag, out DateTime? _FruehestesEnde, out DateTime? _SpaetesterKuendigungstermin)
        {
            _FruehestesEnde = null;
            _SpaetesterKuendigungstermin = null;
            if (_Beginn == null || _Erste <= 0) return;
            int k = 0;
            DateTime ende = _Beginn.Value.AddMonths(_Erste);
            while (ende.AddMonths(-_Frist) < _Stichtag && _Um > 0)
            {
                k++;
                ende = _Beginn.Value.AddMonths(_Erste + k * _Um);
            }
            _FruehestesEnde = ende;
            _SpaetesterKuendigungstermin = ende.AddMonths(-_Frist);
        }


        #region Methoden

        /// <summary>
        /// Returns true only after the save has been committed. Each false return means an unfilled
        /// required field, a declined confirmation or a failed (rolled back) save, and nothing has been
        /// written in that case.
        /// </summary>
        public bool Kuendigen()
        {
            if (Kuendigungsdatum.IsNullOrNotSet())
            {
                System.Windows.MessageBox.Show("Bitte geben Sie ein Kündigungsdatum an!", "Vertragsverwaltung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            if (GekuendigtZum.IsNullOrNotSet())
            {
                System.Windows.MessageBox.Show("Bitte geben Sie ein gekündigt-zum-Datum an!", "Vertragsverwaltung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            if (BestaetigterKuendigungstermin.IsNullOrNotSet())
            {
                System.Windows.MessageBox.Show("Bitte geben Sie einen bestätigten Kündigungstermin an!", "Vertragsverwaltung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            if(Kuendigungsgrund == null)
            {
                System.Windows.MessageBox.Show("Bitte geben Sie einen Kündigungsgrund an!", "Vertragsverwaltung", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            // The earlier check already ensures BestaetigterKuendigungstermin has a value, so the
            // comparison only depends on AbgerechnetZum. Example: confirmed on 31.03. and invoiced
            // to 30.06. triggers the question, and answering No returns false without saving.
            if (!AbgerechnetZum.IsNullOrNotSet() && BestaetigterKuendigungstermin < AbgerechnetZum)
            {
                if (System.Windows.MessageBox.Show($"Der bestätigte Kündigungstermin ist {BestaetigterKuendigungstermin.Value.ToShortDateString()}, aber dieser Vertrag wurde bis zum {AbgerechnetZum.Value.ToShortDateString()} abgerechnet.\r\nMöchten Sie diesen Vertrag trotzdem kündigen?", "Vertrag kündigen", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != System.Windows.MessageBoxResult.Yes)
                    return false;
            }

            // The data layer receives this view model itself, so every value it stores comes from
            // the properties above as they are at this moment.
            return AppCore.DBLayerV.VertragKuendigen(this);
        }
        
        #endregion Methoden
    }
}
