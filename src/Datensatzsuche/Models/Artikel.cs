/*
 * Carries one article row read from a generic reader; the constructor copies all six values once,
 * and only this class can change them because the setters are private.
 */
using System.Text;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Datensatzsuche.Models
{
    public class Artikel
    {
        public string Artikelnummer { get; private set; }
        public int AuspraegungID { get; private set; }
        public string Bezeichnung1 { get; private set; }
        public string Bezeichnung2 { get; private set; }
        public string Matchcode { get; private set; }
        public string Artikelgruppe { get; private set; }

        /// <summary>
        /// There is no parameterless constructor, so every instance comes from a reader row.
        /// AuspraegungID is the only value read with GetInt32; the rest are read as strings.
        /// </summary>
        public Artikel(IGenericReader _Reader)
        {
            Artikelnummer   = _Reader.GetString("Artikelnummer");
            AuspraegungID   = _Reader.GetInt32("AuspraegungID");
            Matchcode       = _Reader.GetString("Matchcode");
            Bezeichnung1    = _Reader.GetString("Bezeichnung1");
            Bezeichnung2    = _Reader.GetString("Bezeichnung2");
            Artikelgruppe   = _Reader.GetString("Artikelgruppe");
        }
    }
}
