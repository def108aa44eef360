/*
 * Represents an object assigned to a tour, built either from a machine suggestion or from a reader
 * row. Adresse is set by neither constructor, so it stays 0.
 */
using System.Text;

using Sagede.OfficeLine.Data;

namespace zenlera.Tourenplanung.ClassBase
{
    public class CZugeordneteObjekte
    {
        public string Tour { get; set; }
        public string Objektnummer { get; set; }
        public string Kto { get; set; }
        public int Adresse { get; set; }
        public string Name { get; set; }
        public string Standort { get; set; }

        public CZugeordneteObjekte(CAutomatVorschlag _Vorschlag)
        {
            Tour = _Vorschlag.Tour;
            Objektnummer = _Vorschlag.Objektnummer;
            Kto = _Vorschlag.Kto;
            // Name takes the suggestion's Matchcode value.
            Name = _Vorschlag.Matchcode;
            Standort = _Vorschlag.Standort;
        }

        public CZugeordneteObjekte(IGenericReader _Reader)
        {
            // Reads the same five text columns that the suggestion constructor fills.
            Tour = _Reader.GetString("Tour");
            Objektnummer = _Reader.GetString("Objektnummer");
            Kto = _Reader.GetString("Kto");
            Name = _Reader.GetString("Name");
            Standort = _Reader.GetString("Standort");
        }
    }
}
