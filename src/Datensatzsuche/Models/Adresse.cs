/*
 * Carries one address record as read-only values: the reader constructor copies nine columns of
 * the current row once, and only a constructor can set them. The empty constructor leaves every
 * string null and AdresseID zero.
 */
using Sagede.OfficeLine.Data;
using System.Text;

namespace zenlera.Vending.Datensatzsuche.Models
{
    public class Adresse
    {
        public int AdresseID { get; }
        public string Matchcode { get; }
        public string Gruppe { get; }
        public string Name1 { get; }
        public string Name2 { get; }
        public string Strasse { get; }
        public string PLZ { get; }
        public string Ort { get; }
        public string Land { get; }

        public Adresse() { }

        public Adresse(IGenericReader _Reader)
        {
            AdresseID   = _Reader.GetInt32("Adresse");
            Matchcode   = _Reader.GetString("Matchcode");
            Gruppe      = _Reader.GetString("Gruppe");
            Name1       = _Reader.GetString("Name1");
            Name2       = _Reader.GetString("Name2");
            // The address fields come from the Liefer-prefixed columns, so the row must supply
            // LieferStrasse, LieferPLZ, LieferOrt and LieferLand.
            Strasse     = _Reader.GetString("LieferStrasse");
            PLZ         = _Reader.GetString("LieferPLZ");
            Ort         = _Reader.GetString("LieferOrt");
            Land        = _Reader.GetString("LieferLand");
        }
    }
}
