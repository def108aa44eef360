/*
 * The week of one employee in the week planning: seven day view models from Monday on, the kind of
 * each day from the company calendar and the visit counts of the machines in the shown week.
 * Changing the employee or the start date reloads the week from the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using zenlera.Vending.Core;
using zenlera.Vending.Tourenuebersicht.ViewModels;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmTourenuebersicht : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string _PropertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_PropertyName));
        }

        public vmTourenuebersicht(DateTime _Datum)
        {
            Wochentag1 = new vmWochentag();
            Wochentag2 = new vmWochentag();
            Wochentag3 = new vmWochentag();
            Wochentag4 = new vmWochentag();
            Wochentag5 = new vmWochentag();
            Wochentag6 = new vmWochentag();
            Wochentag7 = new vmWochentag();
            dctObjektBesuche = new Dictionary<string, vmObjektBesuche>();
            SetStartdatum(_Datum);
        }

        public vmWochentag Wochentag1 { get; private set; }
        public vmWochentag Wochentag2 { get; private set; }
        public vmWochentag Wochentag3 { get; private set; }
        public vmWochentag Wochentag4 { get; private set; }
        public vmWochentag Wochentag5 { get; private set; }
        public vmWochentag Wochentag6 { get; private set; }
        public vmWochentag Wochentag7 { get; private set; }

        private DateTime startDatum;
        /// <summary>
        /// Montag 00:00 der angezeigten Woche
        /// </summary>
        public DateTime StartDatum
        {
            get { return startDatum; }
            private set { startDatum = value; NotifyPropertyChanged(); }
        }

        private string mitarbeiter = null;
        /// <summary>
        /// Mitarbeiternummer; ein anderer Wert lädt die Woche neu
        /// </summary>
        public string Mitarbeiter
        {
            get { return mitarbeiter; }
            set
            {
                if (mitarbeiter == value) return;
                mitarbeiter = value;
                NotifyPropertyChanged();
                SetStartdatum(StartDatum);
            }
        }

        private string tour = null;
        public string Tour
        {
            get { return tour; }
            set { tour = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Besuche je Objektnummer in der angezeigten Woche
        /// </summary>
        public Dictionary<string, vmObjektBesuche> dctObjektBesuche { get; private set; }

        /// <summary>
        /// Zeigt die Woche, in der _Datum liegt (lädt die Woche auch neu)
        /// </summary>
        public void SetStartdatum(DateTime _Datum)
        {
            StartDatum = _Datum.StartOfWeek(DayOfWeek.Monday).Date;
            vmWochentag[] tage = { Wochentag1, Wochentag2, Wochentag3, Wochentag4, Wochentag5, Wochentag6, Wochentag7 };
            for (int i = 0; i < tage.Length; i++)
                tage[i].SetTourDatum(Mitarbeiter, StartDatum.AddDays(i));

            Dictionary<DateTime, short> arten = AppCore.DBLayer.GetTop7WochentagArten(StartDatum);
            foreach (vmWochentag tag in tage)
                tag.Art = arten.TryGetValue(tag.Datum.Date, out short art) ? (art == -1 ? "Arbeitstag" : "Kein Arbeitstag") : null;

            dctObjektBesuche = string.IsNullOrWhiteSpace(Mitarbeiter)
                ? new Dictionary<string, vmObjektBesuche>()
                : AppCore.DBLayer.GetObjektBesuche(Mitarbeiter, StartDatum, StartDatum.AddDays(6), AppCore.DBLayer.GetArbeitstagInZeitraum(StartDatum, StartDatum.AddDays(6)));
        }

        public void VorigeWoche()
        {
            SetStartdatum(StartDatum.AddDays(-7));
        }

        public void NaechsteWoche()
        {
            SetStartdatum(StartDatum.AddDays(7));
        }
    }
}
