/*
 * Holds one machine visit on one tour day, read from the current row of a data reader together
 * with its fill sheet ID and the machine's print settings. WriteFuellzettelID hands the object to
 * AppCore.DBLayerFZ to store its fill sheet ID.
 */
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;
using System;

namespace zenlera.Vending.Fuellzettel.Models
{
    /// <summary>
    /// Ein Eintrag einer Tagestour (Automat an einem Tag) mit dem Füllzettel und den Druckeinstellungen des Automaten.
    /// </summary>
    public class TagestourEintrag
    {
        public DateTime Datum { get; }
        public string Objektnummer { get; }
        public int? FuellzettelID { get; }
        public string Mitarbeiter { get; }
        public string Tour { get; }
        public short? AnzahlKontrollzettel { get; }
        public bool Bargeldabrechnung { get; }
        public bool Rechnung { get; }
        public string FuellzettelReport { get; }
        public short? AnzahlFuellzettel { get; }
        public string DruckerFuellzettel { get; }
        public string DruckerKontrollzettelKasse { get; }

        /// <summary>
        /// The reader must already sit on a row; the date comes from the caller and not from the
        /// reader. FuellzettelID, both counts and the strings are read as they are, so a visit
        /// without a fill sheet keeps FuellzettelID null.
        /// </summary>
        public TagestourEintrag(DateTime _Datum, IGenericReader _Reader)
        {
            Datum = _Datum;
            Objektnummer = _Reader.GetString("Objektnummer");
            FuellzettelID = _Reader.GetNullableInt32("FuellzettelID");
            Mitarbeiter = _Reader.GetString("Mitarbeiter");
            Tour = _Reader.GetString("Tour");
            AnzahlKontrollzettel = _Reader.GetNullableInt16("AnzahlKontrollzettel");
            // If ToBool yields null for the column value, the flag is false, so a missing value
            // counts as no cash settlement; Rechnung below works the same way.
            Bargeldabrechnung = _Reader.GetValue("Bargeldabrechnung").ToBool() ?? false;
            Rechnung = _Reader.GetValue("Rechnung").ToBool() ?? false;
            FuellzettelReport = _Reader.GetString("FuellzettelReport");
            AnzahlFuellzettel = _Reader.GetNullableInt16("AnzahlFuellzettel");
            DruckerFuellzettel = _Reader.GetString("DruckerFuellzettel");
            DruckerKontrollzettelKasse = _Reader.GetString("DruckerKontrollzettelKasse");
        }

        /// <summary>
        /// Passes this whole entry, so the stored ID is the value of FuellzettelID that was read in
        /// the constructor.
        /// </summary>
        public void WriteFuellzettelID() => AppCore.DBLayerFZ.WriteFuellzettelID(this);
    }
}
