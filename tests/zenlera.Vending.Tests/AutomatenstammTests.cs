/*
 * Exercises the vending machine master-data add-ins against the test database `db`. Each test
 * registers result rows for a SQL fragment with `AddRows`, calls a `Tools` method, DB-layer method
 * or view model, and then inspects the recorded commands in `db.Executed` (their text, parameters
 * and rollback flag). The constructor binds a fresh `Mandant` to the static `AppCore.Mandant`
 * before every test, so the code under test reaches the same database through that static.
 * `AutomatMitFuellartikel` seeds one machine with one fill article, and several tests build on it.
 */
using System;
using System.Linq;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Xunit;
using zenlera.Vending.Automatenstamm;
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Automatenstamm.ViewModels;
using zenlera.Vending.Core;
using Mandant = Sagede.OfficeLine.Engine.Mandant;

namespace zenlera.Vending.Tests
{
    /// <summary>
    /// Puts the class in the "AppCore" collection. Tests that share the static `AppCore.Mandant`
    /// must not overlap.
    /// </summary>
    [Collection("AppCore")]
    public class AutomatenstammTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with an empty command
        /// log and no registered rows.
        /// </summary>
        private readonly StandInDatabase db = new StandInDatabase();
        private readonly Mandant mandant;

        /// <summary>
        /// Rebinding `AppCore.Mandant` here replaces whatever an earlier test left in the static.
        /// </summary>
        public AutomatenstammTests()
        {
            mandant = new Mandant(1, db);
            AppCore.Mandant = mandant;
        }

        /// <summary>
        /// Collapses each run of whitespace to one space, so that fragments match multi-line SQL.
        /// `Single` throws when no command or more than one command matches, so every fragment
        /// passed here must identify exactly one statement.
        /// </summary>
        private StandInCommand Cmd(string _Fragment) => db.Executed.Single(c => System.Text.RegularExpressions.Regex.Replace(c.Text, @"\s+", " ").Contains(_Fragment));

        [Fact]
        public void FuellartikelPreiseAktualisieren_SchreibtPreisAusPreislisteUndMarktAutomat()
        {
            // Clears the static first. The `Assert.Same` below can then only pass if the
            // `Tools(mandant)` constructor sets `AppCore.Mandant` itself.
            AppCore.Mandant = null;
            db.AddRows("FROM netSMObjekteFuellartikel f", new { Objektnummer = "A1", Artikelnummer = "ART1", PreislisteID = 5 });
            // A null `Basisliste` leaves 1.5 from the price list as the price that gets written.
            db.AddRows("FROM KHKPreislisten p", new { Einzelpreis = 1.5m, Basisliste = (int?)null });

            // Passing only a customer account makes the query filter on `o.Kto`, as the next
            // assertions check.
            Assert.True(new Tools(mandant).FuellartikelPreiseAktualisieren("D1"));

            Assert.Same(mandant, AppCore.Mandant);
            Assert.Contains("o.Kto=@Kto", Cmd("FROM netSMObjekteFuellartikel f").Text);
            Assert.Equal("D1", Cmd("FROM netSMObjekteFuellartikel f").Parameters["Kto"]);
            var update = Cmd("SET Preis1=@Preis1");
            Assert.Equal(1.5m, update.Parameters["Preis1"]);
            Assert.Equal("ART1", update.Parameters["Artikelnummer"]);
            Assert.Equal("A1", Cmd("SET FuellartikelDirty=1").Parameters["Objektnummer"]);
            // The price update must end in a commit. The same command is also checked for a dirty
            // flag that is set per machine object.
            Assert.False(update.RolledBack);
        }

