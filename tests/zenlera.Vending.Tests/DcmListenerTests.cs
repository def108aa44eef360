/*
 * DCMListener.Entry for each DCM list it handles, with the DCM contexts of the host stand-in over the data stand-in.
 * EKBelegLesenDatenbeschaffungEnde with serial numbers runs Automatenstamm.Tools.AutomatenAnlegen (its rules are tested there).
 */
using System;
using System.Linq;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared.Customizing;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.LagerEngine;
using Sagede.OfficeLine.Wawi.Tools;
using Sagede.Shared.RealTimeData.Common;
using Xunit;
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;

namespace zenlera.Vending.Tests
{
    public class DcmListenerTests
    {
        private readonly StandInDatabase db = new StandInDatabase();
        private readonly Mandant m;

        public DcmListenerTests()
        {
            m = new Mandant(1, db);
            // Resetting AppCore.Mandant to null lets a test see that Entry sets it from the
            // context's Mandant.
            AppCore.Mandant = null;
        }

        /// <summary>
        /// Builds a NamedParameters with a single name/value pair, the form in which report render
        /// contexts receive their parameters.
        /// </summary>
        private static NamedParameters Params(string name, object value)
        {
            var p = new NamedParameters();
            p.Add(name, value);
            return p;
        }

        [Fact]
        public void ReportingRenderBericht_Kuendigungsbestaetigung_SetztErstelltAm()
        {
            // Entry returns true so processing goes on. The single UPDATE shows that the report
            // name picked the confirmation branch and that Vertragsnummer 5 was passed through
            // into the SQL.
            Assert.True(new DCMListener().Entry(new DcmContextReportAfterRender(m, "rptVertragKuendigungsbestaetigung.x", Params("Vertragsnummer", 5))));
            var cmd = db.Executed.Single();
            Assert.StartsWith("UPDATE netVereinbarungen SET Kuendigungsbst", cmd.Text);
            Assert.Equal(5, cmd.Parameters["Vertragsnummer"]);
            Assert.Same(m, AppCore.Mandant);
        }

        [Fact]
        public void ReportingRenderBericht_Checkliste_SetztDruckdatum()
        {
            // The name XCHECKLISTEY still triggers the checklist update, so the checklist name is
            // matched as part of the report name, not as the whole name. BelegHandle 9 becomes
            // @BelID.
            new DCMListener().Entry(new DcmContextReportAfterRender(m, "XCHECKLISTEY.x", Params("BelegHandle", 9)));
            Assert.Equal(9, db.Executed.Single(c => c.Text.Contains("netSMVKBelegeCheckliste")).Parameters["BelID"]);
        }

        [Fact]
        public void ReportingRenderBericht_SchluesselOhnePunkt_TutNichts()
        {
            // With the dot missing, Executed stays empty: not even a lookup runs.
            new DCMListener().Entry(new DcmContextReportAfterRender(m, "rptVertragKuendigungsbestaetigung", Params("Vertragsnummer", 5)));
            Assert.Empty(db.Executed);
        }

        [Fact]
        public void LagerplatzbuchungSpeichernEnde_NurBekannteSeriennummerSchreibtHistorie()
        {
            // The lookup that maps the serial number to an automat returns A1. Only a serial
            // number found this way leads to a history row.
            db.AddRows("SELECT Objektnummer FROM netSMObjekte WHERE Mandant=@Mandant AND Artikelnummer", new { Objektnummer = "A1" });
            var buchung = new LagerplatzBuchung(m, DateTime.Today, 2024) { Artikelnummer = "ART" };
            buchung.SerienNummernCollection.Add(new SerienNummer("S1"));
            new DCMListener().Entry(new DcmContextLagerbuchung(m, buchung));
            var insert = db.Executed.Single(c => c.Text.Contains("INSERT INTO netSMObjekteHistorie"));
            Assert.Equal("A1", insert.Parameters["Objektnummer"]);
        }

        [Fact]
        public void BelegLesenDatenbeschaffung_Abholung_GibtAutomatFrei()
        {
            var beleg = new Beleg(m);
            var kopf = new BelegPosition(beleg) { Positionstyp = Positionstyp.Überschrift };
            kopf.set_UserProperty("USER_Abholung", -1);
            var pos = new BelegPosition(beleg) { Positionstyp = Positionstyp.Artikel };
            pos.set_UserProperty("USER_Abholung", -1);
            pos.set_UserProperty("USER_Objektnummer", "A7");
            beleg.Positionen.Add(kopf);
            beleg.Positionen.Add(pos);

            // The heading position also carries USER_Abholung but has no Objektnummer. Single
            // shows that only the article position releases its automat, with Kto cleared.
            new DCMListener().Entry(new DcmContextBeleg(m, DcmDefinitionManager.DcmListId.BelegLesenDatenbeschaffung, beleg));

            var update = db.Executed.Single();
            Assert.StartsWith("UPDATE netSMObjekte SET Kto=NULL", update.Text);
            Assert.Equal("A7", update.Parameters["Objektnummer"]);
        }

