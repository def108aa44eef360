/*
 * Holds one row of an article search result, filled from the current row of a data reader. The
 * constructor copies the article number, name and unit of measure; IstAktiv can only be set inside
 * the class.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Text;

namespace zenlera.Tourenplanung.ClassBase
{
    public class CArtikelSuchErgebnis
    {
        /// <summary>
        /// Artikelnummer
        /// </summary>
        public string IdArtikel { get; set; }
        /// <summary>
        /// Artikelname
        /// </summary>
        public string NameArtikel { get; set; }
        /// <summary>
        /// Mengeneinheit
        /// </summary>
        public string ME { get; set; }
        /// <summary>
        /// Aktuell aktiv
        /// </summary>
        public Boolean IstAktiv { get; private set; }

        public CArtikelSuchErgebnis(IGenericReader _Reader)
        {
            IdArtikel = _Reader.GetString("idArtikel");
            NameArtikel = _Reader.GetString("nameArtikel");
            // ME reads a column named like the property itself, while the other two use camel-case
            // column names.
            ME = _Reader.GetString(nameof(ME));
        }
    }
}
