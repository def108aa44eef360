/*
 * Tests for the service-order module. Each test registers result rows on db under SQL text
 * fragments. It then drives one of Serviceauftrag, the SM database layer, the e-mail or closing
 * view models, or the report printer, and reads db.Executed for the commands and parameters that
 * came out. The constructor points the static AppCore.Mandant at a mandant built on this
 * instance's db. The "AppCore" collection keeps xUnit from running these tests in parallel with
 * other tests in that collection that also set the static. GespeicherterAuftrag seeds a stored
 * order that LadeAuftrag then loads by BelID 100, and ParameterVollstaendig is the shared check
 * that every @name in a command was bound.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using combit.Reporting;
using Sagede.OfficeLine.Data;
using StandIns.TomTom;
using Xunit;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement;
using zenlera.Vending.Servicemanagement.Functions;
using zenlera.Vending.Servicemanagement.Models;
using zenlera.Vending.Servicemanagement.ViewModels;

namespace zenlera.Vending.Tests
{
    [Collection("AppCore")]
    public class ServicemanagementTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each fact, so each test gets its own db and rows
        /// registered by one test never reach another.
        /// </summary>
        private readonly StandInDatabase db = new StandInDatabase();

        public ServicemanagementTests()
        {
            // Runs before every test so that code reading AppCore.Mandant reaches this instance's
            // db rather than the db of an earlier test.
            AppCore.Mandant = new Sagede.OfficeLine.Engine.Mandant(1, db);
        }

        /// <summary>
        /// Builds one row: every column in the space-separated list starts as null and then the
        /// given pairs overwrite it. For example, Zeile("A B C", ("B", 5)) yields A=null, B=5,
        /// C=null. A key missing from the list is added as an extra column through the indexer
        /// rather than rejected. A column named twice in the list makes ToDictionary throw.
        /// </summary>
        private static Dictionary<string, object> Zeile(string _Spalten, params (string, object)[] _Werte)
        {
            Dictionary<string, object> _Zeile = _Spalten.Split(' ').ToDictionary(x => x, x => (object)null);
            foreach (var (k, v) in _Werte) _Zeile[k] = v;
            return _Zeile;
        }

        /// <summary>
        /// Column lists fed to Zeile, so the head, object and position rows carry all these
        /// columns, each null unless a test sets it.
        /// </summary>
        private static readonly string SpaltenAuftrag = "ID BelID StatusID EinsatzzeitVon EinsatzzeitBis AnsprechpartnerVorOrt AnsprechpartnerVorOrtTelefon AnsprechpartnerVorOrtEmail AnsprechpartnerVorOrtBemerkung Anfahrtsinfos Prioritaet Zeitraum AngelegtAm ServiceArt AusfallStart AusfallEnde AusfallSchwere Leistung PlatzIDTechnikerlager Berechnen BerechnenText MDEUebertragenAm MDEUebertragenVon MDEUebertragenGeraet MDEInitialBeleg MDETransactionID FotoPfad FotoAngelegtAm AuftragsAbschluss AuswahlObjektnummer AbgeschlossenAm AbgeschlossenVon AbgeschlossenBemerkung AbgeschlossenMitZaehler BearbeiterNummer MDESyncStatus";
        private static readonly string SpaltenObjekt = "ID Objektnummer Sortierung FehlerAufgabe FehlerNummer FehlerBehoben Bemerkung Protokoll Ursache UrsacheNummer UrsacheGefunden Zustand Einsatzort DGUV3Pruefdatum HatDGUV3Bestanden AngelegtAm Garantiefall GarantiefallText";
        /// <summary>
        /// Used alone for master-data positions, and with "ID Reihenfolge Wert " in front for the
        /// positions stored on an order.
        /// </summary>
        private static readonly string SpaltenPosition = "Kuerzel Bezeichnung1 Bezeichnung2 Text Gruppe Datentyp Nachkommastellen ME Sollwert Pflichtfeld Datenherkunft";

        // Rows of a stored order (BelID 100, ID 7): technician M1 as Bearbeiter, the document's own object and machine A1
        // with checklist CL of two positions
        private void GespeicherterAuftrag(short _SyncStatus = 0)
        {
            // The head row with ID 7 and BelID 100. _SyncStatus lands in MDESyncStatus so a test
            // can load the order already in a sync state, as the InArbeit test does.
            // AbgeschlossenMitZaehler is given an explicit false instead of null.
            db.AddRows("FROM netSMVKBelegeZusatzdaten z WHERE z.BelID=@BelID", Zeile(SpaltenAuftrag, ("ID", 7), ("BelID", 100), ("StatusID", 1),
                ("AnsprechpartnerVorOrtEmail", "kunde@example.com"), ("BearbeiterNummer", "M1"), ("MDESyncStatus", _SyncStatus), ("AbgeschlossenMitZaehler", false)));
            // The order's employee list holds only M1. PlatzID is the string "5", yet the first
            // test expects Bearbeiter.PlatzID to equal the number 5.
            db.AddRows("FROM netSMBelegeMitarbeiter bm", new { Nummer = "M1", Matchcode = "Meier", Gruppe = "T", UserName = "meier", ExterneNummer = (int?)null, Aktiv = (short)-1, PlatzID = "5" });
            // Two object rows: ID 20 with no Objektnummer, and ID 21 for machine A1 with
            // Sortierung 1 and Zustand 1. After its reload, the first test sees CountObjekte 1 and
            // Zustand.Gut for the first object.
            db.AddRows("FROM netSMVKBelegeZusatzdatenDetails zd WHERE zd.BelZusatzID", Zeile(SpaltenObjekt, ("ID", 20)), Zeile(SpaltenObjekt, ("ID", 21), ("Objektnummer", "A1"), ("Sortierung", 1), ("Zustand", (short)1)));
            db.AddRows("FROM netSMVKBelegeCheckliste WHERE DetailsID", new { ID = 30, Kuerzel = "CL", Bezeichnung1 = "Check", Bezeichnung2 = (string)null, GueltigVon = (DateTime?)null, GueltigBis = (DateTime?)null, Druckbeleg = "CLD" });
            // Reihenfolge 0 and 1 fix the loaded order as P1 then P2, which the new-position test
            // relies on when it expects the next index to be 2.
            db.AddRows("FROM netSMVKBelegeChecklistePosition WHERE ChecklisteID", Zeile("ID Reihenfolge Wert " + SpaltenPosition, ("ID", 40), ("Reihenfolge", 0), ("Kuerzel", "P1"), ("Datentyp", (short)10)),
                Zeile("ID Reihenfolge Wert " + SpaltenPosition, ("ID", 41), ("Reihenfolge", 1), ("Kuerzel", "P2"), ("Datentyp", (short)1)));
            // One status description row answers every lookup by ID. This is why the history texts
            // in the tests say Erledigt for status 1 and for status 2 alike.
            db.AddRows("SELECT Bezeichnung FROM netSMStatus WHERE ID=@ID", new { Bezeichnung = "Erledigt" });
        }

        /// <summary>
        /// Must run after GespeicherterAuftrag, whose head row carries the BelID 100 loaded here.
        /// </summary>
        private Serviceauftrag LadeAuftrag()
        {
            Serviceauftrag _Auftrag = new Serviceauftrag();
            _Auftrag.LoadBelID_OL(100, false);
            return _Auftrag;
        }

        /// <summary>
        /// Plain substring match over the recorded commands, in the order they ran. This is why
        /// fragments such as "INSERT INTO netSMVKBelegeCheckliste (" keep the parenthesis: it stops
        /// them from also matching netSMVKBelegeChecklistePosition or ZusatzdatenDetails.
        /// </summary>
        private IEnumerable<StandInCommand> Befehle(string _Fragment) => db.Executed.Where(x => x.Text.Contains(_Fragment));

        // Every @name of an executed command is bound (AppendInParameterFromObject plus the ones appended by hand)
        private void ParameterVollstaendig()
        {
            // The pattern takes @ followed by word characters, so "z.BelID=@BelID" yields BelID,
            // which must be a key in that command's Parameters. Queries are checked as well, since
            // Executed holds them next to the writes. A failure names the missing parameter and
            // prints the whole SQL text.
            foreach (StandInCommand _Befehl in db.Executed)
                foreach (Match _Name in Regex.Matches(_Befehl.Text, @"@(\w+)"))
                    Assert.True(_Befehl.Parameters.ContainsKey(_Name.Groups[1].Value), _Name.Value + " fehlt in " + _Befehl.Text);
        }

        [Fact]
        public void Serviceauftrag_wird_mit_Objekt_Checkliste_und_Mitarbeiter_angelegt_gespeichert_und_geladen()
        {
            GespeicherterAuftrag();
            // The initial status has ID 1, which is the StatusID the new head insert must carry.
            db.AddRows("FROM netSMStatus WHERE IstInitial=1", new { ID = 1, Bezeichnung = "Offen", IstInitial = true, IstEnde = false });
            // Master data for M1, available when Mitarbeiter.AddNew("M1") runs.
            db.AddRows("FROM KHKMitarbeiter m WHERE m.Nummer", new { Nummer = "M1", Matchcode = "Meier", Gruppe = "T", UserName = "meier", ExterneNummer = (int?)null, Aktiv = (short)-1, PlatzID = "5" });
            // Master checklist CL with its assigned positions P1 and P2, P2 mandatory. The order
            // positions inserted below must carry these Kuerzel in this order.
            db.AddRows("FROM netSMChecklisten WHERE Kuerzel", new { Kuerzel = "CL", Bezeichnung1 = "Check", Bezeichnung2 = (string)null, GueltigVon = (DateTime?)null, GueltigBis = (DateTime?)null, Druckbeleg = "CLD" });
            db.AddRows("FROM netSMChecklistenZuweisungPositionen", Zeile(SpaltenPosition, ("Kuerzel", "P1")), Zeile(SpaltenPosition, ("Kuerzel", "P2"), ("Pflichtfeld", true)));
            // Each INSERT is answered with a new ID and AngelegtAm. Head 7, object 21 and
            // checklist 30 reappear below as _Auftrag.ID and as the checklist's DetailsID 21.
            db.AddRows("INSERT INTO netSMVKBelegeZusatzdaten (", new { ID = 7, AngelegtAm = DateTime.Today });
            db.AddRows("INSERT INTO netSMVKBelegeZusatzdatenDetails", new { ID = 21, AngelegtAm = DateTime.Today });
            db.AddRows("INSERT INTO netSMVKBelegeCheckliste (", new { ID = 30, AngelegtAm = DateTime.Today });
            db.AddRows("INSERT INTO netSMVKBelegeChecklistePosition", new { ID = 40, AngelegtAm = DateTime.Today });

            // Create_OL attaches the order to this sales document. The save must give the document
            // a nonzero Handle, which the head insert then uses as BelID.
            Sagede.OfficeLine.Wawi.BelegEngine.Beleg _Beleg = new Sagede.OfficeLine.Wawi.BelegEngine.Beleg(AppCore.Mandant) { Kennzeichen = "VSA", A0Konto = "D10000" };
            Serviceauftrag _Auftrag = new Serviceauftrag();
            _Auftrag.Create_OL(_Beleg);
            // Bearbeiter is the very instance AddNew put into the list. The Bearbeiter test below
            // shows that a match by number is what the save requires.
            _Auftrag.Bearbeiter = _Auftrag.Mitarbeiter.AddNew("M1");
            // Adds machine A1 and hangs checklist CL on it. Save(true) then writes the head, the
            // history, the employee, the objects, the checklist and its positions, each checked
            // below.
            _Auftrag.Objekte.AddNew("A1").Checklisten.AddNew("CL");
            _Auftrag.Save(true);

            // Single() also proves that the head is inserted once, not once per child.
            StandInCommand _Kopf = Befehle("INSERT INTO netSMVKBelegeZusatzdaten (").Single();
            Assert.Equal(_Beleg.Handle, _Kopf.Parameters["BelID"]);
            Assert.NotEqual(0, _Beleg.Handle);
            Assert.Equal(1, _Kopf.Parameters["StatusID"]);
            // Saving a new order writes two history lines: one for the creation and one for the
            // initial status.
            Assert.Contains(Befehle("netSMVKBelegeHistorie"), x => (string)x.Parameters["Text"] == "Serviceauftrag angelegt");
            Assert.Contains(Befehle("netSMVKBelegeHistorie"), x => (string)x.Parameters["Text"] == "Status auf 1 (Erledigt) gesetzt");
            Assert.Equal("M1", Befehle("INSERT INTO netSMBelegeMitarbeiter").Single().Parameters["MitarbeiterNummer"]);
            // Two object inserts: first the object without a number, then A1, which gets
            // Sortierung 1.
            Assert.Equal(new object[] { null, "A1" }, Befehle("INSERT INTO netSMVKBelegeZusatzdatenDetails").Select(x => x.Parameters["Objektnummer"]));
            Assert.Equal(1, Befehle("INSERT INTO netSMVKBelegeZusatzdatenDetails").Last().Parameters["Sortierung"]);
            Assert.Equal(21, Befehle("INSERT INTO netSMVKBelegeCheckliste (").Single().Parameters["DetailsID"]);
            // Reihenfolge is the position's index in the list, giving 0 for P1 and 1 for P2.
            Assert.Equal(new object[] { 0, 1 }, Befehle("INSERT INTO netSMVKBelegeChecklistePosition").Select(x => x.Parameters["Reihenfolge"]));
            Assert.Equal(new object[] { "P1", "P2" }, Befehle("INSERT INTO netSMVKBelegeChecklistePosition").Select(x => x.Parameters["Kuerzel"]));
            ParameterVollstaendig();

            // reloaded: the change logs start empty, the stored children are there
            Assert.Equal(7, _Auftrag.ID);
            Assert.Equal("M1", _Auftrag.Bearbeiter.Nummer);
            // The string PlatzID "5" from the employee row must come back as the number 5.
            Assert.Equal(5, _Auftrag.Bearbeiter.PlatzID);
            Assert.Equal(1, _Auftrag.Objekte.CountObjekte);
            Assert.Empty(_Auftrag.Objekte.ItemsAdded);
            Assert.Equal(Zustand.Gut, _Auftrag.Objekte.FirstObjekt.Zustand);
            Assert.Equal(new[] { "P1", "P2" }, _Auftrag.Objekte.Element("A1").Checklisten.Single().Positionen.Select(x => x.Kuerzel));
            Assert.Equal(Datentyp.Text, _Auftrag.Objekte.Element("A1").Checklisten[0].Positionen[0].Datentyp);
        }

        [Fact]
        public void Statuswechsel_schreibt_StatusLog_und_Historie()
        {
            GespeicherterAuftrag();
            Serviceauftrag _Auftrag = LadeAuftrag();
            // Only the status changes on the loaded order. The save therefore issues one head
            // update keyed by ID 7, one status-log insert with StatusID 2 and one history line
            // naming the old and new status. There is no employee insert, because M1 came from the
            // stored rows and is not marked as added.
            _Auftrag.StatusID = 2;
            AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false);

            Assert.Equal(7, Befehle("UPDATE netSMVKBelegeZusatzdaten SET").Single().Parameters["ID"]);
            Assert.Equal(2, Befehle("INSERT INTO netSMVKBelegeStatusLog").Single().Parameters["StatusID"]);
            Assert.Equal("Status von 1 auf 2 (Erledigt) geändert", Befehle("netSMVKBelegeHistorie").Single().Parameters["Text"]);
            Assert.Empty(Befehle("INSERT INTO netSMBelegeMitarbeiter"));
            ParameterVollstaendig();
        }

        [Fact]
        public void Bearbeiter_muss_nach_Nummer_in_der_Mitarbeiterliste_stehen()
        {
            GespeicherterAuftrag();
            // Master data for M1 that differs from the order's employee row: inactive,
            // ExterneNummer 3, no PlatzID.
            db.AddRows("FROM KHKMitarbeiter m WHERE m.Nummer", new { Nummer = "M1", Matchcode = "Meier", Gruppe = "T", UserName = "meier", ExterneNummer = 3, Aktiv = (short)0, PlatzID = (string)null });
            Serviceauftrag _Auftrag = LadeAuftrag();
            // _Getrennt is a separate Mitarbeiter, not the instance held in _Auftrag.Mitarbeiter.
            // The save still passes because its Nummer M1 is in the list.
            Mitarbeiter _Getrennt = new Mitarbeiter();
            _Getrennt.Init_OL(AppCore.Mandant, "M1");
            _Auftrag.Bearbeiter = _Getrennt;
            AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false);

            // M2 exists in master data but is not in the order's employee list, so the save throws
            // the quoted message.
            db.AddRows("FROM KHKMitarbeiter m WHERE m.Nummer", new { Nummer = "M2", Matchcode = "Mai", Gruppe = "T", UserName = (string)null, ExterneNummer = 4, Aktiv = (short)-1, PlatzID = (string)null });
            Mitarbeiter _Fremd = new Mitarbeiter();
            _Fremd.Init_OL(AppCore.Mandant, "M2");
            _Auftrag.Bearbeiter = _Fremd;
            Exception _Fehler = Assert.Throws<Exception>(() => AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false));
            Assert.Equal("Der Bearbeiter ist nicht in der Mitarbeiterliste enthalten", _Fehler.Message);
        }

        [Fact]
        public void Mitarbeiter_entfernen_bei_Auftrag_in_Arbeit_rollt_zurueck()
        {
            // The order is seeded as InArbeit in the sync, the state in which removing an employee
            // must fail.
            GespeicherterAuftrag(_SyncStatus: (short)MDESyncStatus.InArbeit);
            Serviceauftrag _Auftrag = LadeAuftrag();
            // Before the removal, the list holds exactly M1 from the stored rows and nothing is
            // marked as added.
            Assert.True(_Auftrag.Mitarbeiter.HasValuesAdded == false && _Auftrag.Mitarbeiter.Keys.SequenceEqual(new[] { "M1" }));
            _Auftrag.Mitarbeiter.RemoveKey("M1");

            // The save throws and no employee delete is issued. Every non-query command that did
            // run is marked RolledBack, so nothing written earlier in the same save is kept.
            Assert.Throws<Exception>(() => AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false));
            Assert.Empty(Befehle("DELETE FROM netSMBelegeMitarbeiter"));
            Assert.All(db.Executed.Where(x => !x.IsQuery), x => Assert.True(x.RolledBack));
        }

        [Fact]
        public void MDE_Freigabe_legt_Sync_an_und_ohne_Mitarbeiter_wird_sie_geloescht()
        {
            GespeicherterAuftrag();
            // Answers the query containing TABLE_NAME='netClient' with Freigabe 1 for the MDE
            // handover below.
            db.AddRows("TABLE_NAME='netClient'", new { Freigabe = 1 });
            Serviceauftrag _Auftrag = LadeAuftrag();
            _Auftrag.AnMDEUebergeben = true;
            AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false);

            // Two sync inserts are expected, both for M1. SyncStatus goes through Convert.ToInt16
            // so that any integer type passes the comparison with FuerSynchBereit.
            Assert.Equal(new object[] { "M1", "M1" }, Befehle("INSERT INTO netSMVKBelegeSync").Select(x => x.Parameters["Mitarbeiter"]));
            Assert.All(Befehle("INSERT INTO netSMVKBelegeSync"), x => Assert.Equal((short)MDESyncStatus.FuerSynchBereit, Convert.ToInt16(x.Parameters["SyncStatus"])));
            Assert.Empty(Befehle("DELETE FROM netSMVKBelegeSync"));

            // Here the seeded sync status is 0, not InArbeit, so removing the only employee is
            // allowed. The save then deletes the sync rows by BelID 100.
            _Auftrag.Mitarbeiter.RemoveKey("M1");
            AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false);
            Assert.Equal(100, Befehle("DELETE FROM netSMVKBelegeSync").Single().Parameters["BelID"]);
        }

        [Fact]
        public void Neue_Checklistenposition_erhaelt_ihren_Listenindex_als_Reihenfolge()
        {
            GespeicherterAuftrag();
            // Master data for the new position P3, and its insert answering ID 42.
            db.AddRows("FROM netSMChecklistenPositionen p WHERE p.Kuerzel", Zeile(SpaltenPosition, ("Kuerzel", "P3")));
            db.AddRows("INSERT INTO netSMVKBelegeChecklistePosition", new { ID = 42, AngelegtAm = DateTime.Today });
            Serviceauftrag _Auftrag = LadeAuftrag();
            // The loaded checklist already holds P1 at 0 and P2 at 1. P3 is appended at index 2
            // and is the only position inserted, with Reihenfolge 2.
            _Auftrag.Objekte.Element("A1").Checklisten[0].Positionen.AddNew("P3");
            AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false);

            Assert.Equal(2, Befehle("INSERT INTO netSMVKBelegeChecklistePosition").Single().Parameters["Reihenfolge"]);
        }

        [Fact]
        public void Checkliste_gilt_innerhalb_ihrer_Grenzen()
        {
            // Only a start is set: a date before it is invalid, and with no GueltigBis any later
            // date is valid.
            Checkliste _Checkliste = new Checkliste { GueltigVon_OL = new DateTime(2026, 1, 1) };
            Assert.False(_Checkliste.IstGueltig(new DateTime(2025, 12, 31)));
            Assert.True(_Checkliste.IstGueltig(new DateTime(2030, 1, 1)));
            // Once an end is set, a date after it is invalid as well.
            _Checkliste.GueltigBis = new DateTime(2026, 6, 30);
            Assert.False(_Checkliste.IstGueltig(new DateTime(2026, 7, 1)));
            // Assigning default(DateTime) through GueltigVon_OL clears GueltigVon to null instead
            // of storing the minimum date.
            _Checkliste.GueltigVon_OL = default(DateTime);
            Assert.Null(_Checkliste.GueltigVon);
        }

        [Fact]
        public void Emailvorlage_wird_aus_dem_Auftrag_gefuellt_und_in_den_Abholordner_gelegt()
        {
            GespeicherterAuftrag();
            // Placeholders have the form {Table.Column}. Betreff and Kopftext are filled from the
            // head query, AutomatText is repeated once per machine row and Fusstext closes the
            // text.
            db.AddRows("FROM netSMEmailVorlage", new { ID = 1, Bezeichnung = "Standard", Betreff = "Auftrag {KHKVKBelege.Belegnummer}", Kopftext = "Kunde {KHKKontokorrent.Matchcode}, {KHKVKBelege.Belegnummer}",
                AutomatText = "Automat {netSMVKBelegeZusatzdatenDetails.Objektnummer}", Fusstext = "Gruss", Typ = (short)1 });
            // Head values for the placeholders. They answer the query that filters on an empty
            // Objektnummer.
            db.AddRows("ISNULL(netSMVKBelegeZusatzdatenDetails.Objektnummer, '')=''", new { Belegnummer = "4711", Matchcode = "Kunde AG" });
            // Two machine rows, A1 then A2. The expected body has one Automat line for each, in
            // this order.
            db.AddRows("netSMVKBelegeZusatzdatenDetails.Objektnummer IS NOT NULL", new { Objektnummer = "A1" }, new { Objektnummer = "A2" });
            // A unique temp folder serves as SmtpPickupVerzeichnis. SendEmail is expected to leave
            // exactly one message file there, which the test reads back before deleting the
            // folder.
            string _Ordner = Path.Combine(Path.GetTempPath(), "sm-mail-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_Ordner);
            db.AddRows("FROM netGrundlagen WHERE AddIn='zenlera.Vending.Service'", new { Wert = "service@example.com", Eigenschaft = "Absender" }, new { Wert = _Ordner, Eigenschaft = "SmtpPickupVerzeichnis" });

            vmEmailVersand _Versand = new vmEmailVersand();
            Assert.True(_Versand.Load(100));
            Assert.Equal("kunde@example.com", _Versand.Empfaenger);
            Assert.Equal("Auftrag 4711", _Versand.Betreff);
            // The body is the head line, one line per machine, an empty line, the footer and a
            // trailing empty entry. Joining with Environment.NewLine therefore makes the text end
            // in a line break.
            Assert.Equal(string.Join(Environment.NewLine, "Kunde Kunde AG, 4711", "Automat A1", "Automat A2", "", "Gruss", ""), _Versand.Text);
            // The template query is parameterised with Typ 1.
            Assert.Equal((short)1, db.Executed.First(x => x.Text.Contains("netSMEmailVorlage")).Parameters["Typ"]);

            Assert.True(_Versand.SendEmail());
            string _Mail = File.ReadAllText(Directory.GetFiles(_Ordner).Single());
            Assert.Contains("Subject: Auftrag 4711", _Mail);
            Assert.Contains("kunde@example.com", _Mail);
            Directory.Delete(_Ordner, true);
        }

        [Fact]
        public void Auftrag_geht_an_TomTom_und_eine_Ablehnung_rollt_das_Speichern_zurueck()
        {
            // The server is built with the same account, user, password and key that the settings
            // rows below supply. Disposing it closes the using block.
            using (TomTomStandInServer _Server = new TomTomStandInServer("konto", "dispo", "geheim", "key"))
            {
                GespeicherterAuftrag();
                // AddIn settings: the server's BaseAddress plus the credentials. The password is
                // stored as the result of Verschluesselung.Encrypt applied twice.
                db.AddRows("FROM netGrundlagen WHERE AddIn=@AddIn", new { Eigenschaft = "BaseAddress", Wert = _Server.BaseAddress }, new { Eigenschaft = "Account", Wert = "konto" },
                    new { Eigenschaft = "Username", Wert = "dispo" }, new { Eigenschaft = "Password", Wert = Verschluesselung.Encrypt(Verschluesselung.Encrypt("geheim")) }, new { Eigenschaft = "ApiKey", Wert = "key" });
                // The sales document's address. Its Ort supplies the order's city.
                db.AddRows("FROM KHKVKBelege WHERE BelID", new { Strasse = "Hauptstr. 1", PLZ = "12345", Ort = "Musterstadt", Land = "DE" });
                Serviceauftrag _Auftrag = LadeAuftrag();
                // ordertext is built as ServiceArt, " - ", Anfahrtsinfos, giving "Reparatur -
                // Hof". orderid is the BelID as text, "100".
                _Auftrag.ServiceArt = "Reparatur";
                _Auftrag.Anfahrtsinfos = "Hof";
                _Auftrag.AnTomTomUebergeben = true;
                AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false);

                Dictionary<string, string> _Order = _Server.Orders.Single();
                Assert.Equal("100", _Order["orderid"]);
                Assert.Equal("Reparatur - Hof", _Order["ordertext"]);
                Assert.Equal("Musterstadt", _Order["city"]);
                // An accepted transfer leaves no command rolled back.
                Assert.DoesNotContain(db.Executed, x => x.RolledBack);

                // the same order again: the service refuses it, the save is rolled back
                Exception _Fehler = Assert.Throws<Exception>(() => AppCore.DBLayerSM.SaveServiceauftrag(_Auftrag, false));
                Assert.Contains("already exists", _Fehler.Message);
                // The last write of the refused save is rolled back, so the failed transfer leaves
                // nothing behind in db.
                Assert.True(db.Executed.Last(x => !x.IsQuery).RolledBack);
            }
        }

        [Fact]
        public void Checklisten_des_Auftrags_werden_gedruckt_und_als_gedruckt_gestempelt()
        {
            // Rows for the head, position and document-position views, and a layout row in
            // netEtikett whose bytes the test never reads.
            db.AddRows("FROM vw_netSMChecklisteAuftragKopf", new { BelID = 100, ChecklistenKuerzel = "CL" });
            db.AddRows("FROM vw_netSMChecklisteAuftragPos", new { BelID = 100, Kuerzel = "P1" }, new { BelID = 100, Kuerzel = "P2" });
            db.AddRows("FROM vw_netSMChecklisteAuftragBelPos", new { BelID = 100, Artikelnummer = "X" });
            db.AddRows("FROM netEtikett", new { Etikett = new byte[] { 1, 2 }, Drucker = (byte[])null, ProjektTyp = 1 });
            LLServiceReportPrinter _Drucker = new LLServiceReportPrinter();

            // The first call passes true and, as asserted next, stamps nothing. The second call
            // passes false and stamps the order's checklists once, by BelID.
            _Drucker.PrintChecklisteAuftrag(100, "Checkliste", "PDF", true, 1);
            Assert.Empty(Befehle("UPDATE c SET GedrucktAm"));
            _Drucker.PrintChecklisteAuftrag(100, "Checkliste", "PDF", false, 2);

            // ListLabel.Recorded keeps every print, and the last one is checked. Its issue count
            // "2" comes from the last argument, and the relation ChecklisteAuftragKopfPos links
            // the one head row to both position rows.
            ListLabel _LL = ListLabel.Recorded.Last();
            DataSet _Daten = (DataSet)_LL.DataSource;
            Assert.Equal("ChecklisteAuftragKopf", _LL.DataMember);
            Assert.Equal("2", _LL.ProjectParameters["LL.IssueCount"].Value);
            Assert.Equal(2, _Daten.Tables["ChecklisteAuftragKopf"].Rows[0].GetChildRows("ChecklisteAuftragKopfPos").Length);
            // The head view is filtered by BelID=@BelID.
            Assert.Contains("BelID=@BelID", Befehle("vw_netSMChecklisteAuftragKopf").First().Text);
            Assert.Equal(100, Befehle("UPDATE c SET GedrucktAm").Single().Parameters["BelID"]);
        }

        [Fact]
        public void Checklistenvorlage_wird_mit_ihren_Positionen_gedruckt()
        {
            db.AddRows("FROM vw_netSMChecklisteKopf", new { Kuerzel = "CL", Bezeichnung1 = "Check" });
            db.AddRows("FROM vw_netSMChecklistePos", new { KuerzelKopf = "CL", Kuerzel = "P1" }, new { KuerzelKopf = "CL", Kuerzel = "P2" });
            db.AddRows("FROM netEtikett", new { Etikett = new byte[] { 1, 2 }, Drucker = (byte[])null, ProjektTyp = 1 });

            // Prints template CL with issue count 3. The layout lookup receives the second
            // argument, "Checkliste", as Kategorie.
            new LLServiceReportPrinter().PrintCheckliste("CL", "Checkliste", "PDF", false, 3);

            ListLabel _LL = ListLabel.Recorded.Last();
            Assert.Equal("ChecklisteKopf", _LL.DataMember);
            Assert.Equal("3", _LL.ProjectParameters["LL.IssueCount"].Value);
            Assert.Equal(2, ((DataSet)_LL.DataSource).Tables["ChecklisteKopf"].Rows[0].GetChildRows("ChecklisteKopfPos").Length);
            Assert.Equal("Checkliste", Befehle("FROM netEtikett").Last().Parameters["Kategorie"]);
        }

        [Fact]
        public void Abschluss_verlangt_einen_Endstatus_und_schreibt_Abschlussdaten()
        {
            GespeicherterAuftrag();
            // ID 9 is the only status marked IstEnde, so the view model preselects it.
            db.AddRows("FROM netSMStatus WHERE IstEnde=1", new { ID = 9, Bezeichnung = "Abgeschlossen", IstInitial = false, IstEnde = true });
            // The constructor loads order 100, which GespeicherterAuftrag seeded.
            vmAbschlussAuftrag _Abschluss = new vmAbschlussAuftrag(100) { Bemerkung = "fertig" };
            Assert.Equal(9, _Abschluss.SelectedStatus.ID);
            // Save writes a single head update with the chosen status 9, the remark,
            // AbgeschlossenVon "Tester" and today's date as AbgeschlossenAm.
            _Abschluss.Save();

            StandInCommand _Update = Befehle("UPDATE netSMVKBelegeZusatzdaten SET").Single();
            Assert.Equal(9, _Update.Parameters["StatusID"]);
            Assert.Equal("fertig", _Update.Parameters["AbgeschlossenBemerkung"]);
            Assert.Equal("Tester", _Update.Parameters["AbgeschlossenVon"]);
            Assert.Equal(DateTime.Today, _Update.Parameters["AbgeschlossenAm"]);

            // With no status selected, Save throws the quoted message instead of writing.
            _Abschluss.SelectedStatus = null;
            Assert.Equal("Bitte wählen Sie einen Status aus.", Assert.Throws<Exception>(() => _Abschluss.Save()).Message);
        }
    }
}