        [Fact]
        public void FuellartikelPreiseAktualisieren_EinAutomatOhnePreis_SchreibtNichts()
        {
            // A null `PreislisteID` means there is no price to take, so no `UPDATE` may run at
            // all.
            db.AddRows("FROM netSMObjekteFuellartikel f", new { Objektnummer = "A1", Artikelnummer = "ART1", PreislisteID = (int?)null });

            // With the account null and an object number given, the filter switches to
            // `Objektnummer`, and `Kto` must not appear anywhere in the query text.
            new Tools().FuellartikelPreiseAktualisieren(null, "A1");

            var query = Cmd("FROM netSMObjekteFuellartikel f");
            Assert.Contains("o.Objektnummer=@Objektnummer", query.Text);
            Assert.DoesNotContain("Kto", query.Text);
            Assert.DoesNotContain(db.Executed, c => c.Text.StartsWith("UPDATE"));
        }

        [Fact]
        public void GetAutomatArtikelVerbrauch_DurchschnittDerLetztenMonate()
        {
            // The 30 units over 3 months give an average of 10. The window runs from the start of
            // the month three months back up to the start of the current month, so the current
            // month is excluded.
            db.AddRows("SUM(fea.MengeBasis)", new { Verbrauch = 30m });

            decimal? verbrauch = new Tools().GetAutomatArtikelVerbrauch("A1", "ART1", ArtikelVerbrauchZeitraum.DurchschnittProMonat, 3);

            Assert.Equal(10m, verbrauch);
            var monatsanfang = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            var cmd = Cmd("SUM(fea.MengeBasis)");
            Assert.Equal(monatsanfang.AddMonths(-3), cmd.Parameters["Von"]);
            Assert.Equal(monatsanfang, cmd.Parameters["Bis"]);
            Assert.Equal("ART1", cmd.Parameters["Artikelnummer"]);
        }

        [Fact]
        public void GetAutomatArtikelVerbrauch_ComOhneZeilen_NullWirdNull_MonateAusGrundlagen()
        {
            // Supplies the default month count (6) that is used when the caller passes 0 months.
            db.AddRows("FROM netGrundlagen", new { Wert = "6" });

            // The call goes through the `ITools` interface with a non-nullable `decimal` result.
            // With no consumption rows registered, the null sum comes back as 0.
            decimal verbrauch = ((ITools)new Tools()).GetAutomatArtikelVerbrauch("A1", "ART1", 0, 0);

            Assert.Equal(0m, verbrauch);
            var monatsanfang = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            Assert.Equal(monatsanfang.AddMonths(-6), Cmd("SUM(fea.MengeBasis)").Parameters["Von"]);
            // An undefined period value (99) gives null rather than a number.
            Assert.Null(new Tools().GetAutomatArtikelVerbrauch("A1", "ART1", (ArtikelVerbrauchZeitraum)99));
        }

        [Fact]
        public void ZaehlerVersionErstellen_OhneZaehler_False()
        {
            // No counter row is registered, so the count query finds nothing. The method returns
            // false and issues no `UPDATE`.
            Assert.False(new Tools().ZaehlerVersionErstellen("A1", 7));
            Assert.DoesNotContain(db.Executed, c => c.Text.StartsWith("UPDATE"));
        }

        [Fact]
        public void ZaehlerVersionErstellen_ErhoehtVersion()
        {
            // A count of 1 means the counter exists, so its version is increased in place by one.
            db.AddRows("SELECT COUNT(*) AS Anzahl FROM netSMObjekteZaehler", new { Anzahl = 1 });

            Assert.True(new Tools().ZaehlerVersionErstellen("A1", 7));

            var update = Cmd("SET ZaehlerVersion=ZaehlerVersion+1");
            Assert.Equal("A1", update.Parameters["Objektnummer"]);
            Assert.Equal(7, update.Parameters["ZaehlerID"]);
        }

        /// <summary>
        /// Records every DCM context it receives and always returns true, so the test can check
        /// which events were raised, and how many.
        /// </summary>
        private class DcmAufrufe : Sagede.OfficeLine.Shared.Customizing.IDcmCallback
        {
            public readonly System.Collections.Generic.List<Sagede.OfficeLine.Shared.Customizing.IDcmContext> Kontexte = new System.Collections.Generic.List<Sagede.OfficeLine.Shared.Customizing.IDcmContext>();
            public bool Entry(Sagede.OfficeLine.Shared.Customizing.IDcmContext _Context) { Kontexte.Add(_Context); return true; }
        }

