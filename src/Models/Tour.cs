/*
 * Holds a tour's ID, name, rhythm and start time, read from an IGenericReader row or left empty by
 * the parameterless constructor.
 */
using System;
using System.Text;

using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Models
{
    public class Tour
    {
        public string ID { get; private set; }
        public string Bezeichnung { get; private set; }
        public int? Rhythmus { get; private set; }
        public DateTime? Startzeitpunkt { get; private set; }

        public Tour()
        {
        }

        public Tour(IGenericReader _Reader)
        {
            // The ID comes from the Tour column.
            ID = _Reader.GetString("Tour");
            Bezeichnung = _Reader.GetString("Bezeichnung");
            Rhythmus = _Reader.GetNullableInt32("Rhythmus");
            Startzeitpunkt = _Reader.GetNullableDateTime("Startzeitpunkt");
        }

        /// <summary>
        /// This is a shared placeholder with an empty ID and a display label, built the same way as
        /// AlleMitarbeiter.
        /// </summary>
        public static Tour AlleTouren = new Tour() { ID = "", Bezeichnung = "--- Alle Touren ---" };
    }
}
