/*
 * Holds one collection record for a Fuellzettel: cash taken out, counts of two jeton kinds, the
 * amounts counted as a check, and change, test and deposit money that may be deducted from cash.
 * An instance is either read from a data reader row or created fresh for a date and Befueller. It
 * exposes totals computed on every read for the UI to bind to. The plain input setters announce
 * the totals that read them, while the change, test and deposit setters go through
 * SetCalcProperty.
 */
using System;
using System.Collections.Generic;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using System.Windows.Media;
using zenlera.Vending.Tourenuebersicht.ViewModels;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmErfassung : ViewModelBase
    {
        #region Variables
        /// <summary>
        /// Backing fields stay null until a value is entered or read. Every total and the colour
        /// treat null as zero.
        /// </summary>
        private decimal? geldEntnommen = null;
        private decimal? anzahlJeton01 = null;
        private decimal? anzahlJeton02 = null;

        private decimal? wechselgeld = null;
        private bool wechselgeldAusBargeld = false;

        private decimal? testgeld = null;
        private bool testgeldAusBargeld = false;

        private decimal? pfandgeld = null;
        private bool pfandgeldAusBargeld = false;

        [DependentProperties("SummeEntnahme", "GeldGezaehltColor")]
        private decimal? geldGezaehlt = null;
        private decimal? jeton01Wert = null;
        private decimal? jeton02Wert = null;
        private decimal? kontrolleJeton01 = null;
        private decimal? kontrolleJeton02 = null;

        #endregion

        #region Properties
        public int? ErfassungID { get; set; }
        public int FuellzettelID { get; private set; }
        public DateTime? Datum { get; set; }
        public bool IstInventur { get; set; }
        public string Bemerkung { get; set; }

        public decimal? GeldEntnommen
        {
            get
            {
                return this.geldEntnommen;
            }
            set
            {
                this.geldEntnommen = value;
                this.NotifyPropertyChanged("GeldEntnommen");
                // GeldEntnommen feeds SummeEntnahme, which the colour compares, so both names must
                // be announced or bound views keep stale values.
                this.NotifyPropertyChanged("SummeEntnahme");
                this.NotifyPropertyChanged("GeldGezaehltColor");
            }
        }

        public decimal? AnzahlJeton01
        {
            get
            {
                return this.anzahlJeton01;
            }
            set
            {
                this.anzahlJeton01 = value;
                this.NotifyPropertyChanged("AnzahlJeton01");
                // The count feeds both the per-jeton product and the overall total, so all three
                // dependents are announced.
                this.NotifyPropertyChanged("SummeJeton01Entnahme");
                this.NotifyPropertyChanged("SummeEntnahme");
                this.NotifyPropertyChanged("GeldGezaehltColor");
            }
        }

        public decimal? AnzahlJeton02
        {
            get
            {
                return this.anzahlJeton02;
            }
            set
            {
                this.anzahlJeton02 = value;
                this.NotifyPropertyChanged("AnzahlJeton02");
                this.NotifyPropertyChanged("SummeJeton02Entnahme");
                this.NotifyPropertyChanged("SummeEntnahme");
                this.NotifyPropertyChanged("GeldGezaehltColor");
            }
        }

        public decimal SummeJeton01Entnahme
        {
            get
            {
                // Count times per-jeton value, with a missing count or value giving 0. For
                // example, 10 jetons at 2.50 give 25, but 10 with no value set give 0.
                return (this.anzahlJeton01 ?? 0m) * (this.jeton01Wert ?? 0m);
            }
        }

        public decimal SummeJeton02Entnahme
        {
            get
            {
                return (this.anzahlJeton02 ?? 0m) * (this.jeton02Wert ?? 0m);
            }
        }

        /// <summary>
        /// The same product for the counted check quantity, mirroring SummeJeton01Entnahme on the
        /// Kontrolle side.
        /// </summary>
        public decimal SummeJeton01Kontrolle
        {
            get
            {
                return (this.kontrolleJeton01 ?? 0m) * (this.jeton01Wert ?? 0m);
            }
        }

        public decimal SummeJeton02Kontrolle
        {
            get
            {
                return (this.kontrolleJeton02 ?? 0m) * (this.jeton02Wert ?? 0m);
            }
        }

        /// <summary>
        /// Unlike GeldEntnommen, this setter notifies only through SetCalcProperty, and the
        /// attribute names SummeEntnahme and GeldGezaehltColor as dependents. Wechselgeld is not
        /// part of SummeEntnahme itself; it only affects the colour check.
        /// </summary>
        [DependentProperties("SummeEntnahme", "GeldGezaehltColor")]
        public decimal? Wechselgeld
        {
            get
            {
                return this.wechselgeld;
            }
            set
            {
                this.SetCalcProperty(ref this.wechselgeld, value, nameof(Wechselgeld));
            }
        }

        /// <summary>
        /// Wechselgeld is subtracted in GeldGezaehltColor only when this flag is true. With the
        /// flag false, the amount enters no total at all.
        /// </summary>
        [DependentProperties("SummeEntnahme", "GeldGezaehltColor")]
        public bool WechselgeldAusBargeld
        {
            get
            {
                return this.wechselgeldAusBargeld;
            }
            set
            {
                this.SetCalcProperty(ref this.wechselgeldAusBargeld, value, nameof(WechselgeldAusBargeld));
            }
        }

        [DependentProperties("SummeEntnahme", "GeldGezaehltColor")]
        public decimal? Testgeld
        {
            get
            {
                return this.testgeld;
            }
            set
            {
                this.SetCalcProperty(ref this.testgeld, value, nameof(Testgeld));
            }
        }

        [DependentProperties("SummeEntnahme", "GeldGezaehltColor")]
        public bool TestgeldAusBargeld
        {
            get
            {
                return this.testgeldAusBargeld;
            }
            set
            {
                this.SetCalcProperty(ref this.testgeldAusBargeld, value, nameof(TestgeldAusBargeld));
            }
        }

        [DependentProperties("SummeEntnahme", "GeldGezaehltColor")]
        public decimal? Pfandgeld
        {
            get
            {
                return this.pfandgeld;
            }
            set
            {
                this.SetCalcProperty(ref this.pfandgeld, value, nameof(Pfandgeld));
            }
        }

        [DependentProperties("SummeEntnahme", "GeldGezaehltColor")]
        public bool PfandgeldAusBargeld
        {
            get
            {
                return this.pfandgeldAusBargeld;
            }
            set
            {
                this.SetCalcProperty(ref this.pfandgeldAusBargeld, value, nameof(PfandgeldAusBargeld));
            }
        }

        public decimal? GeldGezaehlt
        {
            get
            {
                return this.geldGezaehlt;
            }
            set
            {
                this.geldGezaehlt = value;
                this.NotifyPropertyChanged("GeldGezaehlt");
                // Counted cash feeds SummeKontrolle, the check side, not SummeEntnahme.
                this.NotifyPropertyChanged("SummeKontrolle");
                this.NotifyPropertyChanged("GeldGezaehltColor");
            }
        }

        public decimal? Jeton01Wert
        {
            get
            {
                return this.jeton01Wert;
            }
            set
            {
                // A jeton value multiplies into both the taken-out and the check side, so every
                // product and total that uses it is announced.
                this.jeton01Wert = value;
                this.NotifyPropertyChanged("Jeton01Wert");
                this.NotifyPropertyChanged("SummeEntnahme");
                this.NotifyPropertyChanged("SummeJeton01Entnahme");
                this.NotifyPropertyChanged("SummeJeton01Kontrolle");
                this.NotifyPropertyChanged("SummeKontrolle");
                this.NotifyPropertyChanged("GeldGezaehltColor");
            }
        }

        public decimal? Jeton02Wert
        {
            get
            {
                return this.jeton02Wert;
            }
            set
            {
                this.jeton02Wert = value;
                this.NotifyPropertyChanged("Jeton02Wert");
                this.NotifyPropertyChanged("SummeEntnahme");
                this.NotifyPropertyChanged("SummeJeton02Entnahme");
                this.NotifyPropertyChanged("SummeJeton02Kontrolle");
                this.NotifyPropertyChanged("SummeKontrolle");
                this.NotifyPropertyChanged("GeldGezaehltColor");
            }
        }

        public decimal? KontrolleJeton01
        {
            get
            {
                return this.kontrolleJeton01;
            }
            set
            {
                this.kontrolleJeton01 = value;
                this.NotifyPropertyChanged("KontrolleJeton01");
                this.NotifyPropertyChanged("SummeJeton01Kontrolle");
                this.NotifyPropertyChanged("SummeKontrolle");
                this.NotifyPropertyChanged("GeldGezaehltColor");
            }
        }

        public decimal? KontrolleJeton02
        {
            get
            {
                return this.kontrolleJeton02;
            }
            set
            {
                this.kontrolleJeton02 = value;
                this.NotifyPropertyChanged("KontrolleJeton02");
                this.NotifyPropertyChanged("SummeJeton02Kontrolle");
                this.NotifyPropertyChanged("SummeKontrolle");
                this.NotifyPropertyChanged("GeldGezaehltColor");
            }
        }

        public string Befueller { get; set; }
        public string AngelegtVon { get; set; }
        public DateTime? AngelegtAm { get; set; }
        public string GeaendertVon { get; set; }
        public DateTime? GeaendertAm { get; set; }


        public decimal? SummeEntnahme
        {
            get
            {
                // Cash plus both jeton products, with missing inputs counted as zero, so the
                // result is never null despite the nullable type. For example, 100 cash, 10 jetons
                // at 2 and none of the second kind give 120.
                return this.GeldEntnommen.GetValueOrDefault() + (this.AnzahlJeton01.GetValueOrDefault() * this.Jeton01Wert.GetValueOrDefault()) + (this.AnzahlJeton02.GetValueOrDefault() * this.Jeton02Wert.GetValueOrDefault());
            }
        }

        public decimal? SummeKontrolle
        {
            get
            {
                // Counted cash plus the check counts times the same jeton values. For example, 100
                // counted and no check jetons give 100.
                return this.GeldGezaehlt.GetValueOrDefault() + (this.KontrolleJeton01.GetValueOrDefault() * this.Jeton01Wert.GetValueOrDefault()) + (this.KontrolleJeton02.GetValueOrDefault() * this.Jeton02Wert.GetValueOrDefault());
            }
        }
        public DateTime? AbgeschlossenAm { get; private set; }
        public string AbgeschlossenVon { get; private set; }
        public bool IstAbgerechnet
        {
            get
            {
                // A record counts as settled exactly when a closing time is present.
                // AbgeschlossenAm is set only by the reader constructor.
                return this.AbgeschlossenAm != null;
            }
        }
        /// <summary>
        /// Set only from a reader row; the other two constructors leave it false.
        /// </summary>
        public bool IstErfassung { get; private set; }

        public Brush GeldGezaehltColor
        {
            get
            {
                // White means nothing was taken out, even if SummeKontrolle is non-zero.
                if (this.SummeEntnahme == 0m)
                    return Brushes.White;
                // Taken-out total minus each amount whose AusBargeld flag is set, compared exactly
                // with the check total. Example: SummeEntnahme 120 with WechselgeldAusBargeld true
                // and Wechselgeld 20 gives 100; GeldGezaehlt 100 then yields LightGreen. With the
                // flag false it compares 120 against 100 and yields LightCoral.
                if ((this.SummeEntnahme - (this.WechselgeldAusBargeld ? (this.Wechselgeld ?? 0m) : 0m) - (this.TestgeldAusBargeld ? (this.Testgeld ?? 0m) : 0m) - (this.PfandgeldAusBargeld ? (this.Pfandgeld ?? 0m) : 0m)) == this.SummeKontrolle)
                    return Brushes.LightGreen;
                else
                    return Brushes.LightCoral;
            }
        }

        /// <summary>
        /// Keyed by vmFuellzettel.AnwahlBehaelterKey. Both parameterised constructors leave it
        /// null, so callers must assign it before reading entries.
        /// </summary>
        public Dictionary<vmFuellzettel.AnwahlBehaelterKey, vmErfassungAnwahl> ErfassungAnwahl { get; set; }
        #endregion

        #region Constructors
        public vmErfassung()
        {
        }

        public vmErfassung(IGenericReader _Reader)
        {
            // Every named column must be present in the row. ErfassungID, FuellzettelID, the
            // flags, AngelegtVon and AngelegtAm are read with the non-nullable getters. Assigning
            // through the properties raises change notifications during construction.
            this.ErfassungID = _Reader.GetInt32("ErfassungID");
            this.FuellzettelID = _Reader.GetInt32("FuellzettelID");
            this.Datum = _Reader.GetNullableDateTime("Datum");
            this.IstInventur = _Reader.GetBoolean("IstInventur");
            this.Bemerkung = _Reader.GetNullableString("Bemerkung");

            this.GeldEntnommen = _Reader.GetNullableDecimal("GeldEntnommen");
            this.Wechselgeld = _Reader.GetNullableDecimal("Wechselgeld");
            this.WechselgeldAusBargeld = _Reader.GetBoolean("WechselgeldAusBargeld");
            this.GeldGezaehlt = _Reader.GetNullableDecimal("GeldGezaehlt");
            this.Befueller = _Reader.GetNullableString("Befueller");

            this.Testgeld = _Reader.GetNullableDecimal("Testgeld");
            this.TestgeldAusBargeld = _Reader.GetBoolean("TestgeldAusBargeld");
            this.Pfandgeld = _Reader.GetNullableDecimal("Pfandgeld");
            this.PfandgeldAusBargeld = _Reader.GetBoolean("PfandgeldAusBargeld");
            this.AngelegtVon = _Reader.GetString("AngelegtVon");
            this.AngelegtAm = _Reader.GetDateTime("AngelegtAm");
            this.GeaendertVon = _Reader.GetNullableString("GeaendertVon");
            this.GeaendertAm = _Reader.GetNullableDateTime("GeaendertAm");
            // Read order does not matter for the totals, since they are recomputed on each access
            // rather than stored.
            this.Jeton01Wert = _Reader.GetNullableDecimal("Jeton01Wert");
            this.Jeton02Wert = _Reader.GetNullableDecimal("Jeton02Wert");
            this.AnzahlJeton01 = _Reader.GetNullableDecimal("AnzahlJeton01");
            this.AnzahlJeton02 = _Reader.GetNullableDecimal("AnzahlJeton02");
            this.KontrolleJeton01 = _Reader.GetNullableDecimal("KontrolleJeton01");
            this.KontrolleJeton02 = _Reader.GetNullableDecimal("KontrolleJeton02");

            this.IstErfassung = _Reader.GetBoolean("IstErfassung");
            this.AbgeschlossenAm = _Reader.GetNullableDateTime("AbgeschlossenAm");
            this.AbgeschlossenVon = _Reader.GetNullableString("AbgeschlossenVon");
            this.ErfassungAnwahl = null;
        }

        public vmErfassung(int _FuellzettelID, DateTime _Datum, string _Befueller)
        {
            this.FuellzettelID = _FuellzettelID;
            // The time of day is dropped, so the record always carries midnight of the given day.
            this.Datum = _Datum.Date;
            this.Befueller = _Befueller;
            // The creator is taken from the current Mandant's main device user name at
            // construction time.
            this.AngelegtVon = AppCore.DBLayer.Mandant.MainDevice.UserName;
            // ErfassungID, AngelegtAm and AbgeschlossenAm stay null here, so a fresh instance
            // reports IstAbgerechnet false and IstErfassung false.
            this.AngelegtAm = null;
            this.ErfassungAnwahl = null;
        }
        #endregion
    }
}