        /// <summary>
        /// Builds a document position for article `VM-100` on a new document. `AutomatenAnlegen`
        /// uses that article number for the machines it inserts.
        /// </summary>
        private static BelegPosition Position(Mandant _Mandant)
        {
            var pos = new BelegPosition(new Beleg(_Mandant));
            pos.SetArtikel("VM-100", 0);
            return pos;
        }

        [Fact]
        public void AutomatenAnlegen_AusEinkaufspositionMitVorlageUndKunde()
        {
            // Machine A1 is the template, and copying its customer is switched on. The second
            // serial number is blank, and the single-match checks below show that no machine is
            // inserted for it.
            var serien = new AutomatSeriennummern { VorlageObjektnummer = "A1", VorlageKundeKopieren = true };
            serien.Add(new AutomatSeriennummer { Objektnummer = "A10", Seriennummer = "S10" });
            serien.Add(new AutomatSeriennummer { Objektnummer = "A11", Seriennummer = " " });
            // Registers a row for the document-type lookup, so that the lookup finds a match.
            db.AddRows("FROM KHKEKBelegarten", new { Eins = 1 });
            var pos = Position(mandant);
            pos.Menge = 1;
            // Stores the serial numbers as JSON in the user field. The DCM handler reads them from
            // there.
            pos.set_UserProperty("USER_Objektanlage", serien.ToJSON());
            pos.Parent.Positionen.Add(pos);
            var dcm = new DcmAufrufe();
            mandant.DcmCallbacks.Add(dcm);

            // wie beim Speichern des Einkaufsbelegs: über das DCM mit dem JSON des Benutzerfelds
            Assert.True(new DCMListener().Entry(new DcmContextBeleg(mandant, Sagede.OfficeLine.Shared.Customizing.DcmDefinitionManager.DcmListId.EKBelegLesenDatenbeschaffungEnde, pos.Parent)));

            // The trailing " (" keeps this fragment from also matching the inserts into
            // `netSMObjekteFuellartikel`.
            var insert = Cmd("INSERT INTO netSMObjekte (");
            // Because of `VorlageKundeKopieren`, the account and address are taken from the
            // template row `v`.
            Assert.Contains("v.Kto, v.Adresse", insert.Text);
            Assert.Equal("A10", insert.Parameters["Objektnummer"]);
            Assert.Equal("S10", insert.Parameters["Seriennummer"]);
            Assert.Equal("VM-100", insert.Parameters["Artikelnummer"]);
            Assert.Equal("A1", insert.Parameters["VorlageObjektnummer"]);
            // Fill articles and selections are copied from the template into the new machine A10.
            Assert.Equal("A1", Cmd("INSERT INTO netSMObjekteFuellartikel (").Parameters["VorlageObjektnummer"]);
            Assert.Equal("A10", Cmd("INSERT INTO netSMObjekteFuellartikelAnwahl").Parameters["Objektnummer"]);
            // Exactly one after-save event is expected, carrying the inserted serial number S10.
            var kontext = Assert.IsType<zenlera.Vending.RealTimeData.DcmContext.Automatenstamm.DcmContextAutomatBelegAfterSave>(Assert.Single(dcm.Kontexte));
            Assert.Equal("AutomatBelegAfterSave", kontext.Listname);
            Assert.Equal("S10", kontext.Seriennummer);
        }

