/*
 * Holds one tour's data, filled from the current reader row in two ways. The first constructor
 * reads the tour id, name, rhythm and the assigned employee's id and name. The second reads the
 * scheduling fields and also queries the client's database for the latest day-tour date of this
 * tour before a given date.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using System;
using System.Text;

namespace zenlera.Tourenplanung.ClassBase
{
    class CTour
    {
        public string IdTour { get; set; }
        public string NameTour { get; set; }
        public int Rhythmus{ get; set; }
        public string IdMitarbeiter { get; set; }
        public string NameMitarbeiter { get; set; }
        public DateTime StartZeitPunkt { get; set; }
        public DateTime? LetzterEintrag { get; set; }
        public bool Arbeitstage { get; set; }


        public CTour(IGenericReader _Reader)
        {
            IdTour = _Reader.GetString("idTour");
            NameTour = _Reader.GetString("nameTour");
            Rhythmus = _Reader.GetInt32("Rhythmus");
            IdMitarbeiter = _Reader.GetString("idMitarbeiter");
            NameMitarbeiter = _Reader.GetString("nameMitarbeiter");
        }

        /// <summary>
        /// Name and employee fields stay unset here. While the caller's reader is open, a second
        /// command runs on the client's connection.
        /// </summary>
        public CTour(IGenericReader _Reader, Mandant _Mandant, DateTime _von)
        {
            IdTour = _Reader.GetString("idTour");
            Rhythmus = _Reader.GetInt32("Rhythmus");
            // A NULL Arbeitstage column counts as false.
            Arbeitstage = _Reader.GetNullableDBBoolean("Arbeitstage")?? false;

            StartZeitPunkt = _Reader.GetDateTime("Startzeitpunkt");
            IGenericCommand cmd = _Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            // MAX without GROUP BY returns one row even when nothing matches, with NULL then.
            // Datum < @Datum excludes the start date itself: entries on the 3rd and 10th with _von
            // the 10th give the 3rd.
            cmd.CommandText = "SELECT MAX(Datum) AS letzterEintrag FROM netObjektTourenplanungTagesTouren WHERE Tour=@Tour AND Mandant=@Mandant AND Datum < @Datum";
            cmd.AppendInParameter("Tour", typeof(string), IdTour);
            cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
            cmd.AppendInParameter("Datum", typeof(DateTime), _von);
            using (IGenericReader r=  cmd.ExecuteReader())
            {
                // A NULL maximum leaves LetzterEintrag null, meaning the tour has no earlier
                // entry.
                if (r.Read()) LetzterEintrag = r.GetNullableDateTime("LetzterEintrag");
                else LetzterEintrag = null;
            }

        }
    }
}
