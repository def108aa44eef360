/*
 * One Erfassung of a Füllzettel with its Anwahlen; it is the input of the stock booking. It
 * carries the date, the Objektnummer, the source and target storage places, and the LagerJobID
 * that marks it as booked. It is filled from a data reader row, and its Anwahlen are added from
 * the captured Fächer of the Tourenübersicht.
 */
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;

namespace zenlera.Vending.Fuellzettel.Models
{
    /// <summary>
    /// Eine Erfassung (Befüllung) eines Füllzettels mit ihren Anwahlen, Grundlage der Lagerbuchung.
    /// </summary>
    public class FuellzettelErfassung
    {
        public int FuellzettelID { get; set; }
        public int? ErfassungID { get; set; }
        public DateTime Datum { get; set; }
        public string Tour { get; set; }
        public string Objektnummer { get; set; }
        /// <summary>
        /// When this is null, the booking takes each article's main storage place as the source of
        /// the filling.
        /// </summary>
        public int? PlatzIDEntnahme { get; set; }
        /// <summary>
        /// Target of the filling and source of the Rücknahme in the booking.
        /// </summary>
        public int? PlatzIDZugang { get; set; }
        public bool IstKundenlager { get; set; }
        /// <summary>
        /// Null until a LagerJob has been booked. A set value makes DoLagerbuchung skip this
        /// Erfassung.
        /// </summary>
        public int? LagerJobID { get; set; }
        public List<FuellzettelErfassungAnwahl> Anwahlen { get; } = new List<FuellzettelErfassungAnwahl>();

        public FuellzettelErfassung() { }

        public FuellzettelErfassung(IGenericReader _Reader)
        {
            FuellzettelID = _Reader.GetInt32("FuellzettelID");
            ErfassungID = _Reader.GetNullableInt32("ErfassungID");
            Datum = _Reader.GetDateTime("Datum");
            Tour = _Reader.GetString("Tour");
            Objektnummer = _Reader.GetString("Objektnummer");
            PlatzIDEntnahme = _Reader.GetNullableInt32("PlatzIDEntnahme");
            PlatzIDZugang = _Reader.GetNullableInt32("PlatzIDZugang");
            // A null value, or one ToBool cannot convert, counts as false.
            IstKundenlager = _Reader.GetValue("IstKundenlager").ToBool() ?? false;
            LagerJobID = _Reader.GetNullableInt32("LagerJobID");
        }

        /// <summary>
        /// Fächer without an Anwahl are skipped. Anwahlen are appended, so a second call adds them
        /// again.
        /// </summary>
        public void AddAnwahlen(IEnumerable<Tourenuebersicht.ViewModels.vmAnwahlFaecherErfassung> _Faecher)
        {
            foreach (var fach in _Faecher)
                if (fach.Anwahl != null)
                    Anwahlen.Add(fach.Anwahl);
        }
    }
}