        [Fact]
        public void AutomatenAnlegen_OhneVorlage_NurAutomat()
        {
            var serien = new AutomatSeriennummern();
            serien.Add(new AutomatSeriennummer { Objektnummer = "A10", Seriennummer = "S10" });

            new Tools().AutomatenAnlegen(serien, Position(mandant));

            // Without a template, `@Objektnummer` fills both columns that follow the client, and
            // no fill-article data is copied.
            Assert.Contains("VALUES (@Mandant, @Objektnummer, @Objektnummer", Cmd("INSERT INTO netSMObjekte (").Text);
            Assert.DoesNotContain(db.Executed, c => c.Text.Contains("netSMObjekteFuellartikel"));
        }

        [Fact]
        public void AutomatenAnlegen_BekannteSeriennummer_WirdUebersprungen()
        {
            // The serial number is already known for this article, so the machine is skipped and
            // nothing at all is inserted.
            db.AddRows("SELECT Objektnummer FROM netSMObjekte WHERE Mandant=@Mandant AND Artikelnummer=@Artikelnummer AND Seriennummer=@Seriennummer", new { Objektnummer = "A10" });
            var serien = new AutomatSeriennummern();
            serien.Add(new AutomatSeriennummer { Objektnummer = "A10", Seriennummer = "S10" });

            new Tools().AutomatenAnlegen(serien, Position(mandant));

            Assert.DoesNotContain(db.Executed, c => c.Text.StartsWith("INSERT"));
        }

        /// <summary>
        /// Seeds one machine A1. It has one fill article ART1 whose `Basis` is -1 and whose
        /// suggested quantity is 4, one selection "11" with capacity 5, and a consumption sum of 9
        /// units.
        /// </summary>
        private void AutomatMitFuellartikel()
        {
            db.AddRows("FROM netSMObjekte o WITH (ReadUncommitted)", new
            {
                Objektnummer = "A1", Objektkennung = "K1", Bezeichnung = "Automat 1", Objektgruppe = "Snack", FuellrhythmusAlleWochen = (short)1,
                FuellrhythmusJeTage = (short)1, Verkaufstage = (short)7, Artikelnummer = "VM-100", Kto = "D1", Adresse = 3, Standort = "Halle",
                Befueller = "M1", ErfassungFuellartikel = (short)1, Seriennummer = "S1", KundeMatchcode = "Kunde", TelemetrieKennung = (string)null,
                TelemetrieTyp = (string)null, FuellartikelSortierung = (short)2
            });
            db.AddRows("FROM netSMObjekteFuellartikel f JOIN KHKArtikel a", new
            {
                Objektnummer = "A1", Artikelnummer = "ART1", Bezeichnung1 = "Cola", Bezeichnung2 = (string)null, Matchcode = "COLA", Basismengeneinheit = "Stk",
                DezimalstellenBasis = (short)0, Verkaufsmengeneinheit = "Stk", DezimalstellenVK = (short)0, UmrechnungsfaktorVK = 1m, Basis = -1,
                VorschlagMenge = 4m, Preis1 = 1.2m, Preis2 = (decimal?)null, HatRezeptur = 0
            });
            db.AddRows("FROM netSMObjekteFuellartikelAnwahl WHERE", new { Anwahl = "11", BehaelterTyp = 0, Kapazitaet = 5m, ReferenzTelemetrie = (string)null, Bemerkung = (string)null });
            db.AddRows("SUM(fea.MengeBasis)", new { Verbrauch = 9m });
        }

