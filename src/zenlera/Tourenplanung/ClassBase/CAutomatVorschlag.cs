/*
 * Holds one machine proposal row, read from the current reader row. Each string property takes one
 * column.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.ProxyEngine.Localization;
using System.Text;

namespace zenlera.Tourenplanung.ClassBase
{
    public class CAutomatVorschlag
    {
        public string Objektnummer { get; set; }
        public string Kto { get; set; }
        public string Matchcode { get; set; }
        public string Tour { get; set; }
        public string Standort { get; set; }
        public string PLZ { get; set; }
        public string Ort { get; set; }

        public CAutomatVorschlag(IGenericReader _Reader)
        {
            // Objektnummer, Kto and Standort read columns named after their properties, so
            // renaming one of them changes the column it reads.
            Objektnummer = _Reader.GetString(nameof(Objektnummer));
            Kto = _Reader.GetString(nameof(Kto));
            // Matchcode, Tour, PLZ and Ort read differently named columns: Bezeichnung, USER_Tour
            // and the delivery postcode and town.
            Matchcode = _Reader.GetString("Bezeichnung");
            Tour = _Reader.GetString("USER_Tour");
            Standort = _Reader.GetString(nameof(Standort));
            PLZ = _Reader.GetString("LieferPLZ");
            Ort = _Reader.GetString("LieferOrt");
        }
    }
}
