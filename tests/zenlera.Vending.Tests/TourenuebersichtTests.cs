/*
 * Runs the tour-planning data layer, the tour assignment and generation forms, the report class
 * and some text helpers against a StandInDatabase. Each test first calls Start. It then registers
 * rows under an SQL text fragment with AddRows and runs the code under test. Finally it inspects
 * the recorded commands in Executed, or the report calls in ListLabel.Recorded, by their text and
 * parameters. StoppZeile and ObjektZeile supply the column sets that the day-tour and object
 * queries read, so changing a column name there affects every test that uses them.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Threading;
using Sagede.OfficeLine.Data;
using Xunit;
using zenlera.Tourenplanung;
using zenlera.Vending.Tourenuebersicht;
using zenlera.Vending.Tourenuebersicht.Auswertungen;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using TAppCore = zenlera.Vending.Tourenuebersicht.AppCore;

namespace zenlera.Vending.Tests
{
    /// <summary>
    /// Week planning of the tour module over the data stand-in.
    /// </summary>
    public class TourenuebersichtTests
    {
        /// <summary>
        /// Gives each test a fresh database and Mandant, so recorded commands from one test never
        /// show up in another. The tests that read zenlera.Vending.Core.AppCore.Mandant never set
        /// it themselves, so they rely on what this Init call leaves behind.
        /// </summary>
        internal static StandInDatabase Start()
        {
            var db = new StandInDatabase();
            var m = new Sagede.OfficeLine.Engine.Mandant(1, db);
            new zenlera.Vending.Tourenuebersicht.Functions.FBelegeErstellen().Init(m);
            return db;
        }

        /// <summary>
        /// The load test reads back several values from this row: FuellzettelID 7, Kasse true,
        /// latitude 50.5, Ranking 3 and USER_Info "Info". _BelID is optional so that a test can
        /// give the stop a BelID and check that copying drops it.
        /// </summary>
        private static object StoppZeile(string _Objektnummer, DateTime _Datum, int? _BelID = null) => new
        {
            Tour = "T1", Objektnummer = _Objektnummer, Datum = _Datum, USER_Info = "Info", Objektmatchcode = "Automat " + _Objektnummer, BelID = _BelID, FuellzettelID = (int?)7,
            AngelegtAm = _Datum, GedrucktAm = (DateTime?)null, Kasse = true, AdresseId = 11, AdresseMatchcode = "Adr", AdresseName1 = "Firma", AdresseName2 = (string)null,
            ObjektLieferstrasse = "Weg 1", ObjektLieferPLZ = "12345", ObjektLieferort = "Ort", ObjektLieferland = "D", KategorieKuerzel = "K", AdresseLatitude = 50.5, AdresseLongitude = (double?)null,
            KundeId = "D100", KundeMatchcode = "Kunde", KundeFarbe = "#FFFF0000", Objektkennung = "K-" + _Objektnummer, ObjektStandort = "Flur", Besuchsdauer = (int?)null, Ranking = (short)3, Checkliste = "C1"
        };

        /// <summary>
        /// Besuchsdauer 15 and Bezeichnung "Automat" are the values a new entry is expected to take
        /// over. _ErsteTour is what such an entry is expected to show as its Tour.
        /// </summary>
        private static object ObjektZeile(string _Objektnummer, string _ErsteTour) => new
        {
            Objektnummer = _Objektnummer, Objektkennung = "K-" + _Objektnummer, Bezeichnung = "Automat", Standort = "Flur", Besuchsdauer = (int?)15, Jeton01Wert = 1m, Jeton02Wert = (decimal?)null,
            ZaehlerVersion = 1, Befueller = "M1", BefuellerMatchcode = "Meier", Ranking = 2, Artikelnummer = "A1", ArtikelMatchcode = "Art", KundeId = "D100", KundeMatchcode = "Kunde",
            KundeFarbe = (string)null, ErsteTour = _ErsteTour, KategorieKuerzel = "K", AdresseId = 11, AdresseMatchcode = "Adr", AdresseName1 = "Firma", AdresseName2 = (string)null,
            Lieferstrasse = "Weg 1", LieferPLZ = "12345", Lieferort = "Ort", Lieferland = "D", AdresseLatitude = (double?)null, AdresseLongitude = (double?)null, Mitarbeiter = "M1",
            FuellrhythmusAlleWochen = (short)1, FuellrhythmusJeTage = (short)2
        };

        [Fact]
        public void Woche_eines_Mitarbeiters_wird_geladen()
        {
            var db = Start();
            var montag = new DateTime(2026, 1, 5);
            db.AddRows("FROM netObjektTourenplanungTagesTouren tt", StoppZeile("O1", montag));

            // A time of day is passed on purpose. The Datum parameter asserted below is the bare
            // Monday, so the query is expected to use the date without its hours.
            var stopps = TAppCore.DBLayer.GetToureintraege("M1", montag.AddHours(9));

            var s = Assert.Single(stopps);
            // BesuchsdauerMin is expected as 0 because the row's Besuchsdauer is null. Ranking is
            // stored as a short 3 and is expected to arrive as int 3.
            Assert.Equal(("O1", "T1", montag, true, 0, 50.5, (double?)null, (int?)3, "Info"), (s.Objektnummer, s.Tour, s.Datum, s.MitKasse, s.BesuchsdauerMin, s.AdresseLatitude.Value, s.AdresseLongitude, s.Ranking, s.FreieEingabe));
            var cmd = db.Executed.Last(x => x.IsQuery);
            Assert.Equal("M1", cmd.Parameters["Mitarbeiter"]);
            Assert.Equal(montag, cmd.Parameters["Datum"]);
            // A blank employee number is expected to yield null, not an empty list.
            Assert.Null(TAppCore.DBLayer.GetToureintraege(" ", montag));
        }

        [Fact]
        public void Stopps_eingefuegt_kopiert_und_als_Tagestour_gespeichert()
        {
            var db = Start();
            var montag = new DateTime(2026, 1, 5);
            db.AddRows("WHERE o.Objektnummer=@Objektnummer", ObjektZeile("O2", "T2"));
            db.AddRows("FROM netObjektTourenplanungTagesTouren tt", StoppZeile("O1", montag, 99));

            // The new entry comes from an object lookup. The copy is the loaded Monday stop moved
            // to Tuesday. It is expected to keep Info and Kasse but lose BelID 99 and
            // FuellzettelID 7.
            var neu = new vmToureintrag(TAppCore.DBLayer.GetObjekt("O2", false), montag);
            var kopie = new vmToureintrag(TAppCore.DBLayer.GetToureintraege("M1", montag)[0], montag.AddDays(1), false);
            var tag = new ObservableCollection<vmToureintrag> { kopie, neu };
            // Index is set from the list position before saving, and the Reihenfolge values 0 and
            // 1 asserted below are expected to follow these indices.
            for (int i = 0; i < tag.Count; i++) tag[i].Index = i;
            TAppCore.DBLayer.SaveTagestour("M1", montag.AddDays(1), tag);

            Assert.Equal(("T2", 15, "Automat", (int?)null), (neu.Tour, neu.BesuchsdauerMin, neu.Objektmatchcode, neu.BelID));
            Assert.Equal((montag.AddDays(1), (int?)null, (int?)null, "Info", true), (kopie.Datum, kopie.BelID, kopie.FuellzettelID, kopie.FreieEingabe, kopie.MitKasse));
            var befehle = db.Executed.Where(x => !x.IsQuery).ToList();
            // The day is expected to be cleared first, so the DELETE must be the first non-query
            // command, ahead of the inserts.
            Assert.StartsWith("DELETE netObjektTourenplanungTagesTouren", befehle[0].Text.Trim());
            var inserts = befehle.Where(x => x.Text.StartsWith("INSERT INTO netObjektTourenplanungTagesTouren")).ToList();
            Assert.Equal(new object[] { "O1", "O2" }, inserts.Select(x => x.Parameters["Objektnummer"]));
            Assert.Equal(new object[] { 0, 1 }, inserts.Select(x => x.Parameters["Reihenfolge"]));
            Assert.Equal(DBNull.Value, inserts[0].Parameters["BelID"] ?? DBNull.Value);
        }

        [Fact]
        public void Vorlage_gespeichert_und_angewendet()
        {
            var db = Start();
            var montag = new DateTime(2026, 1, 5);
            db.AddRows("FROM netObjektTourenplanungTagesTouren tt", StoppZeile("O1", montag.AddDays(2)));
            // The stop lies two days after the reference Monday, which is why DatumOffset 2 is
            // expected in the position insert.
            var vm = new vmVorlageSpeichern { NameVorlage = "Woche A", Beschreibung = "B", Referenzdatum = montag, Positionen = TAppCore.DBLayer.GetToureintraege("M1", montag) };

            TAppCore.DBLayer.SaveWochenVorlage(vm);
            // This row answers the template-positions query. Its date, the Monday plus 9, falls in
            // the week the template is applied to.
            db.AddRows("FROM netObjektTourenplanungVorlagenPositionen pos", StoppZeile("O1", montag.AddDays(9)));
            // Applying the template to the following Monday is expected to pass that Monday as
            // Datum and to return the position with its row date.
            var positionen = TAppCore.DBLayer.GetWochenVorlagePositionen(new vmWochenVorlage(), montag.AddDays(7));

            var kopf = db.Executed.Single(x => x.Text.StartsWith("INSERT INTO netObjektTourenplanungVorlagenKopf"));
            Assert.Equal("Woche A", kopf.Parameters["nameVorlage"]);
            var pos = db.Executed.Single(x => x.Text.StartsWith("INSERT INTO netObjektTourenplanungVorlagenPositionen"));
            Assert.Equal(2, pos.Parameters["DatumOffset"]);
            Assert.Equal(montag.AddDays(7), db.Executed.Last(x => x.IsQuery).Parameters["Datum"]);
            Assert.Equal(montag.AddDays(9), Assert.Single(positionen).Datum);
        }

        /// <summary>
        /// GetUninitializedObject skips the constructor, and the private field mitarbeiter is set
        /// by reflection. If that field is renamed, the lookup returns null and the SetValue call
        /// fails at run time.
        /// </summary>
        private static void PlanungFuer(string _Mitarbeiter)
        {
            // vmTourenuebersicht holds the WPF day view models; only its employee is needed by the pickers
            var vm = (vmTourenuebersicht)FormatterServices.GetUninitializedObject(typeof(vmTourenuebersicht));
            typeof(vmTourenuebersicht).GetField("mitarbeiter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(vm, _Mitarbeiter);
            TAppCore.VMTourenuebersicht = vm;
        }

        [Fact]
        public void Objekt_und_Kundenauswahl_fragen_gefiltert_ab()
        {
            var db = Start();
            PlanungFuer("M1");
            db.AddRows("FROM netSMObjekte o", ObjektZeile("O1", "T1"), ObjektZeile("O2", null));

            // The filter holds one backslash-escaped asterisk and one bare asterisk. The expected
            // parameter ab*c%d% shows the escaped one staying literal, the bare one becoming %,
            // and a % appended at the end.
            var objekte = TAppCore.DBLayer.GetObjekte(Dispatcher.CurrentDispatcher, new vmObjektPicker { FilterText = @"ab\*c*d" });
            var cmdObjekte = db.Executed.Last(x => x.IsQuery);
            // Max500 false is expected to drop the TOP(500) limit, which the object query keeps by
            // default.
            var kunden = TAppCore.DBLayer.GetKunden(Dispatcher.CurrentDispatcher, new vmKundePicker { FilterText = "Mei", Max500 = false });
            var cmdKunden = db.Executed.Last(x => x.IsQuery);

            Assert.Equal("O1", Assert.Single(objekte).Objektnummer);
            Assert.Equal("ab*c%d%", cmdObjekte.Parameters["Objektkennung"]);
            Assert.Equal("M1", cmdObjekte.Parameters["Mitarbeiter"]);
            // The object picker is expected to cap the result at 500 rows and to ask only for
            // active objects.
            Assert.Contains("TOP(500)", cmdObjekte.Text);
            Assert.Contains("AND o.Aktiv=-1", cmdObjekte.Text);
            Assert.Single(kunden);
            Assert.Equal("Mei%", cmdKunden.Parameters["KundeMatchcode"]);
            Assert.DoesNotContain("TOP(500)", cmdKunden.Text);
        }

        [Fact]
        public void Objekte_einer_Tour_zugeordnet_und_Tageseintraege_erzeugt()
        {
            var db = Start();
            var m = zenlera.Vending.Core.AppCore.Mandant;
            var montag = new DateTime(2026, 1, 5);
            // This sets tour T1 to Rhythmus 1, starting on the Monday, with twelve 1 characters in
            // Monate. Generation is read from this row.
            db.AddRows("FROM netTour WHERE Tour=@Tour", new { idTour = "T1", Rhythmus = 1, Arbeitstage = (short?)0, Startzeitpunkt = montag, Monate = "111111111111" });
            db.AddRows("FROM netObjektTourenplanungPositionen pos", new { Objektnummer = "O1", Kto = "D1", Adresse = 5, Tour = "T1", Datum = montag }, new { Objektnummer = "O2", Kto = "D2", Adresse = 6, Tour = "T1", Datum = montag });

            // Object numbers are saved in the order given, so O2 is expected to get Reihenfolge 0
            // and O1 to get 1. Each object is flagged once for tour planning.
            frmObjektZuordnung.Speichern(m, "T1", new[] { "O2", "O1" });
            // The range spans two weeks. The two positions on two weekly dates, this Monday and
            // the next, give the count of 4 asserted below.
            int anzahl = frmTourenErstellen.ToureintraegeErstellen(m, montag, montag.AddDays(13), new[] { "T1" });

            var zuordnung = db.Executed.Where(x => x.Text.StartsWith("INSERT INTO netObjektTourenplanungPositionen")).ToList();
            Assert.Equal(new object[] { "O2", "O1" }, zuordnung.Select(x => x.Parameters["Objektnummer"]));
            Assert.Equal(new object[] { 0, 1 }, zuordnung.Select(x => x.Parameters["Reihenfolge"]));
            Assert.Equal(2, db.Executed.Count(x => x.Text.StartsWith("UPDATE netSMObjekte SET TeilnahmeTourenplanung=1")));
            Assert.Equal(4, anzahl);
            var tage = db.Executed.Where(x => x.Text.StartsWith("INSERT INTO netObjektTourenplanungTagesTouren")).Select(x => x.Parameters["Datum"]).Distinct();
            Assert.Equal(new object[] { montag, montag.AddDays(7) }, tage);
        }

        [Fact]
        public void Sondertour_und_Tage_mit_Belegen_bekommen_keine_Eintraege()
        {
            var db = Start();
            var m = zenlera.Vending.Core.AppCore.Mandant;
            var montag = new DateTime(2026, 1, 5);
            db.AddRows("FROM netTour WHERE Tour=@Tour", new { idTour = "T1", Rhythmus = 1, Arbeitstage = (short?)0, Startzeitpunkt = montag, Monate = "111111111111" });
            // The grouped row marks the Monday as already holding documents. The expected count of
            // 1 and the missing DELETE show that such a day is left as it is.
            db.AddRows("GROUP BY Datum", new { Datum = montag, AnzahlObjekte = 3, hatBelege = true });
            db.AddRows("FROM netObjektTourenplanungPositionen pos", new { Objektnummer = "O1", Kto = "D1", Adresse = 5, Tour = "T1", Datum = montag });

            Assert.Equal(1, frmTourenErstellen.ToureintraegeErstellen(m, montag, montag.AddDays(7), new[] { "T1" }));
            // The special-tour rhythm is expected to have no interval, so Intervall returns null
            // for it.
            Assert.Null(frmTourenErstellen.Intervall(frmTourenErstellen.RhythmusSondertour));
            Assert.DoesNotContain(db.Executed, x => x.Text.StartsWith("DELETE FROM netObjektTourenplanungTagesTouren"));
        }

        [Fact]
        public void Wochenuebersicht_und_Objektliste_geben_ihre_Daten_an_List_und_Label()
        {
            var db = Start();
            db.AddRows("FROM netEtikett", new { Etikett = new byte[] { 1 }, Drucker = new byte[] { 2 }, ProjektTyp = 1 });
            db.AddRows("FROM netObjektTourenplanungTagesTouren tt", new { Datum = new DateTime(2025, 12, 30), Tour = "T1", MitarbeiterNummer = "M1" });
            db.AddRows("FROM netSMObjekte o", new { Objektnummer = "O1", Aktiv = -1 });

            // Week key 202601 is expected to expand from the Monday to the Sunday of ISO week 1.
            // That week begins in the previous calendar year.
            new LLAuswertungen(zenlera.Vending.Core.AppCore.Mandant).Wochenuebersicht_OL(202601, 202601, "M1", "M1", true);
            var woche = db.Executed.Last(x => x.IsQuery && x.Text.Contains("netObjektTourenplanungTagesTouren"));
            var ll = combit.Reporting.ListLabel.Recorded.Last();
            // Only the upper object bound is given. The lower bound is expected to be left out of
            // the SQL entirely rather than passed as null, and -1 is expected to add the active
            // filter.
            new LLAuswertungen(zenlera.Vending.Core.AppCore.Mandant).Objektliste(null, "O9", null, null, null, null, -1, true);
            var liste = db.Executed.Last(x => x.IsQuery && x.Text.Contains("FROM netSMObjekte o"));

            Assert.Equal(new DateTime(2025, 12, 29), woche.Parameters["DatumVon"]);
            Assert.Equal(new DateTime(2026, 1, 4), woche.Parameters["DatumBis"]);
            Assert.Equal("M1", woche.Parameters["MitarbeiterVon"]);
            // The report data is expected as a DataSet holding exactly one table, named after the
            // report.
            Assert.Equal("Wochenuebersicht", Assert.Single(((DataSet)ll.DataSource).Tables.Cast<DataTable>()).TableName);
            Assert.Equal(202601, ll.Variables["JahrWocheVon"]);
            Assert.Contains("o.Objektnummer <= @ObjektBis", liste.Text);
            Assert.DoesNotContain("@ObjektVon", liste.Text);
            Assert.Contains("o.Aktiv=-1", liste.Text);
            Assert.Equal("Objektliste", ((DataSet)combit.Reporting.ListLabel.Recorded.Last().DataSource).Tables[0].TableName);
        }

        [Fact]
        public void Jeder_weitere_Bericht_gibt_seine_Tabellen_an_List_und_Label()
        {
            var db = Start();
            db.AddRows("FROM netEtikett", new { Etikett = new byte[] { 1 }, Drucker = new byte[] { 2 }, ProjektTyp = 1 });
            var tag = new DateTime(2026, 1, 5);
            // Recorded is reached through the type, not through this test's database. The count
            // taken here restricts the checks to the reports added by the calls below.
            int vorher = combit.Reporting.ListLabel.Recorded.Count;
            var ll = new LLAuswertungen(zenlera.Vending.Core.AppCore.Mandant);

            ll.Bargeldentnahmen("O1", null, null, null, null, null, 202601, 202602, 0, true);
            ll.Objektstammblatt(null, null, "D1", "D9", null, null, true, 5, true);
            ll.PicklisteAutomat("M1", tag, true);
            ll.Tagesuebersicht("M1", tag, true);
            ll.Tourenuebersicht(tag, tag, "T1", null, "M1", true);
            ll.Umsatzauswertung(null, null, null, null, "G1", "G1", 202601, 202601, 5, true);
            ll.UmsatzAutomat(tag, tag, null, null, -1, true);
            ll.UmsatzVendon(tag, tag, false);

            var berichte = combit.Reporting.ListLabel.Recorded.Skip(vorher).ToList();
            // Entries 2 and 3, the pick list and the day overview, are left out of the table-name
            // check. Entry 2 is checked through its Datum variable instead.
            Assert.Equal(new[] { "Bargeldentnahmen", "Objektstammblatt", "Tourenuebersicht", "Umsatzauswertung", "UmsatzAutomat", "UmsatzVendon" },
                berichte.Where((x, i) => i != 2 && i != 3).Select(x => ((DataSet)x.DataSource).Tables[0].TableName));
            // The object master sheet is expected to carry a second table named Fuellartikel.
            Assert.Equal("Fuellartikel", ((DataSet)berichte[1].DataSource).Tables[1].TableName);
            Assert.Equal(tag, berichte[2].Variables["Datum"]);
            // The final flag is true for UmsatzAutomat and false for UmsatzVendon, matching the
            // expected Design and Print actions.
            Assert.Equal(("Design", "Print"), (berichte[6].Action, berichte[7].Action));
            var abfragen = db.Executed.Where(x => x.IsQuery && !x.Text.Contains("netEtikett")).ToList();
            // Bargeldentnahmen gets 0 just before its final flag, and its query is expected to
            // filter on o.Aktiv=0.
            Assert.Contains("o.Aktiv=0", abfragen.Single(x => x.Text.Contains("fe.GeldEntnommen")).Text);
            Assert.Contains("b.Erledigt=-1", abfragen.Single(x => x.Text.Contains("b.Erledigt")).Text);
            Assert.Equal("M1", abfragen.Single(x => x.Text.Contains("t.MitarbeiterNummer=@Mitarbeiter")).Parameters["Mitarbeiter"]);
        }

        [Fact]
        public void Wochenschluessel_folgt_dem_ISO_Jahr()
        {
            // A week key is the ISO year times 100 plus the ISO week. A Monday late in December
            // can already count as week 1 of the next year, and a year with 53 ISO weeks yields
            // week 53.
            Assert.Equal(202001, OLStart.JahrWoche(new DateTime(2019, 12, 30)));
            Assert.Equal(202501, OLStart.JahrWoche(new DateTime(2024, 12, 30)));
            Assert.Equal(202053, OLStart.JahrWoche(new DateTime(2020, 12, 28)));
            // MontagDerWoche is expected to invert JahrWoche, returning the Monday of the keyed
            // ISO week even when that Monday falls in the previous year.
            Assert.Equal(new DateTime(2024, 12, 30), LLAuswertungen.MontagDerWoche(202501));
            Assert.Equal(new DateTime(2020, 12, 28), LLAuswertungen.MontagDerWoche(202053));
        }

        [Fact]
        public void Texthilfen_lesen_ihre_eigene_Ausgabe_zurueck()
        {
            var kultur = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // German culture is set because the currency and date strings are formatted and
                // parsed in that format. The finally block restores the previous culture so that
                // later tests on this thread are unaffected.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Assert.Equal(1234.5m, ((decimal?)1234.5m).ToStringOrDefault("C").ToDecimal("C"));
                Assert.Null("x1".ToDecimal("F0"));
                // The weekday abbreviation before the comma is expected to be accepted, and only
                // the date part is returned.
                Assert.Equal(new DateTime(2026, 1, 5), "Mo, 05.01.2026".ToDateTime());
                Assert.Null("kein Datum".ToDateTime());
                var liste = new ObservableCollection<vmTour> { new vmTour() };
                // The earlier entry is expected to be removed, and with a null source only
                // vmTour.Empty remains.
                liste.ClearAddRange(null, vmTour.Empty);
                Assert.Same(vmTour.Empty, Assert.Single(liste));
                Assert.Equal("--- Alle Touren ---", vmTour.Empty.ToString());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = kultur;
            }
        }
    }
}