        [Fact]
        public void Rhythmusoptimierung_LoadUndRecalc()
        {
            // The selection query returns A1, which is then loaded with the rows from
            // `AutomatMitFuellartikel`.
            db.AddRows("SELECT o.Objektnummer FROM netSMObjekte o", new { Objektnummer = "A1" });
            AutomatMitFuellartikel();
            var r = new Rhythmusoptimierung();
            r.Init(mandant);

            // Only the lower object bound, the group, the upper customer bound and the lower tour
            // bound are given. Each null bound leaves its clause out of the query, as the next
            // assertions check.
            Assert.True(r.Load("A1", null, "Snack", null, "D9", "T1", null, null, null, null, null));

            var text = Cmd("SELECT o.Objektnummer FROM netSMObjekte o").Text;
            Assert.Contains("o.Objektnummer >= @ObjektVon", text);
            Assert.DoesNotContain("@ObjektBis", text);
            Assert.Contains("o.Objektgruppe=@Objektgruppe", text);
            Assert.Contains("o.Kto <= @KundeBis", text);
            Assert.Contains("pos.Tour >= @TourVon)", text);
            Assert.DoesNotContain("@TourBis", text);
            Assert.Equal(1, r.CountAutomat);
            var f = r.GetAutomat(0).GetFuellartikel(0);
            // Before `Recalc`, the new suggestion still equals the stored suggestion of 4.
            Assert.Equal(4m, f.VorschlagMengeNeu);

            // 9 Stück in 3 Monaten = 0,1 pro Tag bei 7 Verkaufstagen; 1 Woche, 1 Befüllung = 7 Tage
            Assert.True(r.Recalc());
            Assert.Equal(1m, f.VorschlagMengeNeu);
            // `Recalc` keeps the previous value in `VorschlagMengeAlt`, so both values are
            // available side by side.
            Assert.Equal(4m, f.VorschlagMengeAlt);
        }

        [Fact]
        public void VorschlagBerechnen_RundetAufUndBegrenztAufKapazitaet()
        {
            // 1.234 × 3 = 3.702, which is rounded up at 2 decimals to 3.71. A capacity of 0 sets
            // no limit.
            Assert.Equal(3.71m, Rhythmusoptimierung.VorschlagBerechnen(1.234m, 3m, 0m, 2));
            // 2 × 7 = 14 exceeds the capacity of 5, so the result is capped at 5.
            Assert.Equal(5m, Rhythmusoptimierung.VorschlagBerechnen(2m, 7m, 5m, 0));
        }

        [Fact]
        public void Automat_LaedtFuellartikelMitBasisUndKritischemArtikel()
        {
            AutomatMitFuellartikel();

            var automat = AppCore.DBLayerAT.GetAutomat("A1", _MitFuellartikel: true);

            // The short values 1 and 2 from the row map to the enum members `ProArtikel` and
            // `Hauptartikelgruppe`.
            Assert.Equal(ErfassungFuellartikel.ProArtikel, automat.ErfassungFuellartikel);
            Assert.Equal(FuellartikelSortierung.Hauptartikelgruppe, automat.FuellartikelSortierung);
            var f = automat.GetFuellartikel(0);
            // The consumption sum of 9 comes out as 3 per month.
            Assert.Equal(3m, f.VerbrauchProMonat);
            Assert.Equal(1.2m, f.Preis1);
            Assert.Null(f.Preis2);
            // With `Basis` -1 the single fill article becomes the base article, and as the only
            // article it is also the critical one.
            Assert.Same(f, automat.Basisartikel);
            Assert.Same(f, automat.KritischenArtikel);
            // The container query supplies `NULL AS Preis1`, so container rows carry no price of
            // their own.
            Assert.Contains("NULL AS Preis1", Cmd("FROM netSMObjekteFuellartikelBehaelter fb").Text);
        }

        /// <summary>
        /// Builds one counter-reading row. A closing date also sets the person who closed the
        /// count, and a closed count cannot be edited.
        /// </summary>
        private static object Zaehlerstand(int _ID, DateTime? _Abgeschlossen) => new
        {
            ID = _ID, ZaehlerID = 7, ZaehlerVersion = 1, ZaehlerBezeichnung = "Geld", ZaehlerNKS = (short)2, Datum = new DateTime(2026, 1, 5),
            Erfassungsdatum = new DateTime(2026, 1, 5), Erfasser = "Tester", Stand = 100m, AnzahlTest = 1m, Bemerkung = (string)null,
            GeldzaehlungAbgeschlossenVon = _Abgeschlossen == null ? null : "Chef", GeldzaehlungAbgeschlossenAm = _Abgeschlossen
        };

