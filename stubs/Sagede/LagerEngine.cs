// Stand-in for the ERP host's stock engine (Sagede.OfficeLine.Wawi.LagerEngine): storage-place bookings
// that are saved into the database stand-in (StandInDatabase.SavedBuchungen), jobs and the DCM context.
using System;
using System.Collections.Generic;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared.Customizing;
using Sagede.OfficeLine.Wawi.BelegEngine;

namespace Sagede.OfficeLine.Wawi.LagerEngine
{
    /// <summary>A storage-place booking. Save gives a BuchungsHandle and records the booking.</summary>
    public class LagerplatzBuchung
    {
        private readonly Mandant mandant;
        private string bewegungsartBezeichnung;

        public LagerplatzBuchung(Mandant m, DateTime date, short jahr)
        {
            mandant = m;
            Datum = date;
            Jahr = jahr;
        }

        public DateTime Datum { get; }
        public short Jahr { get; }
        public string Artikelnummer { get; set; }
        public int AuspraegungsHandle { get; set; }
        public string Bewegungsart { get; set; }
        /// <summary>The movement type's description; the movement type itself unless set.</summary>
        public string BewegungsartBezeichnung { get => bewegungsartBezeichnung ?? Bewegungsart; set => bewegungsartBezeichnung = value; }
        public int BuchungsHandle { get; private set; }
        public bool CheckSchwebendeBuchung { get; set; }
        public Errors Errors { get; } = new Errors();
        public decimal MengeBasis { get; set; }
        public decimal MengeLager { get; set; }
        public List<SerienNummer> SerienNummernCollection { get; } = new List<SerienNummer>();
        /// <summary>The job the booking was saved with.</summary>
        public LagerJob Job { get; private set; }
        /// <summary>The places the booking was saved with (source, target; null = none).</summary>
        public Lagerplatz Von { get; private set; }
        public Lagerplatz Nach { get; private set; }

        /// <summary>Books from <paramref name="von"/> to <paramref name="nach"/>; at least one place must be given.</summary>
        public bool Save(ref Lagerplatz von, ref Lagerplatz nach, LagerJob job, bool a, bool b, bool c, bool d, bool e)
        {
            Errors.Clear();
            if (von == null && nach == null) Errors.Add("Kein Lagerplatz angegeben.");
            if (Errors.Count > 0) return false;
            Job = job;
            if (job != null && job.Job == 0) job.Job = mandant.Database.NextHandle();
            Von = von;
            Nach = nach;
            BuchungsHandle = mandant.Database.NextHandle();
            mandant.Database.SavedBuchungen.Add(this);
            return true;
        }
    }

    public class SerienNummer
    {
        public SerienNummer(string seriennummer) { Seriennummer = seriennummer; }
        public string Seriennummer { get; }
    }

    public class Lagerplatz
    {
        public Lagerplatz(Mandant m, DateTime date) { }
        public int PlatzID { get; set; }
    }

    public class LagerJob
    {
        public LagerJob(Mandant m, DateTime date, short jahr) { }
        public string Benutzer { get; set; }
        public string Standardtext { get; set; }
        /// <summary>The job's number, given when the first booking is saved with it.</summary>
        public int Job { get; internal set; }
    }

    /// <summary>DCM context after a stock booking was saved (LagerplatzbuchungSpeichernEnde).</summary>
    public class DcmContextLagerbuchung : IDcmContext
    {
        public DcmContextLagerbuchung(Mandant mandant, LagerplatzBuchung lagerplatzBuchung)
        {
            Mandant = mandant; LagerplatzBuchung = lagerplatzBuchung;
        }
        public DcmDefinitionManager.DcmListId ListId => DcmDefinitionManager.DcmListId.LagerplatzbuchungSpeichernEnde;
        public string Listname => ListId.ToString();
        public Mandant Mandant { get; }
        public LagerplatzBuchung LagerplatzBuchung { get; }
    }
}