        [Fact]
        public void BelegNachBerechnungenSchreiben_Tourbeleg_LegtBesuchAnUndSchreibtIDZurueck()
        {
            // USER_TourStatus 2 on the document type marks a tour document and is copied into
            // @StatusOL. SCOPE_IDENTITY supplies 31 as the new visit's ID.
            db.AddRows("FROM KHKVKBelegarten", new { USER_TourStatus = 2 });
            db.AddRows("SCOPE_IDENTITY()", new { BesuchsID = 31 });
            var beleg = new Beleg(m) { Kennzeichen = "VAU", A0Konto = "D1", Liefertermin = new DateTime(2024, 3, 1), VKVertreter = "V1", VKTour = "T1", HandleNew = 77 };
            beleg.set_UserProperty("USER_TourPlanungID", 0);

            // HandleNew 77 goes into @OLBelID, and the visit ID 31 is written back into the
            // document's USER_TourPlanungID.
            new DCMListener().Entry(new DcmContextBelegBeforeSave(m, beleg));

            var insert = db.Executed.Single(c => c.Text.StartsWith("INSERT INTO netKundentourenplanungBesuche"));
            Assert.Equal(77, insert.Parameters["OLBelID"]);
            Assert.Equal(2, insert.Parameters["StatusOL"]);
            Assert.Equal("T1", insert.Parameters["Tour"]);
            Assert.Equal(31, beleg.UserProperties["USER_TourPlanungID"].Value);
        }

        [Fact]
        public void BelegNachBerechnungenSchreiben_OhneTourStatus_TutNichts()
        {
            // With status 0, the document-type lookup is the only command, so no visit is
            // inserted.
            db.AddRows("FROM KHKVKBelegarten", new { USER_TourStatus = 0 });
            new DCMListener().Entry(new DcmContextBelegBeforeSave(m, new Beleg(m) { Kennzeichen = "VFR" }));
            Assert.Single(db.Executed);
        }

        [Fact]
        public void EKBelegLesenDatenbeschaffungEnde_BelegartOhneObjektanlage_TutNichts()
        {
            // No KHKEKBelegarten row is registered, so the document type does not enable automat
            // creation. Only that lookup, keyed by Kennzeichen, runs, and Entry still returns
            // true.
            var beleg = new Beleg(m) { Kennzeichen = "EWE" };
            beleg.Positionen.Add(new BelegPosition(beleg) { Menge = 1 });
            Assert.True(new DCMListener().Entry(new DcmContextBeleg(m, DcmDefinitionManager.DcmListId.EKBelegLesenDatenbeschaffungEnde, beleg)));
            Assert.Equal("EWE", db.Executed.Single().Parameters["Kennzeichen"]);
        }

        [Fact]
        public void EKBelegLesenDatenbeschaffungEnde_Objektanlage_LegtAutomatenDerPositionAn()
        {
            // Any row returned by the document-type lookup enables automat creation.
            db.AddRows("FROM KHKEKBelegarten", new { X = 1 });
            var beleg = new Beleg(m) { Kennzeichen = "EWE" };
            // Builds two positions with quantities 1 and 0. Their Objektnummer becomes 'A11' and
            // 'A10' from the decimal's text.
            foreach (var menge in new[] { 1m, 0m })
            {
                var serien = new AutomatSeriennummern();
                serien.Add(new AutomatSeriennummer { Objektnummer = "A1" + menge, Seriennummer = "S1" + menge });
                var pos = new BelegPosition(beleg) { Menge = menge };
                pos.SetArtikel("VM-100", 0);
                pos.set_UserProperty("USER_Objektanlage", serien.ToJSON());
                beleg.Positionen.Add(pos);
            }

            Assert.True(new DCMListener().Entry(new DcmContextBeleg(m, DcmDefinitionManager.DcmListId.EKBelegLesenDatenbeschaffungEnde, beleg)));

            // Single shows that only automat A11 from the quantity-1 position is inserted; the
            // zero-quantity position is skipped.
            Assert.Equal("A11", db.Executed.Single(c => c.Text.StartsWith("INSERT INTO netSMObjekte (")).Parameters["Objektnummer"]);
        }

        [Fact]
        public void AutomatAfterSave_UnbekannterAutomat_Fehler()
        {
            // No automat row is registered, so loading Objektnummer X fails, and Entry throws a
            // plain Exception whose message names the number.
            var ex = Assert.Throws<Exception>(() => new DCMListener().Entry(new DcmContextEngine(m, "AutomatAfterSave", new Bag { StringValues = { ["Objektnummer"] = "X" } })));
            Assert.Equal("Automat konnte nicht geladen werden (Objektnummer: X)", ex.Message);
        }

        [Fact]
        public void AutomatAfterSave_AusMakro_OhneTelemetrie_Weiter()
        {
            // The automat row has no TelemetrieTyp. The listener is added to the Mandant's
            // DcmCallbacks before the macro is initialised and run with Objektnummer A1.
            db.AddRows("FROM netSMObjekte o WITH (ReadUncommitted)", new { Objektnummer = "A1", Objektkennung = "K", Bezeichnung = "B", Kto = "D1", Adresse = 1, TelemetrieTyp = (string)null });
            m.DcmCallbacks.Add(new DCMListener());
            var macro = new RealTimeData.Macros.Automatenstamm.AutomatAfterSave();
            macro.HostInit(m);
            var p = new NamedParameters();
            p.Add("Objektnummer", "A1");
            macro.HostRun(p, out bool cancel, out string message);
            // cancel stays false, so a missing telemetry type lets the save go on. The message
            // text is shown if the assertion fails.
            Assert.False(cancel, message);
            Assert.Equal("A1", db.Executed.First().Parameters["Objektnummer"]);
        }

        [Fact]
        public void UnbekannteBenutzerliste_Weiter()
        {
            // An unknown list name is passed over, and Entry returns true.
            Assert.True(new DCMListener().Entry(new DcmContextEngine(m, "Andere")));
        }
    }
}