        [Fact]
        public void ZaehlerstaendeBearbeiten_LaedtUndSpeichertNurGeaenderte()
        {
            db.AddRows("FROM netSMObjekteZaehlerStaende zs", Zaehlerstand(1, null), Zaehlerstand(2, new DateTime(2026, 2, 1)));

            var vm = new vmZaehlerstaendeBearbeiten("A1");

            Assert.Equal("A1", Cmd("FROM netSMObjekteZaehlerStaende zs").Parameters["Objektnummer"]);
            Assert.Equal(2, vm.Zaehlerstaende.Count);
            Assert.True(vm.Zaehlerstaende[0].IsEnabled);
            Assert.False(vm.Zaehlerstaende[1].IsEnabled);
            vm.Zaehlerstaende[0].Stand = 123.456m;
            // The counter has 2 decimal places (`ZaehlerNKS`), so 123.456 is rounded to 123.46
            // when assigned.
            Assert.Equal(123.46m, vm.Zaehlerstaende[0].Stand);
            Assert.False(vm.Zaehlerstaende[1].Dirty);

            // Only reading 1 is dirty, so `Cmd` finding a single `UPDATE` proves that unchanged
            // readings are not written.
            vm.Save();

            var update = Cmd("UPDATE netSMObjekteZaehlerStaende SET");
            Assert.Equal(1, update.Parameters["ID"]);
            Assert.Equal(123.46m, update.Parameters["Stand"]);
            // Commas are replaced so the check works whatever decimal separator the current
            // culture formats the log text with.
            Assert.Contains("100.00 => 123.46", Cmd("INSERT INTO netSMObjekteZaehlerStaendeLog").Parameters["Text"].ToString().Replace(",", "."));
        }

        private static object Anwahl(string _Anwahl) => new
        {
            Artikelnummer = "ART1", Matchcode = "COLA", Preis1 = 1.2m, Anwahl = _Anwahl, BehaelterTyp = (int?)null, Kapazitaet = 5m, Bemerkung = (string)null, ReferenzTelemetrie = (string)null
        };

        [Fact]
        public void Anwahlen_Preis1GiltFuerAlleAnwahlenDesArtikels()
        {
            // Container type 2 has size 8. Choosing it sets the capacity of a selection.
            db.AddRows("FROM netSMObjekteBehaelterTypen", new { ID = 2, Bezeichnung = "Dose", Groesse = 8m });
            db.AddRows("FROM netSMObjekteFuellartikel f JOIN netSMObjekteFuellartikelAnwahl fa", Anwahl("11"), Anwahl("12"));

            var vm = new vmAnwahlenBearbeiten("A1");
            // Both selections belong to ART1, so setting the price on the first carries over to
            // the second.
            vm.Anwahlen[0].Preis1 = 1.5m;
            vm.Anwahlen[1].BehaelterID = 2;

            Assert.Equal(1.5m, vm.Anwahlen[1].Preis1);
            Assert.Equal(8m, vm.Anwahlen[1].Kapazitaet);
        }

        [Fact]
        public void Anwahl_ArtikelsucheMeldetArtikelnummer()
        {
            // A matching article for the search. Its result replaces what was typed.
            db.AddRows("FROM KHKArtikel WHERE Artikelnummer LIKE @Matchcode", new { Artikelnummer = "ART1", Matchcode = "COLA", USER_BehaelterTyp = (int?)null });
            var anwahl = new vmAnwahl();
            var geaendert = new System.Collections.Generic.List<string>();
            anwahl.PropertyChanged += (s, e) => geaendert.Add(e.PropertyName);

            // A trailing `*` is turned into the SQL wildcard `%`. The single hit replaces the
            // input and raises `PropertyChanged` for `Artikelnummer`.
            anwahl.Artikelnummer = "AR*";

            Assert.Equal("AR%", Cmd("FROM KHKArtikel WHERE Artikelnummer LIKE").Parameters["Matchcode"]);
            Assert.Equal("ART1", anwahl.Artikelnummer);
            Assert.Contains("Artikelnummer", geaendert);
        }

