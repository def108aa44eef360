/*
 * Tests creating, printing and stock-booking fill slips for automat tours. Creation searches daily
 * tours that have no slip yet, reads the automat and its fill articles, then inserts a slip header
 * and one article row per article. Printing runs the enabled documents for an employee and date
 * range in a fixed order, raises PrintJobUpdated per job, renders through ListLabel and stores
 * each slip ID on its daily tour. Stock booking reads open captures and books delivered and
 * returned quantities in one stock job, logging the captures it cannot book.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using combit.Reporting;
using Sagede.OfficeLine.Data;
using Xunit;
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Functions;
using zenlera.Vending.Fuellzettel.Models;
using zenlera.Vending.Fuellzettel.ViewModels;
using Mandant = Sagede.OfficeLine.Engine.Mandant;

namespace zenlera.Vending.Tests
{
    [Collection("AppCore")]
    public class FuellzettelTests
    {
        /// <summary>
        /// Fixed reference day used for every date parameter and row in the class.
        /// </summary>
        private static readonly DateTime Tag = new DateTime(2026, 3, 2);
        private readonly StandInDatabase db = new StandInDatabase();

        public FuellzettelTests()
        {
            AppCore.Mandant = new Mandant(1, db);
        }

        /// <summary>
        /// Collapses whitespace so fragments match whatever the SQL's line layout.
        /// </summary>
        private static string Text(StandInCommand _Cmd) => Regex.Replace(_Cmd.Text, @"\s+", " ");
        /// <summary>
        /// Returns every executed command whose normalised text contains the fragment, in execution
        /// order.
        /// </summary>
        private IEnumerable<StandInCommand> Cmds(string _Fragment) => db.Executed.Where(c => Text(c).Contains(_Fragment));

        /// <summary>
        /// Registers the rows one slip creation needs: the automat, its two fill articles in the
        /// order the query returns them, and 77 as the ID returned by the header insert.
        /// </summary>
        private void AutomatZeilen(string _Objektnummer)
        {
            db.AddRows("FROM netSMObjekte o WITH (ReadUncommitted)", new
            {
                Objektnummer = _Objektnummer, Objektkennung = "K-" + _Objektnummer, Bezeichnung = "Automat", Kto = "D100", Adresse = 7, Standort = "Halle",
                Befueller = "B1", ErfassungFuellartikel = (short)1, FuellartikelSortierung = (short)0, Verkaufstage = (short)5
            });
            db.AddRows("a.USER_Pfandartikel DESC",
                new { FuellartikelSortierung = (short?)null, Hauptartikelgruppe = "GETR", Artikelnummer = "COLA", Bezeichnung = "Cola", AnwahlBehaelter = "11", IstBehaelter = false, Zusatz = (string)null, Einzelpreis = 1.2m, Kapazitaet = 24m },
                new { FuellartikelSortierung = (short?)null, Hauptartikelgruppe = "GETR", Artikelnummer = "WASSER", Bezeichnung = "Wasser", AnwahlBehaelter = "12", IstBehaelter = false, Zusatz = (string)null, Einzelpreis = 0.9m, Kapazitaet = 30m });
            db.AddRows("INSERT INTO netObjektTourenplanungFuellzettel (", new { ID = 77 });
        }

        /// <summary>
        /// Registers the rows printing needs: employee B1 with tour T1, and two slips. A1 has its
        /// own report, printer and copy count; A2 has nulls there. Also one label, one daily tour
        /// and the report views for slip 11.
        /// </summary>
        private void DruckZeilen()
        {
            db.AddRows("FROM KHKMitarbeiter m JOIN netMitarbeiterModulZuordnung", new { Nummer = "B1", Matchcode = "Befüller 1" });
            db.AddRows("FROM netTour t", new { Tour = "T1", Monate = (short)1, Rhythmus = 1, Startzeitpunkt = Tag, Mitarbeiter = "B1", Bezeichnung = "Tour 1" });
            db.AddRows("ISNULL(ttt.FuellzettelID, fz.FuellzettelID) AS FuellzettelID",
                new { Objektnummer = "A1", FuellzettelID = 11, Mitarbeiter = "B1", Tour = "T1", AnzahlKontrollzettel = (short)2, Bargeldabrechnung = true, Rechnung = (bool?)null, FuellzettelReport = "Hochformat", AnzahlFuellzettel = (short)3, DruckerFuellzettel = "FZ-Drucker", DruckerKontrollzettelKasse = "Kasse" },
                new { Objektnummer = "A2", FuellzettelID = 12, Mitarbeiter = "B1", Tour = "T1", AnzahlKontrollzettel = (short)2, Bargeldabrechnung = (bool?)null, Rechnung = true, FuellzettelReport = (string)null, AnzahlFuellzettel = (short?)null, DruckerFuellzettel = (string)null, DruckerKontrollzettelKasse = (string)null });
            db.AddRows("FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName", new { Etikett = new byte[] { 1 }, Drucker = new byte[0], ProjektTyp = 2 });
            db.AddRows("FROM netObjektTourenplanungTagesTouren tt JOIN netTour p", new { Tour = "T1", Objektnummer = "A1" });
            db.AddRows("FROM vw_netFuellzettelReportKopf", new { FuellzettelID = 11, Objektnummer = "A1" });
            db.AddRows("FROM vw_netFuellzettelReport WHERE", new { FuellzettelID = 11, ArtikelnummerElement = "COLA" });
        }

        /// <summary>
        /// Print view model whose date range covers only the reference day.
        /// </summary>
        private vmFuellzetteldruck DruckVm()
        {
            var vm = new vmFuellzetteldruck();
            vm.DatumVon = vm.DatumBis = Tag;
            return vm;
        }

        [Fact]
        public void Erstellen_LegtFuerTagestourOhneFuellzettelEinenFuellzettelAusDenFuellartikelnAn()
        {
            // One daily tour of A1 without a slip.
            db.AddRows("ttt.FuellzettelID IS NULL", new { Objektnummer = "A1" });
            AutomatZeilen("A1");

            new FuellzettelErstellen().Create("B1", Tag);

            var suche = Cmds("ttt.FuellzettelID IS NULL").Single();
            Assert.Equal("B1", suche.Parameters["MitarbeiterNummer"]);
            Assert.Equal(Tag, suche.Parameters["Datum"]);
            var kopf = Cmds("INSERT INTO netObjektTourenplanungFuellzettel (").Single();
            Assert.Equal("A1", kopf.Parameters["Objektnummer"]);
            Assert.Equal("K-A1", kopf.Parameters["Kennung"]);
            Assert.Equal("D100", kopf.Parameters["Kto"]);
            Assert.Equal("B1", kopf.Parameters["Befueller"]);
            var artikel = Cmds("INSERT INTO netObjektTourenplanungFuellzettelArtikel").ToList();
            // Article rows keep the query's order, are numbered from 1 and all carry 77, the ID
            // returned by the header insert.
            Assert.Equal(new object[] { "COLA", "WASSER" }, artikel.Select(a => a.Parameters["ArtikelnummerElement"]));
            Assert.Equal(new object[] { 1, 2 }, artikel.Select(a => a.Parameters["Reihenfolge"]));
            Assert.All(artikel, a => Assert.Equal(77, a.Parameters["FuellzettelID"]));
            // Kapazitaet 24 comes from the COLA row.
            Assert.Equal(24m, artikel[0].Parameters["Kapazitaet"]);
            // No command was marked as rolled back.
            Assert.DoesNotContain(db.Executed, c => c.RolledBack);
        }

        [Fact]
        public void Erstellen_Bereiche_NurGesetzteGrenzenFiltern()
        {
            db.AddRows("FROM netSMObjekte o WHERE o.Aktiv=-1", new { Objektnummer = "A1" });
            AutomatZeilen("A1");

            // The non-null arguments set both tour bounds, the lower automat bound and the upper
            // filler bound; each bound left null adds no condition.
            Assert.True(new FuellzettelErstellen().Create("T1", "T9", null, null, "A1", null, null, "B9", true));

            string sql = Text(Cmds("FROM netSMObjekte o WHERE o.Aktiv=-1").Single());
            Assert.Contains("o.Objektnummer >= @ObjektVon", sql);
            Assert.Contains("o.Befueller <= @BefuellerBis", sql);
            Assert.Contains("tt.Tour >= @TourVon AND tt.Tour <= @TourBis", sql);
            Assert.DoesNotContain("Kto", sql);
            Assert.DoesNotContain("@ObjektBis", sql);
            // One automat row matched, so exactly one slip header is inserted.
            Assert.Single(Cmds("INSERT INTO netObjektTourenplanungFuellzettel ("));
        }

        [Fact]
        public void Drucken_DruckenAlleBelegeInDerReihenfolgeUndMerktDenFuellzettel()
        {
            DruckZeilen();
            var vm = DruckVm();
            vm.Hinweistext = "Bitte Kasse leeren";
            var jobs = new List<string>();
            var drucken = new FuellzettelDrucken(AppCore.Mandant);
            // Records each job name with its slip ID, which is empty for the overview documents.
            drucken.PrintJobUpdated += (s, e) => jobs.Add(e.CurrentJob + " " + e.FuellzettelID);
            // ListLabel.Recorded is static and grows across tests, so only entries after this
            // count belong to this run.
            int vorher = ListLabel.Recorded.Count;

            drucken.Print(vm);

            // The overview documents come first, then a slip and a control slip per slip, in the
            // order of the slip query.
            Assert.Equal(new[] { "Tagesübersicht ", "Deckblatt ", "Ladevorschlagsliste ", "Rücknahmezettel ", "Füllzettel 11", "Kontrollzettel 11", "Füllzettel 12", "Kontrollzettel 12" }, jobs);
            Assert.Equal("B1", Cmds("ISNULL(ttt.FuellzettelID, fz.FuellzettelID)").Single().Parameters["MitarbeiterNummer"]);
            // The employee's tours are inlined as an IN list, and the slips are sorted by tour and
            // stop order.
            Assert.Contains("ttt.Tour IN ('T1')", Text(Cmds("ISNULL(ttt.FuellzettelID, fz.FuellzettelID)").Single()));
            Assert.EndsWith("ORDER BY ttt.Tour, ttt.Reihenfolge", Text(Cmds("ISNULL(ttt.FuellzettelID, fz.FuellzettelID)").Single()).TrimEnd());
            // A2 hat weder Füllzettelbeleg noch Bargeldabrechnung: nichts gedruckt, aber der Füllzettel wird gemerkt
            var gedruckt = ListLabel.Recorded.Skip(vorher).ToList();
            // Table names identify each printed data set; after A1's slip and control slip nothing
            // follows for A2.
            Assert.Equal(new[] { "Tagesuebersicht", "Deckblatt", "Ladevorschlagsliste", "Ruecknahmezettel", "FuellzettelKopf", "Kontrollzettel" },
                gedruckt.Select(l => ((DataSet)l.DataSource).Tables[0].TableName));
            Assert.Equal(new object[] { 11, 12 }, Cmds("UPDATE netObjektTourenplanungTagesTouren SET FuellzettelID").Select(c => c.Parameters["FuellzettelID"]));
            // Füllzettel und Kontrollzettel: Label, Drucker und Kopien aus dem Automaten
            var fz = gedruckt[4];
            // The copy count reaches the report as the LL.IssueCount project parameter text '3'.
            // Hinweistext and the tour become report variables.
            Assert.Equal("FZ-Drucker", fz.PrinterName);
            Assert.Equal("3", fz.ProjectParameters["LL.IssueCount"].Value);
            Assert.Equal("Bitte Kasse leeren", fz.Variables["Hinweis"]);
            Assert.Equal("T1", fz.Variables["Tour"]);
            // The slip data set links its head and detail tables with one relation.
            Assert.Single(((DataSet)fz.DataSource).Relations);
            // The fifth label lookup is the slip's, and it asks for A1's FuellzettelReport name.
            Assert.Equal("Hochformat", Cmds("EtikettName=@EtikettName").ElementAt(4).Parameters["EtikettName"]);
            // The control slip goes to the automat's cash printer, with AnzahlKontrollzettel 2 as
            // its copy count.
            Assert.Equal("Kasse", gedruckt[5].PrinterName);
            Assert.Equal("2", gedruckt[5].ProjectParameters["LL.IssueCount"].Value);
        }

        [Fact]
        public void Drucken_AbbrechenHaeltNachDemLaufendenBelegAn()
        {
            DruckZeilen();
            var vm = DruckVm();
            var drucken = new FuellzettelDrucken(AppCore.Mandant);
            var jobs = new List<string>();
            // Cancelling inside the first event still lets the running document finish.
            drucken.PrintJobUpdated += (s, e) => { jobs.Add(e.CurrentJob); drucken.Cancel(); };
            int vorher = ListLabel.Recorded.Count;

            drucken.Print(vm);

            // Only the overview job ran and was rendered. No slip ID was stored because printing
            // stopped before the slips.
            Assert.Equal(new[] { "Tagesübersicht" }, jobs);
            Assert.Single(ListLabel.Recorded.Skip(vorher));
            Assert.Empty(Cmds("UPDATE netObjektTourenplanungTagesTouren SET FuellzettelID"));
        }

        [Fact]
        public void Drucken_OhneBelegeErstelltNurDieFuellzettelJeTag()
        {
            DruckZeilen();
            var vm = DruckVm();
            // Widens the range to two days.
            vm.DatumBis = Tag.AddDays(1);
            // With every document disabled, printing still creates missing slips with one search
            // per date, but stores no slip ID.
            foreach (var beleg in new[] { vm.DruckTagesuebersicht, vm.DruckDeckblatt, vm.DruckLadevorschlagsliste, vm.DruckRuecknahmezettel, vm.DruckFuellzettel, vm.DruckKontrollzettel })
                beleg.IsEnabled = false;

            new FuellzettelDrucken(AppCore.Mandant).Print(vm);

            Assert.Equal(new object[] { Tag, Tag.AddDays(1) }, Cmds("ttt.FuellzettelID IS NULL").Select(c => c.Parameters["Datum"]));
            Assert.Empty(Cmds("UPDATE netObjektTourenplanungTagesTouren SET FuellzettelID"));
        }

        /// <summary>
        /// Builds a capture row as the captures query would return it: slip 11, automat 'A' plus
        /// the capture ID, factor 6 per Karton, 0 decimal places, and the given places and
        /// quantities.
        /// </summary>
        internal static Dictionary<string, object> ErfassungZeile(int _ErfassungID, int? _PlatzIDEntnahme, int? _PlatzIDZugang, decimal _Menge, decimal? _MengeRueck)
        {
            return new Dictionary<string, object>
            {
                ["FuellzettelID"] = 11, ["ErfassungID"] = _ErfassungID, ["Datum"] = Tag, ["Tour"] = "T1", ["Objektnummer"] = "A" + _ErfassungID, ["PlatzIDEntnahme"] = _PlatzIDEntnahme, ["PlatzIDZugang"] = _PlatzIDZugang,
                ["IstKundenlager"] = (short)0, ["Reihenfolge"] = 1, ["Artikelnummer"] = "COLA", ["PlatzID"] = null, ["UmrechnungsFaktorLME"] = 1m, ["USER_Pfandartikel"] = (short)0,
                ["Bezeichnung1"] = null, ["Basismengeneinheit"] = null, ["Lagermengeneinheit"] = null, ["Verkaufsmengeneinheit"] = null, ["DezimalstellenBasis"] = null, ["DezimalstellenLager"] = null,
                ["DezimalstellenVK"] = null, ["UmrechnungsfaktorVK"] = null, ["LagerJobID"] = null, ["AnwahlBehaelter"] = null, ["IstBehaelter"] = null, ["Einzelpreis"] = null, ["Kapazitaet"] = null,
                ["Umrechnungsfaktor"] = 6m, ["Mengeneinheit"] = "Karton", ["NKS"] = (short)0, ["Mengenart"] = (short)0, ["Menge"] = _Menge, ["MengeRueck"] = _MengeRueck,
            };
        }

        [Fact]
        public void Lagerbuchung_BuchtOffeneErfassungenUndProtokolliertFehler()
        {
            // The Eigenschaft setting returns place 3, which becomes the target of returned goods
            // below.
            db.AddRows("Eigenschaft=@Eigenschaft", new { Wert = "3" });
            // Capture 2 moves 2 units from place 5 to place 9 and returns 1.
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassung fe JOIN netObjektTourenplanungFuellzettelErfassungAnwahl", ErfassungZeile(1, null, null, 1m, null), ErfassungZeile(2, 5, 9, 2m, 1m));
            int vorher = db.SavedBuchungen.Count;

            // Returns false because one capture failed, though the other is still booked.
            Assert.False(new FuellzettelLagerbuchung().DoLagerbuchungen(4711));

            // The log for protocol type 4711 is cleared before new entries are written.
            Assert.Equal(4711, Cmds("DELETE FROM tKHKProtokoll").Single().Parameters["ProtokollTyp"]);
            // Erfassung 1 hat weder Entnahme- noch Zugangsplatz: Fehler im Protokoll, Erfassung 2 wird trotzdem gebucht
            var protokoll = Cmds("INSERT INTO tKHKProtokoll").Single();
            Assert.Equal("A1", protokoll.Parameters["Text1"]);
            Assert.Equal("1", protokoll.Parameters["Text2"]);
            Assert.Equal("Kein Lagerplatz angegeben.", protokoll.Parameters["Text8"]);
            var buchungen = db.SavedBuchungen.Skip(vorher).ToList();
            // Factor 6 converts the quantities: 2 Karton become 12 base units from 5 to 9, and the
            // 1 returned becomes 6 from 9 to place 3.
            Assert.Equal(new[] { 12m, 6m }, buchungen.Select(b => b.MengeBasis));
            Assert.Equal(new[] { 5, 9 }, buchungen.Select(b => b.Von.PlatzID));
            Assert.Equal(new[] { 9, 3 }, buchungen.Select(b => b.Nach.PlatzID));
            Assert.All(buchungen, b => Assert.Equal("COLA", b.Artikelnummer));
            // Both movements share one stock job, whose number is then written back to capture 2
            // only.
            Assert.Same(buchungen[0].Job, buchungen[1].Job);
            var lagerJob = Cmds("SET LagerJobID=@LagerJobID").Single();
            Assert.Equal(2, lagerJob.Parameters["ErfassungID"]);
            Assert.Equal(buchungen[0].Job.Job, lagerJob.Parameters["LagerJobID"]);
        }

        [Fact]
        public void Lagerbuchung_OhneFreigabeOderMitLagerJobBuchtNichts()
        {
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassung fe JOIN netObjektTourenplanungFuellzettelErfassungAnwahl", ErfassungZeile(2, 5, 9, 2m, 1m));
            var erfassung = AppCore.DBLayerFZ.GetErfassungenOhneLagerbuchung().Values.Single();
            int vorher = db.SavedBuchungen.Count;

            // With the third argument false nothing is booked. Afterwards an existing LagerJobID
            // 99 also blocks booking, even with true.
            FuellzettelLagerbuchung.DoLagerbuchung(erfassung, 8, false, true);
            erfassung.LagerJobID = 99;
            FuellzettelLagerbuchung.DoLagerbuchung(erfassung, 8, true, true);

            Assert.Equal(vorher, db.SavedBuchungen.Count);
            Assert.Empty(Cmds("SET LagerJobID=@LagerJobID"));
        }

        [Fact]
        public void Erfassung_RundetMengenMitDenNachkommastellenDerZeile()
        {
            var zeile = ErfassungZeile(2, 5, 9, 1.25m, 0.5m);
            // With NKS 2 the two-place quantities 1.25 and 0.5 pass unchanged.
            zeile["NKS"] = (short)2;
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassung fe JOIN netObjektTourenplanungFuellzettelErfassungAnwahl", zeile);

            var anwahl = AppCore.DBLayerFZ.GetErfassungenOhneLagerbuchung().Values.Single().Anwahlen.Single();

            Assert.Equal(1.25m, anwahl.MengeHin);
            Assert.Equal(0.5m, anwahl.MengeZurueck);
        }

        [Fact]
        public void Drucker_PseudoEintraegeHabenKeineSchaechteUndDruckerwechselMeldetSchacht()
        {
            var beleg = new Druckbeleg(Drucker.Standarddrucker);
            var gemeldet = new List<string>();
            beleg.PropertyChanged += (s, e) => gemeldet.Add(e.PropertyName);

            // Switching to the pseudo entry taken from the print configuration, which has no
            // trays, clears the tray and raises Drucker, Schacht and Schaechte in that order.
            beleg.Drucker = Drucker.AusDruckerkonfig;

            Assert.Empty(Drucker.AusDruckerkonfig.Schaechte);
            Assert.Null(beleg.Schacht);
            Assert.Equal(new[] { "Drucker", "Schacht", "Schaechte" }, gemeldet);
        }

        [Fact]
        public void DruckVm_BehaeltFuellzettelAusAutomatOhneEinstellung()
        {
            // With no stored settings, the slip document defaults to the automat's own report and
            // to the printer from the print configuration.
            var vm = new vmFuellzetteldruck();

            Assert.Equal(vmFuellzetteldruck.FuellzettelAusAutomat, vm.DruckFuellzettel.Beleg);
            Assert.Equal(Drucker.AusDruckerkonfig, vm.DruckFuellzettel.Drucker);
        }

        [Fact]
        public void Datensaetze_DeckblattNachTagUndArtikelgruppenAlsTripel()
        {
            // Only the SQL is checked here; no rows are registered.
            AppCore.DBLayerFZ.GetDataSetDeckblatt("B1", Tag, new[] { "T1" });
            // Each triple holds main group, parent group and group. 'EMPTY' appears as a literal
            // value in the comparison.
            AppCore.DBLayerFZ.GetDataSetLadevorschlagsliste("B1", Tag, Tag.AddMonths(-3), Tag, null, new[] { Tuple.Create("H", "EMPTY", "H"), Tuple.Create("H", "H", "U") });

            var deckblatt = Cmds("FROM KHKMitarbeiter m OUTER APPLY").Single();
            Assert.Contains("tt.Datum=@Datum", Text(deckblatt));
            Assert.Equal(Tag, deckblatt.Parameters["Datum"]);
            // The triples become ORed groups of three ANDed comparisons inside one pair of
            // parentheses.
            Assert.Contains("((ag.Hauptartikelgruppe='H' AND ag.Vaterartikelgruppe='EMPTY' AND ag.Artikelgruppe='H') OR (ag.Hauptartikelgruppe='H' AND ag.Vaterartikelgruppe='H' AND ag.Artikelgruppe='U'))",
                Text(Cmds("JOIN netObjektTourenplanungFuellzettelArtikel tfa").Single()));
        }

        [Fact]
        public void Mitarbeiter_MitTourenLiestDieTourenDesMandanten()
        {
            db.AddRows("FROM KHKMitarbeiter m JOIN netMitarbeiterModulZuordnung", new { Nummer = "B1", Matchcode = "Befüller 1" });
            db.AddRows("FROM netTour WHERE MitarbeiterNummer=@Mitarbeiter", new { Tour = "T1", Bezeichnung = "Tour 1", Rhythmus = 1, Startzeitpunkt = (DateTime?)null });

            // Passing true makes the employee read also load its tours.
            var m = AppCore.DBLayerFZ.GetMitarbeiter(null, true).Single();

            // The tour list starts with an entry whose ID is empty, followed by the tours read.
            Assert.Equal(new[] { "", "T1" }, m.Touren.Select(t => t.ID));
            Assert.Equal("Tour 1", m.Touren[1].Bezeichnung);
            // The Mandant parameter is passed as the short value 1.
            Assert.Equal((short)1, Cmds("FROM netTour WHERE MitarbeiterNummer=@Mitarbeiter").Single().Parameters["Mandant"]);
        }
    }
}
