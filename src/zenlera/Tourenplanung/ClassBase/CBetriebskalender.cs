/*
 * Loads the operating calendar of one client for a date range into memory, then answers whether a
 * given day is a working day. Erstellen must run before IstArbeittag, because the lookup only sees
 * the days loaded last.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Generic;

namespace zenlera.Tourenplanung.ClassBase
{
    class CBetriebskalender
    {
        private Dictionary<DateTime, CArbeitstag> dctTage = new Dictionary<DateTime, CArbeitstag>();

        /// <summary>
        /// Both range ends are inclusive because SQL BETWEEN includes them. Each Datum becomes one
        /// dictionary key, so two rows with the same date make Add throw.
        /// </summary>
        public void Erstellen(DateTime _DatumVon,DateTime _DatumBis,Mandant _Mandant)
        {
            IGenericCommand mobjCommand = _Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            mobjCommand.CommandText = "SELECT Datum, DATEPART(ISO_WEEK, Datum) AS Kalenderwoche, Arbeitstag FROM" +
                " netBetriebskalender WHERE Mandant=@Mandant AND Datum Between @DatumVon AND @DatumBis";
            mobjCommand.AppendInParameter("Mandant",typeof(short),_Mandant.Id);
            mobjCommand.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon);
            mobjCommand.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis);
           
            // The dictionary is replaced on each call, so days from an earlier range are dropped.
            dctTage = new Dictionary<DateTime, CArbeitstag>();
            using (IGenericReader mobjReader = mobjCommand.ExecuteReader())
            {
                while (mobjReader.Read()) dctTage.Add(mobjReader.GetDateTime("Datum"), new CArbeitstag(mobjReader.GetDateTime("Datum"), mobjReader.GetInt32("Kalenderwoche"),mobjReader.GetInt16("Arbeitstag")));   
            }
        }

        public bool IstArbeittag(DateTime _datum)
        {
            // Any date not loaded counts as no working day. Keys must match exactly, time of day
            // included, so 2 March at 10:00 is not found when the row holds 2 March at 00:00.
            return (dctTage.ContainsKey(_datum)) ? dctTage[_datum].IstArbeitstag : false;
        }
    }
}