        [Fact]
        public void TauschFuellartikel_ListeNachKategorieUndUmstellungJeAnwahl()
        {
            db.AddRows("FROM netSMObjekteGruppen", new { Objektgruppe = "SN", Bezeichnung = "Snack", Kuerzel = "S" });
            db.AddRows("FROM netSMObjekteBehaelterTypen", new { ID = 2, Bezeichnung = "Dose", Groesse = 8m });
            db.AddRows("JOIN netSMObjekteFuellartikelAnwahl fa", new { Objektkennung = "K1", Objektnummer = "A1", Bezeichnung = "Automat 1", Anwahl = "11", Kapazitaet = 5m, BehaelterTyp = 2, NKS = (short)0 });
            var vm = new vmTauschFuellartikel { FuellartikelAlt = "ART1", FuellartikelNeu = "ART2", AutomatVon = "K1" };
            // The single group row yields one category. Only the lower bound is set, so the list
            // query gets no upper category clause.
            vm.KategorieVon = vm.Kategorien.Single();

            vm.LoadList();

            var liste = Cmd("JOIN netSMObjekteFuellartikelAnwahl fa");
            Assert.Contains("o.Objektgruppe >= @KategorieVon", liste.Text);
            Assert.DoesNotContain("@KategorieBis", liste.Text);
            Assert.Equal("SN", liste.Parameters["KategorieVon"]);
            var e = vm.Eintraege.Single();
            Assert.Equal(8m, e.KapazitaetDec); // der Behälter bestimmt die Kapazität
            // Because a container is set, its size 8 overrides the stored capacity of 5 and the
            // capacity field is locked.
            Assert.False(e.IsKapazitaetEnabled);

            // wie Apply je Eintrag (Apply meldet danach über eine WPF-MessageBox)
            AppCore.DBLayerAT.UpdateAutomatFuellartikel(e.AutomatNummer, vm.FuellartikelAlt, vm.FuellartikelNeu, e.Anwahl, e.KapazitaetDec, e.BehaelterTyp);

            // The article is switched from ART1 to ART2, and the selection keeps container type 2
            // with capacity 8.
            Assert.Equal("ART2", Cmd("UPDATE netSMObjekteFuellartikel SET Artikelnummer=@ArtikelNeu").Parameters["ArtikelNeu"]);
            var anwahl = Cmd("UPDATE netSMObjekteFuellartikelAnwahl");
            Assert.Equal(2, anwahl.Parameters["BehaelterTyp"]);
            Assert.Equal(8m, anwahl.Parameters["Kapazitaet"]);
            Assert.Equal("11", anwahl.Parameters["Anwahl"]);
        }

        [Fact]
        public void Zaehlerstandserfassung_SummeOhneTestanzahl()
        {
            db.AddRows("FROM netSMObjekte o WITH (ReadUncommitted)", new
            {
                Objektnummer = "A1", Objektkennung = "K1", Bezeichnung = "Automat 1", Kto = "D1", Adresse = 3
            });
            // The previous counter reading is 100. The new reading entered below is compared with
            // it.
            db.AddRows("FROM netSMObjekteZaehler oz", new
            {
                ZaehlerID = 7, Bezeichnung1 = "Geld", IntervallTyp = (string)null, Intervall = (short?)null, Stand = 100m, Datum = new DateTime(2026, 1, 5),
                Bemerkung = "alt", ZaehlerVersion = 1, Objektnummer = "A1", NKS = (short)0
            });

            var vm = new vmZaehlerstandserfassung("A1");
            // 120 − 100 gives a total of 20.
            vm.ZaehlerstandString = "120";

            Assert.Equal(20m, vm.Summe);
            // Test vends are subtracted from the difference, so 20 − 5 = 15.
            vm.AnzahlTest = 5m;
            Assert.Equal(15m, vm.Summe);
        }
    }
}
