/*
 * One tour with its employee, as read by GetTouren/GetTourByMitarbeiter. Empty is the single
 * "all tours" entry; its IdTour is null, which the fill-slip query reads as "every tour".
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmTour
    {
        public static readonly vmTour Empty = new vmTour() { IdTour = null, NameTour = "--- Alle Touren ---" };

        public vmTour()
        {
        }

        public vmTour(IGenericReader _Reader)
        {
            this.IdTour = _Reader.GetString("idTour");
            this.NameTour = _Reader.GetString("nameTour");
            this.IdMitarbeiter = _Reader.GetString("idMitarbeiter");
            this.NameMitarbeiter = _Reader.GetString("nameMitarbeiter");
        }

        public string IdTour { get; private set; }
        public string NameTour { get; private set; }
        public string IdMitarbeiter { get; private set; }
        public string NameMitarbeiter { get; private set; }

        public override string ToString()
        {
            return this == Empty ? NameTour : $"{IdTour} - {NameTour}";
        }
    }
}
