/*
 * Books stock movements for Füllzettel Erfassungen that have no LagerJob yet. DoLagerbuchungen
 * reads the Rücknahme storage place from a setting and clears the protocol of the given type. It
 * then calls DoLagerbuchung for each Erfassung, writing failures to the protocol and continuing.
 * DoLagerbuchung creates one LagerJob per Erfassung and books each Anwahl's filled and returned
 * quantities through Buchen. It stores the job ID on the Erfassung, optionally inside a Mandant
 * transaction. AppCore.Mandant must be set, for example through Init, before booking.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Models;
using Sagede.OfficeLine.Wawi.LagerEngine;
using System;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Fuellzettel.Functions
{
    /// <summary>
    /// Lagerbuchung der Erfassungen von Füllzetteln: Befüllung vom Entnahmeplatz zum Automaten-/Kundenlager, Rücknahme zum Rücknahmeplatz.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FuellzettelLagerbuchung : Interfaces.IFuellzettelLagerbuchung
    {
        // Bewegungsarten (abgeleitet): Umbuchung zwischen zwei Plätzen, Abgang ohne Zielplatz ("EA" wie in RealTimedata AuswertungErfassungLagerbuchung), Zugang ohne Quellplatz
        public const string BewegungsartUmbuchung = "UL";
        public const string BewegungsartAbgang = "EA";
        public const string BewegungsartZugang = "EZ";

        public FuellzettelLagerbuchung() { }

        public void Init(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            OLStartBase.InitCoreMandant(_Mandant);
        }

        public bool DoLagerbuchungen(int _ProtokollTyp)
        {
            bool ok = true;
            // A missing or non-numeric setting yields 0. Being an int it is never null in Buchen,
            // so Rücknahme bookings always get a target place.
            int platzIDRuecknahme = AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "LagerFuellartikelRuecknahme").ToInt().GetValueOrDefault(0);

            // Earlier entries of this protocol type are removed, so the protocol holds only this
            // run's errors.
            AppCore.DBLayerG.ClearProtocol(_ProtokollTyp);

            // Both flags are true, so each Erfassung runs in its own transaction and a failure
            // rolls back only that Erfassung before the loop moves on.
            foreach (FuellzettelErfassung erfassung in AppCore.DBLayerFZ.GetErfassungenOhneLagerbuchung().Values)
            {
                try
                {
                    DoLagerbuchung(erfassung, platzIDRuecknahme, true, true);
                }
                catch (Exception ex)
                {
                    // Any failure makes the overall result false. The protocol row carries the
                    // Objektnummer, the ErfassungID, the message and the full exception text.
                    ok = false;
                    CommandParameterList reportParams = new CommandParameterList();
                    reportParams.Add("Text1", typeof(string), erfassung.Objektnummer);
                    reportParams.Add("Text2", typeof(string), erfassung.ErfassungID?.ToString());
                    reportParams.Add("Text8", typeof(string), ex.Message);
                    reportParams.Add("FehlerText", typeof(string), ex.ToString());
                    AppCore.DBLayerG.WriteProtocol(_ProtokollTyp, reportParams);
                }
            }

            return ok;
        }

        public static void DoLagerbuchung(FuellzettelErfassung _Erfassung, int _PlatzIDRuecknahme, bool _LagerbuchungDurchfuehren, bool _MitTransaktion)
        {
            // An Erfassung that already has a LagerJobID is skipped, which keeps repeated runs
            // from booking it twice.
            if (!_LagerbuchungDurchfuehren || _Erfassung.LagerJobID != null)
                return;

            // With _MitTransaktion false, the caller owns the transaction and must commit or roll
            // it back.
            if (_MitTransaktion) AppCore.Mandant.BeginTransaction();
            try
            {
                // The year of the Erfassung date is passed, cast to short, as the period argument
                // for both the job and each booking.
                LagerJob job = new LagerJob(AppCore.Mandant, _Erfassung.Datum, (short)_Erfassung.Datum.Year);
                job.Benutzer = AppCore.Mandant.Benutzer.Name;
                job.Standardtext = $"Füllzettel {_Erfassung.FuellzettelID} {_Erfassung.Objektnummer}";

                // Buchen either returns 1 or throws, so this counts the bookings made. An
                // Erfassung without positive quantities gets no job ID and stays pending for the
                // next run.
                int anzahlBuchungen = 0;
                foreach (FuellzettelErfassungAnwahl anwahl in _Erfassung.Anwahlen)
                {
                    // Befüllung: vom Entnahmeplatz (sonst Hauptlager des Artikels) in das Automaten-/Kundenlager, ohne dieses als Abgang
                    if (anwahl.MengeBasisHin > 0)
                        anzahlBuchungen += Buchen(job, _Erfassung.Datum, anwahl, anwahl.MengeBasisHin.Value, _Erfassung.PlatzIDEntnahme ?? anwahl.PlatzIDHauptlager, _Erfassung.PlatzIDZugang);

                    // Rücknahme: aus dem Automaten-/Kundenlager (ohne dieses als Zugang) auf den Rücknahmeplatz
                    if (anwahl.MengeBasisZurueck > 0)
                        anzahlBuchungen += Buchen(job, _Erfassung.Datum, anwahl, anwahl.MengeBasisZurueck.Value, _Erfassung.PlatzIDZugang, _PlatzIDRuecknahme);
                }

                if (anzahlBuchungen > 0)
                {
                    // Writing the job ID to both the object and the database marks the Erfassung
                    // as booked; the early return above checks this value.
                    _Erfassung.LagerJobID = job.Job;
                    AppCore.DBLayerFZ.WriteErfassungLagerJobID(_Erfassung.ErfassungID.GetValueOrDefault(), _Erfassung.LagerJobID);
                }

                if (_MitTransaktion) AppCore.Mandant.CommitTransaction();
            }
            catch
            {
                // Rethrown after the rollback so DoLagerbuchungen can record the error.
                if (_MitTransaktion) AppCore.Mandant.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Books one quantity of one Anwahl between two places. Which of the two places is null
        /// decides the movement type.
        /// </summary>
        private static int Buchen(LagerJob _Job, DateTime _Datum, FuellzettelErfassungAnwahl _Anwahl, decimal _MengeBasis, int? _PlatzIDVon, int? _PlatzIDNach)
        {
            LagerplatzBuchung buchung = new LagerplatzBuchung(AppCore.Mandant, _Datum, (short)_Datum.Year);
            // A null source gives Zugang (EZ). A null target gives Abgang (EA). Two places give
            // Umbuchung (UL). If both are null, the result is Zugang.
            buchung.Bewegungsart = _PlatzIDVon == null ? BewegungsartZugang : _PlatzIDNach == null ? BewegungsartAbgang : BewegungsartUmbuchung;
            buchung.Artikelnummer = _Anwahl.Artikelnummer;
            buchung.AuspraegungsHandle = 0;
            buchung.MengeBasis = _MengeBasis;
            // The base quantity is converted to the stock unit by dividing by the factor, e.g. 24
            // with factor 12 gives 2. A factor of 0 or less keeps the base quantity.
            buchung.MengeLager = _Anwahl.UmrechnungsfaktorLME > 0 ? _MengeBasis / _Anwahl.UmrechnungsfaktorLME : _MengeBasis;
            buchung.CheckSchwebendeBuchung = true;

            Lagerplatz von = _PlatzIDVon != null ? new Lagerplatz(AppCore.Mandant, _Datum) { PlatzID = _PlatzIDVon.Value } : null;
            Lagerplatz nach = _PlatzIDNach != null ? new Lagerplatz(AppCore.Mandant, _Datum) { PlatzID = _PlatzIDNach.Value } : null;

            // A failed Save throws with the summary of the booking's errors, which aborts and
            // rolls back the whole Erfassung.
            if (!buchung.Save(ref von, ref nach, _Job, false, false, true, true, true))
                throw new Exception(buchung.Errors.GetDescriptionSummary());

            return 1;
        }
    }
}
