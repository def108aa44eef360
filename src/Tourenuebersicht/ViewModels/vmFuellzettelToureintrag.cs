/*
 * One row of the V capture: a stop of a tour on a day with its fill slip and the money taken and
 * put in. Erfassung builds the fill-slip capture that the save hands to the stock booking; the
 * last one built is kept, so HatLagerbuchung sees a booking the save has just made.
 */
using System;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Fuellzettel.Models;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    /// <summary>
    /// One stop row of a tour day; the money fields use SetProperty-backed setters and can be
    /// edited, while the tour, machine, lock and stock fields have private setters and stay as
    /// loaded.
    /// </summary>
    public class vmFuellzettelToureintrag : ViewModelBase
    {
        /// <summary>
        /// All values keep their defaults here, so LagerJobID stays null and HatLagerbuchung is
        /// false until an Erfassung is built and given a LagerJobID.
        /// </summary>
        public vmFuellzettelToureintrag()
        {
        }

        /// <summary>
        /// Reads one result row; each column named below must be present in the reader's result.
        /// </summary>
        public vmFuellzettelToureintrag(IGenericReader _Reader)
        {
            Reihenfolge = _Reader.GetInt32("Reihenfolge");
            TourID = _Reader.GetString("Tour");
            Datum = _Reader.GetDateTime("Datum");
            TourName = _Reader.GetString("TourName");
            MitarbeiterID = _Reader.GetString("MitarbeiterID");
            MitarbeiterName = _Reader.GetString("MitarbeiterName");
            // ErfassungID and FuellzettelID are nullable, so a stop without a capture or slip
            // loads as null.
            ErfassungID = _Reader.GetNullableInt32("ErfassungID");
            FuellzettelID = _Reader.GetNullableInt32("FuellzettelID");
            KundeMatchcode = _Reader.GetString("KundeMatchcode");
            Objektnummer = _Reader.GetString("Objektnummer");
            Standort = _Reader.GetString("Standort");
            // The constructor writes the backing fields directly and bypasses the setters, so
            // loading does not run SetProperty.
            entnommenBargeld = _Reader.GetNullableDecimal("EntnommenBargeld");
            // The token counts come from decimal columns; the explicit cast to int? truncates a
            // fraction (2.7 becomes 2), keeps null as null, and throws OverflowException for a
            // value outside the int range.
            entnommenJeton1 = (int?)_Reader.GetNullableDecimal("EntnommenJeton1");
            entnommenJeton2 = (int?)_Reader.GetNullableDecimal("EntnommenJeton2");
            einlageWechselgeld = _Reader.GetNullableDecimal("EinlageWechselgeld");
            // The three AusBargeld flags are read with GetBoolean and get no null fallback here,
            // unlike IstKundenlager.
            einlageWechselgeldAusBargeld = _Reader.GetBoolean("EinlageWechselgeldAusBargeld");
            einlageTestgeld = _Reader.GetNullableDecimal("EinlageTestgeld");
            einlageTestgeldAusBargeld = _Reader.GetBoolean("EinlageTestgeldAusBargeld");
            einlagePfandgeld = _Reader.GetNullableDecimal("EinlagePfandgeld");
            einlagePfandgeldAusBargeld = _Reader.GetBoolean("EinlagePfandgeldAusBargeld");
            bargeldKontrolle = _Reader.GetNullableDecimal("BargeldKontrolle");
            jeton1Kontrolle = (int?)_Reader.GetNullableDecimal("Jeton1Kontrolle");
            jeton2Kontrolle = (int?)_Reader.GetNullableDecimal("Jeton2Kontrolle");
            Jeton01Wert = _Reader.GetNullableDecimal("Jeton01Wert");
            Jeton02Wert = _Reader.GetNullableDecimal("Jeton02Wert");
            AbgeschlossenAm = _Reader.GetNullableDateTime("AbgeschlossenAm");
            AbgeschlossenVon = _Reader.GetString("AbgeschlossenVon");
            GesperrtAm = _Reader.GetNullableDateTime("GesperrtAm");
            GesperrtVon = _Reader.GetString("GesperrtVon");
            LagerJobID = _Reader.GetNullableInt32("LagerJobID");
            AdresseMatchcode = _Reader.GetString("AdresseMatchcode");
            PlatzIDEntnahme = _Reader.GetNullableInt32("PlatzIDEntnahme");
            PlatzIDZugang = _Reader.GetNullableInt32("PlatzIDZugang");
            // A null IstKundenlager column is read as false.
            IstKundenlager = _Reader.GetNullableBoolean("IstKundenlager") ?? false;
            GedrucktAm = _Reader.GetNullableDateTime("GedrucktAm");
            BelID = _Reader.GetNullableInt32("BelID");
        }

        public int Reihenfolge { get; private set; }
        public string TourID { get; private set; }
        public DateTime Datum { get; private set; }
        public string TourName { get; private set; }
        public string MitarbeiterID { get; private set; }
        public string MitarbeiterName { get; private set; }
        private int? erfassungID;
        /// <summary>
        /// ErfassungID, unlike FuellzettelID, has a public setter, so it can change after load;
        /// Erfassung always copies its current value.
        /// </summary>
        public int? ErfassungID { get { return erfassungID; } set { SetProperty(ref erfassungID, value); } }
        public int? FuellzettelID { get; private set; }
        public string KundeMatchcode { get; private set; }
        public string Objektnummer { get; private set; }
        public string Standort { get; private set; }

        private decimal? entnommenBargeld;
        public decimal? EntnommenBargeld { get { return entnommenBargeld; } set { SetProperty(ref entnommenBargeld, value); } }
        private int? entnommenJeton1;
        public int? EntnommenJeton1 { get { return entnommenJeton1; } set { SetProperty(ref entnommenJeton1, value); } }
        private int? entnommenJeton2;
        public int? EntnommenJeton2 { get { return entnommenJeton2; } set { SetProperty(ref entnommenJeton2, value); } }
        private decimal? einlageWechselgeld;
        public decimal? EinlageWechselgeld { get { return einlageWechselgeld; } set { SetProperty(ref einlageWechselgeld, value); } }
        private bool einlageWechselgeldAusBargeld;
        public bool EinlageWechselgeldAusBargeld { get { return einlageWechselgeldAusBargeld; } set { SetProperty(ref einlageWechselgeldAusBargeld, value); } }
        private decimal? einlageTestgeld;
        public decimal? EinlageTestgeld { get { return einlageTestgeld; } set { SetProperty(ref einlageTestgeld, value); } }
        private bool einlageTestgeldAusBargeld;
        public bool EinlageTestgeldAusBargeld { get { return einlageTestgeldAusBargeld; } set { SetProperty(ref einlageTestgeldAusBargeld, value); } }
        private decimal? einlagePfandgeld;
        public decimal? EinlagePfandgeld { get { return einlagePfandgeld; } set { SetProperty(ref einlagePfandgeld, value); } }
        private bool einlagePfandgeldAusBargeld;
        public bool EinlagePfandgeldAusBargeld { get { return einlagePfandgeldAusBargeld; } set { SetProperty(ref einlagePfandgeldAusBargeld, value); } }
        private decimal? bargeldKontrolle;
        public decimal? BargeldKontrolle { get { return bargeldKontrolle; } set { SetProperty(ref bargeldKontrolle, value); } }
        private int? jeton1Kontrolle;
        public int? Jeton1Kontrolle { get { return jeton1Kontrolle; } set { SetProperty(ref jeton1Kontrolle, value); } }
        private int? jeton2Kontrolle;
        public int? Jeton2Kontrolle { get { return jeton2Kontrolle; } set { SetProperty(ref jeton2Kontrolle, value); } }

        /// <summary>
        /// These values have private setters and can only be set by the reader constructor.
        /// </summary>
        public decimal? Jeton01Wert { get; private set; }
        public decimal? Jeton02Wert { get; private set; }
        public DateTime? AbgeschlossenAm { get; private set; }
        public string AbgeschlossenVon { get; private set; }
        public DateTime? GesperrtAm { get; private set; }
        public string GesperrtVon { get; private set; }
        public int? LagerJobID { get; private set; }
        public string AdresseMatchcode { get; private set; }
        public int? PlatzIDEntnahme { get; private set; }
        public int? PlatzIDZugang { get; private set; }
        public bool IstKundenlager { get; private set; }
        public DateTime? GedrucktAm { get; private set; }
        public int? BelID { get; private set; }

        private bool isDirty;
        /// <summary>
        /// IsDirty is never set in this class; callers set and clear it.
        /// </summary>
        public bool IsDirty { get { return isDirty; } set { SetProperty(ref isDirty, value); } }

        /// <summary>
        /// Null until Erfassung is read for the first time; after that it holds the most recently
        /// built instance.
        /// </summary>
        private FuellzettelErfassung lastErfassung = null;
        /// <summary>
        /// Neue Füllzettel-Erfassung aus den aktuellen Werten der Zeile (für die Lagerbuchung beim Speichern)
        /// </summary>
        public FuellzettelErfassung Erfassung
        {
            // Every read builds a new object and replaces lastErfassung, so two reads give two
            // instances and only the later one is seen by HatLagerbuchung.
            get
            {
                // A null FuellzettelID is passed on as 0, while ErfassungID and the stock fields
                // keep their nullability.
                lastErfassung = new FuellzettelErfassung()
                {
                    FuellzettelID = FuellzettelID.GetValueOrDefault(0),
                    ErfassungID = ErfassungID,
                    Datum = Datum,
                    Tour = TourID,
                    Objektnummer = Objektnummer,
                    PlatzIDEntnahme = PlatzIDEntnahme,
                    PlatzIDZugang = PlatzIDZugang,
                    IstKundenlager = IstKundenlager,
                    LagerJobID = LagerJobID
                };
                return lastErfassung;
            }
        }

        /// <summary>
        /// The last built Erfassung is checked first and the row's own LagerJobID is the fallback;
        /// for example, with the row's LagerJobID null and the last Erfassung given LagerJobID 42,
        /// the result is true, and with neither set it is false.
        /// </summary>
        public bool HatLagerbuchung => (lastErfassung?.LagerJobID ?? LagerJobID) != null;
    }
}
