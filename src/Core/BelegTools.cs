/*
 * Puts a sales document into batch printing for a given print process with three SQL statements
 * run in order. The first clears the document's existing unprinted markers, the second inserts one
 * marker per qualifying print document of the process, and the third marks the document as
 * printed. The statements run as separate commands, so a failure in a later one leaves the earlier
 * ones in effect.
 */
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegEngine;

namespace zenlera.Vending.Core
{
    public class BelegTools
    {
        /// <summary>
        /// Nimmt den Beleg mit den Druckbelegen des angegebenen Druckprozesses in den Stapeldruck auf
        /// und setzt den Belegstatus auf gedruckt.
        /// </summary>
        public static void SetBelegStapeldruck(Mandant _Mandant, Beleg _Beleg, int _Druckprozess)
        {
            // The command comes from _Mandant, while the Mandant id and the user name come from
            // AppCore.Mandant, so both must be set; a fresh command per statement keeps the
            // previous statement's parameters from carrying over.
            var cm = _Mandant.CreateCommand();

            // Vorhandene Markierungen in KHKDruckbelegeKennzeichen löschen
            cm.CommandText = "DELETE FROM KHKDruckbelegeKennzeichen WHERE BelID=@BelID AND DruckBeleg=0 AND BerichtName IS NOT NULL AND Mandant=@Mandant AND Typ=@Erfassungsart";
            cm.AppendInParameter("BelID", typeof(int), _Beleg.Handle);
            cm.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cm.AppendInParameter("Erfassungsart", typeof(int), _Beleg.Erfassungsart);
            cm.ExecuteNonQuery();

            // Neue Markierungen für den Druckprozess in KHKDruckbelegeKennzeichen setzen
            cm = _Mandant.CreateCommand();
            // Deleting first keeps a repeated call from piling up duplicate markers. One row is
            // copied for every print document of the process that is flagged both as main document
            // and as first copy original; a process with none inserts nothing, yet the status
            // update below still runs.
            cm.CommandText = @"INSERT INTO KHKDruckbelegeKennzeichen (BelID, Druckbeleg, Mandant, Typ, Druckindex, Warten, Exemplare, Druckkennzeichen, Datum, Mitarbeiter, BerichtName, DruckbelegTAN)
                                        SELECT @BelID, 0, @Mandant, @Erfassungsart, Druckindex, Warten, Exemplare, 6 /*In Stapeldruck*/, GETDATE(), @UserName, BerichtName, TAN
                                        FROM KHKDruckprozesseDruckbelege2
                                        WHERE DruckprozessTAN=@DruckprozessTAN AND IstHauptBeleg != 0 AND IstErstesExemplarEinOriginal != 0";
            cm.AppendInParameter("BelID", typeof(int), _Beleg.Handle);
            cm.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cm.AppendInParameter("Erfassungsart", typeof(int), _Beleg.Erfassungsart);
            cm.AppendInParameter("UserName", typeof(string), AppCore.Mandant.Benutzer.Name);
            cm.AppendInParameter("DruckprozessTAN", typeof(int), _Druckprozess);
            cm.ExecuteNonQuery();

            // Belegstatus auf gedruckt setzen, damit der automatische Druckprozess beim Speichern des Belegs nichts tut
            cm = _Mandant.CreateCommand();
            // Also writes the process number into the document header, matched by BelID and
            // Mandant only, without the Typ condition used by the two statements above.
            cm.CommandText = "UPDATE KHKVKBelege SET Druckprozess=@DruckprozessTAN, Status=2 /*Belegstatus gedruckt*/, StatusDatum=GETDATE(), StatusBearbeiter=@UserName WHERE BelID=@BelID AND Mandant=@Mandant";
            cm.AppendInParameter("DruckprozessTAN", typeof(int), _Druckprozess);
            cm.AppendInParameter("UserName", typeof(string), AppCore.Mandant.Benutzer.Name);
            cm.AppendInParameter("BelID", typeof(int), _Beleg.Handle);
            cm.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cm.ExecuteNonQuery();
        }
    }
}
