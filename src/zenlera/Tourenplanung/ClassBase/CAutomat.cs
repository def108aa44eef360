/*
 * Holds one machine's tour assignment, read from the current reader row: object, customer account,
 * address, tour and date.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Text;

namespace zenlera.Tourenplanung.ClassBase
{
    class CAutomat
    {
        public string IdObjekt { get; set; }
        public string IdKunde { get; set; }
        public int IdAdresse { get; set; }
        public string Tour { get; set; }
        public DateTime Datum { get; set; }

        public CAutomat(IGenericReader _Reader)
        {
            IdObjekt = _Reader.GetString("Objektnummer");
            IdKunde = _Reader.GetString("Kto");
            IdAdresse = _Reader.GetInt32("Adresse");
            Tour = _Reader.GetString("Tour");
            // Date drops the time of day, so Datum always holds midnight of the date read.
            Datum = _Reader.GetDateTime("Datum").Date;
        }
    }
}
