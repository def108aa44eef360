/*
 * Holds a summary of one day tour, read from the current reader row: the date, the object count
 * and a flag.
 */
using Sagede.OfficeLine.Data;
using System;

namespace zenlera.Tourenplanung.ClassBase
{
    public class CTagesTourInfo
    {
        public DateTime? Datum { get; set; }
        public int AnzahlObjekte { get; set; }
        public bool HatBelege { get; set; }

        public CTagesTourInfo(IGenericReader _Reader)
        {
            // Datum and AnzahlObjekte read columns named after their properties, while HatBelege
            // reads hatBelege.
            this.Datum = _Reader.GetDateTime(nameof(this.Datum));
            this.AnzahlObjekte = _Reader.GetInt32(nameof(this.AnzahlObjekte));
            this.HatBelege = _Reader.GetBoolean("hatBelege");
        }
    }
}
