/*
 * COM functions for tour planning. InitOL binds the core layer to a client and must be called
 * before the others, since each one uses AppCore.Mandant. The pick list is built in SQL, then read
 * back and posted as stock transfers inside one transaction. Invoices are built one per tour
 * document from its article lines, and the outcome is returned as text.
 */
using Sagede.OfficeLine.Interop90;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.LagerEngine;
using Sagede.OfficeLine.Wawi.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Kundentourenplanung
{
    /// <summary>
    /// COM-Funktionen der Kundentourenplanung: Kommissionierliste, Umbuchung auf das Vertreterlager, Rechnungen aus Tourbelegen
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Functions : IFunctions
    {
        public void InitOL(Mandant _Mandant)
        {
            OLStartBase.InitCoreMandant(_Mandant);
        }

        public void KommissionierungListeErstellen(string _Bezeichnung, string _Vertreter, DateTime _Lieferdatum)
        {
            DBLayer.KommissionierungListeErstellen(_Bezeichnung, _Vertreter, _Lieferdatum);
        }

        /// <summary>
        /// Reads the pick list before the transaction starts; an empty list commits a transaction
        /// with no bookings.
        /// </summary>
        public void KommissionierungUmbuchen(string _Bezeichnung, short _Jahr)
        {
            var zeilen = DBLayer.GetKommissionierung(_Bezeichnung);
            try
            {
                // All bookings share one transaction, so one failed booking rolls back every
                // booking made before it in this call.
                AppCore.Mandant.BeginTransaction();
                LagerJob job = new LagerJob(AppCore.Mandant, DateTime.Now, _Jahr);
                job.Benutzer = AppCore.Mandant.Benutzer.Name;
                job.Standardtext = "Kommissionierung " + _Bezeichnung;
                foreach (var zeile in zeilen)
                {
                    LagerplatzBuchung buchung = new LagerplatzBuchung(AppCore.Mandant, DateTime.Now, _Jahr);
                    buchung.Bewegungsart = "UL";
                    buchung.Artikelnummer = zeile.Item1;
                    buchung.AuspraegungsHandle = 0;
                    // Base and stock quantity are both set to the pick list's base quantity.
                    buchung.MengeBasis = zeile.Item2;
                    buchung.MengeLager = zeile.Item2;
                    Lagerplatz von = new Lagerplatz(AppCore.Mandant, DateTime.Now) { PlatzID = zeile.Item3 };
                    Lagerplatz nach = new Lagerplatz(AppCore.Mandant, DateTime.Now) { PlatzID = zeile.Item4 };
                    if (!buchung.Save(ref von, ref nach, job, false, false, true, true, true))
                        throw new Exception(buchung.Errors.GetDescriptionSummary());
                }
                AppCore.Mandant.CommitTransaction();
            }
            catch
            {
                // Rollback runs for any exception, including ones from BeginTransaction or the
                // LagerJob setup, then the exception is rethrown to the COM caller.
                AppCore.Mandant.RollbackTransaction();
                throw;
            }
        }

        public string RechnungenErstellen(string _Vertreter, DateTime _DatumVon, DateTime _DatumBis, string _Rechnungskreis, string _Belegkennzeichen,
            short _Belegjahr, DateTime _Belegdatum, VBIntegerList _colBelIDs)
        {
            // An explicit BelID list takes priority; only a null or empty list makes the method
            // look up the rep's tour documents in the date range.
            List<int> belIDs = _colBelIDs == null || _colBelIDs.Count == 0 ? DBLayer.GetTourbelege(_Vertreter, _DatumVon, _DatumBis) : _colBelIDs.ToList();
            int anzahl = 0;
            try
            {
                // There is no transaction here: invoices saved before a failure stay saved.
                // Example: with three documents where the second fails, the first invoice exists
                // and only the error text is returned.
                foreach (int belID in belIDs)
                {
                    var positionen = DBLayer.GetBelegPositionen(belID);
                    // Documents without article lines are skipped and do not count toward the
                    // number of invoices.
                    if (positionen.Count == 0) continue;

                    Beleg beleg = new Beleg(AppCore.Mandant);
                    beleg.Kennzeichen = _Belegkennzeichen;
                    beleg.Nummernkreis = _Rechnungskreis;
                    beleg.Belegjahr = _Belegjahr;
                    beleg.Belegdatum = _Belegdatum;
                    // The customer account is set from A0Empfaenger of the source document.
                    beleg.A0Konto = positionen[0].Item1;
                    beleg.A1AdressNummer = positionen[0].Item2;
                    foreach (var p in positionen)
                    {
                        BelegPosition pos = new BelegPosition(beleg);
                        pos.Positionstyp = Positionstyp.Artikel;
                        pos.SetArtikel(p.Item3, 0);
                        pos.Menge = p.Item4;
                        pos.Einzelpreis = p.Item5;
                        beleg.Positionen.Add(pos);
                    }
                    // Positions are numbered and totals calculated before Validate, so validation
                    // sees the final amounts.
                    beleg.Renumber();
                    beleg.Calculate(true);
                    beleg.Validate(true);
                    if (beleg.Errors.Count > 0 || !beleg.Save(false)) throw new Exception("Beleg " + belID + ": " + beleg.Errors.GetDescriptionSummary());
                    anzahl++;
                }
            }
            catch (Exception ex)
            {
                // Errors come back as text instead of an exception, so the caller has to tell
                // success from failure by the message.
                return ex.Message;
            }
            return anzahl + " Rechnungen erstellt";
        }
    }
}
