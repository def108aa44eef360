/*
 * One counter reading of a machine. Stand, AnzahlTest and ZaehlerVersion can be edited. The two
 * decimal values are rounded to the counter's decimal places (ZaehlerNKS) and can also be edited
 * as formatted text. Dirty compares the current values with the snapshot taken when the row was
 * loaded, and IsEnabled depends on whether the money count has been closed.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Text;

namespace zenlera.Vending.Automatenstamm.ViewModels
{
    public class vmZaehlerstand : zenlera.Vending.Core.vmBase
    {
        public int ID { get; }
        public int? ZaehlerID { get; }

        private int zaehlerVersion = 1;
        public int ZaehlerVersion { get => zaehlerVersion; set => this.SetProperty(ref zaehlerVersion, value, nameof(ZaehlerVersion)); }
        public int ZaehlerVersionAlt { get; }

        public string ZaehlerBezeichnung { get; }
        public Int16 ZaehlerNKS { get; }

        public DateTime Datum { get; }
        public DateTime Erfassungsdatum { get; }
        public string Erfasser { get; }
        public string Bemerkung { get; }

        public DateTime? GeldzaehlungAbgeschlossenAm { get; }
        public string GeldzaehlungAbgeschlossenVon { get; }

        public decimal StandAlt { get; }

        private decimal stand = 0.0M;
        public decimal Stand
        {
            get => stand;
            set
            {
                // Math.Round on decimal rounds half to even. With ZaehlerNKS 2, 1.005 becomes 1.00
                // and 1.015 becomes 1.02.
                decimal rounded = Math.Round(value, ZaehlerNKS);
                SetProperty(ref stand, rounded, nameof(Stand));
            }
        }
        public string StandString
        {
            // Shows exactly ZaehlerNKS decimals. For example, 7 with ZaehlerNKS 1 becomes "7.0" in
            // the current culture's format.
            get => Stand.ToString($"N{ZaehlerNKS}");
            set
            {
                // If ToDecimal returns null, the previous Stand is kept and no notification is
                // raised.
                decimal? dec = value.ToDecimal();
                if (dec != null)
                    Stand = dec.Value;
            }
        }

        public decimal AnzahlTestAlt { get; }

        private decimal anzahlTest = 0.0M;
        public decimal AnzahlTest
        {
            get => anzahlTest;
            set
            {
                decimal rounded = Math.Round(value, ZaehlerNKS);
                SetProperty(ref anzahlTest, rounded, nameof(AnzahlTest));
            }
        }
        public string AnzahlTestString
        {
            get => AnzahlTest.ToString($"N{ZaehlerNKS}");
            set
            {
                // Same rule as StandString: text that does not convert leaves AnzahlTest
                // unchanged.
                decimal? dec = value.ToDecimal();
                if (dec != null)
                    AnzahlTest = dec.Value;
            }
        }

        /// <summary>
        /// Compares rounded current values with the snapshot from the constructor. Editing a value
        /// and then restoring it makes the row clean again.
        /// </summary>
        public bool Dirty => ZaehlerVersion != ZaehlerVersionAlt || Stand != StandAlt || AnzahlTest != AnzahlTestAlt;

        /// <summary>
        /// Editing is tied to GeldzaehlungAbgeschlossenAm, the date the money count was closed,
        /// being unset according to IsNullOrNotSet.
        /// </summary>
        public bool IsEnabled => GeldzaehlungAbgeschlossenAm.IsNullOrNotSet();

        public vmZaehlerstand(IGenericReader _Reader)
        {
            ID = _Reader.GetInt32("ID");
            ZaehlerID = _Reader.GetNullableInt32("ZaehlerID");
            ZaehlerVersion = _Reader.GetInt32("ZaehlerVersion");
            ZaehlerVersionAlt = ZaehlerVersion;
            ZaehlerBezeichnung = _Reader.GetString("ZaehlerBezeichnung");
            // ZaehlerNKS must be read before Stand and AnzahlTest, because their setters round to
            // it. If it were read later, they would be rounded with 0 decimals, so 12.34 would
            // become 12.
            ZaehlerNKS = _Reader.GetInt16("ZaehlerNKS");
            Datum = _Reader.GetDateTime("Datum");
            Erfassungsdatum = _Reader.GetDateTime("Erfassungsdatum");
            Erfasser = _Reader.GetString("Erfasser");
            Bemerkung = _Reader.GetString("Bemerkung");
            Stand = _Reader.GetDecimal("Stand");
            // The snapshot is taken after rounding, so Dirty starts out false even when the
            // database value had more decimals.
            StandAlt = Stand;
            AnzahlTest = _Reader.GetDecimal("AnzahlTest");
            AnzahlTestAlt = AnzahlTest;
            GeldzaehlungAbgeschlossenVon = _Reader.GetString("GeldzaehlungAbgeschlossenVon");
            GeldzaehlungAbgeschlossenAm = _Reader.GetNullableDateTime("GeldzaehlungAbgeschlossenAm");
        }
    }
}
