using Sagede.OfficeLine.Data;
using System.Text;

namespace zenlera.Tourenplanung.ClassBase
{
    public class CObjektSuchErgebnis
    {
        /// <summary>
        /// Objektnummer
        /// </summary>
        public string IdObjekt { get; set; }
        /// <summary>
        /// Objektbezeichnung
        /// </summary>
        public string NameObjekt { get; set; }
        /// <summary>
        ///Kundennummer
        /// </summary>
        public string IdKunde { get; set; }
        /// <summary>
        /// Name des Kunden
        /// </summary>
        public string NameKunde { get; set; }
        /// <summary>
        /// Adresse des Standortes
        /// </summary>
        public int IdAdresse { get; set; }
        /// <summary>
        /// Bezeichnung des Standortes
        /// </summary>
        public string Standort { get; set; }
        /// <summary>
        /// Postleitzahl des Standortes
        /// </summary>
        public string PLZ { get; set; }
        /// <summary>
        /// Ort des Standortes
        /// </summary>
        public string Ort { get; set; }

        public CObjektSuchErgebnis(IGenericReader _Reader)
        {
            IdObjekt = _Reader.GetString("idObjekt");
            NameObjekt = _Reader.GetString("nameObjekt");
            IdKunde = _Reader.GetString("idKunde");
            NameKunde = _Reader.GetString("nameKunde");
            IdAdresse = _Reader.GetInt32("idAdresse");
            Standort = _Reader.GetString(nameof(Standort));
            PLZ = _Reader.GetString("LieferPLZ");
            Ort = _Reader.GetString("LieferOrt");
        }
    }
}
