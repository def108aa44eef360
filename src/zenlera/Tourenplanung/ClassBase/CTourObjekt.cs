/*
 * Describes an object as used in tour planning, built either from a search result or from a
 * database row. Only the reader path fills Tour and TeilnahmeTourenplanung.
 */
using System.Text;

using Sagede.OfficeLine.Data;

namespace zenlera.Tourenplanung.ClassBase
{
    public class CTourObjekt
    {
        public string Tour { get; set; }
        public string IdObjekt { get; set; }
        public string NameObjekt { get; set; }
        public string IdKunde { get; set; }
        public string NameKunde { get; set; }
        public int IdAdresse { get; set; }
        public string Standort { get; set; }
        public bool TeilnahmeTourenplanung { get; set; }

        public CTourObjekt(CObjektSuchErgebnis _Vorschlag)
        {
            // A search result has no tour yet, so Tour is null. TeilnahmeTourenplanung is not set
            // here and keeps its default of false.
            Tour = null;
            IdObjekt = _Vorschlag.IdObjekt;
            NameObjekt = _Vorschlag.NameObjekt;
            IdKunde = _Vorschlag.IdKunde;
            NameKunde = _Vorschlag.NameKunde;
            IdAdresse = _Vorschlag.IdAdresse; 
            Standort = _Vorschlag.Standort; 
        }

        public CTourObjekt(IGenericReader _Reader)
        {
            Tour = _Reader.GetString("Tour");
            IdObjekt = _Reader.GetString("idObjekt");
            NameObjekt = _Reader.GetString("nameObjekt");
            IdKunde = _Reader.GetString("idKunde");
            NameKunde = _Reader.GetString("nameKunde");
            IdAdresse = _Reader.GetInt32("idAdresse");
            Standort = _Reader.GetString("Standort");
            // Unlike the search-result constructor, this one reads the participation flag from the
            // row.
            TeilnahmeTourenplanung = _Reader.GetBoolean("TeilnahmeTourenplanung");
        }

        public override string ToString()
        {
            // Shows the id and name, for example "4711 Kantine". A null part counts as empty text,
            // which leaves only the space.
            return IdObjekt + " " + NameObjekt;
        }
    }
}
