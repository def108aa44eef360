/*
 * Holds one row of a tour list (the tour, its rhythm and the assigned employee), filled by the
 * constructor from the current row of a generic reader.
 */
using System.Text;

using Sagede.OfficeLine.Data;

namespace zenlera.Tourenplanung.ClassBase
{
    class CTourListElement
    {
        public string IdTour { get; set; }
        public string NameTour { get; set; }
        public int Rhythmus { get; set; }
        public string IdMitarbeiter { get; set; }
        public string NameMitarbeiter { get; set; }

        public CTourListElement(IGenericReader _Reader)
        {
            IdTour = _Reader.GetString("idTour");
            NameTour = _Reader.GetString("nameTour");
            // Reads the integer column spelled Rhytmus into the Rhythmus property.
            Rhythmus = _Reader.GetInt32("Rhytmus");
            IdMitarbeiter = _Reader.GetString("idMitarbeiter"); 
            NameMitarbeiter = _Reader.GetString("nameMitarbeiter");
        }
    }
}
