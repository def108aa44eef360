/*
 * Tests for the tour module's fill-slip capture, money counting and billing documents. Each test
 * takes its db from TourenuebersichtTests.Start and registers rows for the SQL fragments the code
 * queries. It then calls TAppCore.DBLayer, a view model or FBelegeErstellen, and checks
 * db.Executed and db.SavedBelege. Several tests register SCOPE_IDENTITY rows whose IDs later
 * commands must reuse. Two tests rely on one netGrundlagen row answering every setting lookup with
 * the same value.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Sagede.OfficeLine.Data;
using Xunit;
using zenlera.Vending.Tourenuebersicht;
using zenlera.Vending.Tourenuebersicht.Functions;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using TAppCore = zenlera.Vending.Tourenuebersicht.AppCore;

namespace zenlera.Vending.Tests
{
    /// <summary>
    /// Fill-slip capture, money counting and the billing documents of the tour module.
    /// </summary>
    public class TourenuebersichtBelegeTests
    {
        [Fact]
        public void V_Erfassung_liest_die_Eintraege_je_Tour_und_Datum()
        {
            var db = TourenuebersichtTests.Start();
            var tag = new DateTime(2026, 3, 2);
            // One tour-day row: fill slip 5 on tour T1 with no capture yet, 3 tokens of type 1
            // taken, storage places 1 and 2, and no LagerJobID.
            db.AddRows("FROM netObjektTourenplanungTagesTouren tt", new
            {
                Reihenfolge = 1, Tour = "T1", Datum = tag, TourName = "Nord", MitarbeiterID = "M1", MitarbeiterName = "Meier", ErfassungID = (int?)null, FuellzettelID = 5,
                KundeMatchcode = "Kunde", Objektnummer = "O1", Standort = "Flur", EntnommenBargeld = 12.5m, EntnommenJeton1 = 3m, EntnommenJeton2 = (decimal?)null, EinlageWechselgeld = (decimal?)null,
                EinlageWechselgeldAusBargeld = true, EinlageTestgeld = (decimal?)null, EinlageTestgeldAusBargeld = false, EinlagePfandgeld = (decimal?)null, EinlagePfandgeldAusBargeld = false,
                BargeldKontrolle = (decimal?)null, Jeton1Kontrolle = (decimal?)null, Jeton2Kontrolle = (decimal?)null, Jeton01Wert = 1m, Jeton02Wert = 2m, AbgeschlossenAm = (DateTime?)null,
                AbgeschlossenVon = (string)null, GesperrtAm = (DateTime?)null, GesperrtVon = (string)null, LagerJobID = (int?)null, AdresseMatchcode = "Adr", PlatzIDEntnahme = 1, PlatzIDZugang = 2,
                IstKundenlager = false, GedrucktAm = (DateTime?)null, BelID = (int?)null
            });

            // vmTour.Empty.IdTour asks for all tours and leaves the tour filter out of the SQL,
            // while "T1" adds tt.Tour=@Tour. cmdAlle is taken before the second query, which
            // becomes the new last query.
            var alle = TAppCore.DBLayer.GetFuellzettelToureintrag(tag, vmTour.Empty.IdTour);
            var cmdAlle = db.Executed.Last(x => x.IsQuery);
            TAppCore.DBLayer.GetFuellzettelToureintrag(tag, "T1");

            var e = Assert.Single(alle);
            // Both the entry and its nested Erfassung are filled from the single row, so tour,
            // fill slip and storage places match on both.
            Assert.Equal(("T1", 5, 3, false), (e.TourID, e.FuellzettelID.Value, e.EntnommenJeton1.Value, e.HatLagerbuchung));
            Assert.Equal(("T1", "O1", 5, 1, 2), (e.Erfassung.Tour, e.Erfassung.Objektnummer, e.Erfassung.FuellzettelID, e.Erfassung.PlatzIDEntnahme.Value, e.Erfassung.PlatzIDZugang.Value));
            Assert.DoesNotContain("tt.Tour=@Tour", cmdAlle.Text);
            Assert.Contains("tt.Tour=@Tour", db.Executed.Last(x => x.IsQuery).Text);
        }

        [Fact]
        public void Fuellzettelsuche_fragt_mit_Platzhaltern_ab()
        {
            var db = TourenuebersichtTests.Start();
            // Filter "12*4" on the machine identifier.
            var vm = new vmFuellzettelSuche { FilterText = "12*4", FilterArt = vmFuellzettelSuche.FilterArten.Automatenkennung };

            // Each * becomes % and a trailing % is added, so "12*4" is sent as "12%4%" against
            // f.Kennung LIKE @Filtertext.
            TAppCore.DBLayer.GetFuellzettel(Dispatcher.CurrentDispatcher, vm);

            var cmd = db.Executed.Last(x => x.IsQuery);
            Assert.Equal("12%4%", cmd.Parameters["Filtertext"]);
            Assert.Contains("f.Kennung LIKE @Filtertext", cmd.Text);
        }

        [Fact]
        public void Abrechnungsbeleg_aus_offenen_Erfassungen()
        {
            var db = TourenuebersichtTests.Start();
            var m = zenlera.Vending.Core.AppCore.Mandant;
            var datum = new DateTime(2026, 3, 10);
            // The period comes from the capture date through the mandant's period manager, not
            // from the later billing date passed below.
            int periode = m.PeriodenManager.Perioden.Date2Periode(datum).Value;
            // Every setting lookup answers VR, which becomes the document's Kennzeichen.
            db.AddRows("netGrundlagen", new { Wert = "VR" });
            // Two open captures, fill slips 5 and 6, both for account D100.
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassung fe",
                new { FuellzettelID = 5, Datum = datum, Kto = "D100", Adresse = 11, Objektnummer = "O1", Standort = "Flur", Kennung = "K1", Bezeichnung = "Snack" },
                new { FuellzettelID = 6, Datum = datum, Kto = "D100", Adresse = 11, Objektnummer = "O2", Standort = "Halle", Kennung = "K2", Bezeichnung = "Kaffee" });
            // Selection rows: A1 on the capture date and A2 one week earlier.
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassungAnwahl fea",
                new { ArtikelnummerElement = "A1", Datum = datum, Menge = 4m, MengeBasis = 4m, Einzelpreis = 1.5m },
                new { ArtikelnummerElement = "A2", Datum = datum.AddDays(-7), Menge = 2m, MengeBasis = 2m, Einzelpreis = 1m });

            // The billing date lies 25 days after the captures, and 3 is passed through to
            // DruckProzess. Both captures share account D100, so one document results. It has four
            // positions: one A1 per capture plus two without an article number, and A2 appears in
            // none.
            bool ok = new FBelegeErstellen().AbrechnungsbelegErstellen(datum.AddDays(25), periode, 3, null, null, false, false, false);

            Assert.True(ok);
            var beleg = Assert.Single(db.SavedBelege);
            Assert.Equal(("VR", "D100"), (beleg.Kennzeichen, beleg.A0Konto));
            Assert.Equal(4, beleg.Positionen.Count);
            Assert.Equal(new[] { "A1", "A1" }, beleg.Positionen.Where(p => p.Artikelnummer != null && p.Artikelnummer != "").Select(p => p.Artikelnummer));
            // Each capture is marked with the document's Handle, in the order 5 then 6.
            var billed = db.Executed.Where(x => x.Text.StartsWith("UPDATE netObjektTourenplanungFuellzettelErfassung SET BelID")).ToList();
            Assert.Equal(new object[] { 5, 6 }, billed.Select(x => x.Parameters["FuellzettelID"]));
            Assert.All(billed, x => Assert.Equal(beleg.Handle, x.Parameters["BelID"]));
            Assert.Equal(3, db.Executed.Single(x => x.Text.StartsWith("INSERT INTO KHKDruckbelegeKennzeichen")).Parameters["DruckProzess"]);
        }

        [Fact]
        public void Gruppierung_nach_Objekt_gibt_je_Automat_einen_Beleg()
        {
            var db = TourenuebersichtTests.Start();
            var m = zenlera.Vending.Core.AppCore.Mandant;
            var datum = new DateTime(2026, 3, 10);
            db.AddRows("netGrundlagen", new { Wert = "VR" });
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassung fe",
                new { FuellzettelID = 5, Datum = datum, Kto = "D100", Adresse = 11, Objektnummer = "O1", Standort = "Flur", Kennung = "K1", Bezeichnung = "Snack" },
                new { FuellzettelID = 6, Datum = datum, Kto = "D100", Adresse = 11, Objektnummer = "O2", Standort = "Halle", Kennung = "K2", Bezeichnung = "Kaffee" });

            // Account range D100 to D100 with this flag combination gives one document per
            // machine, so two documents. The capture query carries D100 as KtoVon.
            new FBelegeErstellen().AbrechnungsbelegErstellen(datum, m.PeriodenManager.Perioden.Date2Periode(datum).Value, 3, "D100", "D100", true, true, false);

            Assert.Equal(2, db.SavedBelege.Count);
            Assert.Equal("D100", db.Executed.Last(x => x.Text.Contains("FROM netObjektTourenplanungFuellzettelErfassung fe")).Parameters["KtoVon"]);
        }

        [Fact]
        public void Bargeldbeleg_teilt_die_Kontrollzaehlung_nach_Steuerklassen()
        {
            var db = TourenuebersichtTests.Start();
            var datum = new DateTime(2026, 3, 10);
            // every netGrundlagen entry reads "1": Kontrollzaehlung, article "1", change money taken from the cash
            db.AddRows("netGrundlagen", new { Wert = "1" });
            // A fill-slip row with fixed shares of 0.2, 0.5 and 0.3 for SC0 to SC2, a total of 100
            // and 10 of change money taken from the cash.
            db.AddRows("'Füllzettel' AS Datenquelle", new
            {
                ID = 5, Objektnummer = "O1", Objektkennung = "K1", AufteilungBargeldDynamisch = false, AnteilSC0 = 0.2m, AnteilSC1 = 0.5m, AnteilSC2 = 0.3m, Kto = "D100", KtoAdresse = 10, Adresse = 11,
                Befueller = "M1", Zaehlerstand = (decimal?)null, Erfassung = datum, SummeMuenzen = (decimal?)null, SummeJetons = (decimal?)null, SummeScheine = (int?)null, SummeGesamt = 100m,
                FuellzettelID = 5, Belegnummer = (string)null, Datenquelle = "Füllzettel", Wechselgeld = 10m, WechselgeldAusBargeld = true, Testgeld = (decimal?)null, TestgeldAusBargeld = false,
                Pfandgeld = (decimal?)null, PfandgeldAusBargeld = false
            });

            // The expected unit prices 50, 30, 20 are the total 100 split by the shares. 5, 3, 2
            // are the change money 10 split the same way. Both are listed in the order SC1, SC2,
            // SC0.
            bool ok = new FBelegeErstellen().BargeldbelegeErstellen(datum, 3, false, false, datum.AddDays(-7), datum, 0, false);

            Assert.True(ok);
            var beleg = Assert.Single(db.SavedBelege);
            Assert.Equal(new[] { 50m, 30m, 20m, 5m, 3m, 2m }, beleg.Positionen.Select(p => p.Einzelpreis));
            // The shares used are written back to netSMObjekte.
            Assert.Contains(db.Executed, x => x.Text.StartsWith("UPDATE netSMObjekte") && x.Text.Contains("AnteilSC0"));
            var erfassung = db.Executed.Single(x => x.Text.StartsWith("UPDATE netObjektTourenplanungFuellzettelErfassung SET BelID"));
            Assert.Equal(beleg.Handle, erfassung.Parameters["BelID"]);
            // The capture records the first position, the SC1 share, as BelPosIDASC1.
            Assert.Equal(beleg.Positionen[0].Handle, erfassung.Parameters["BelPosIDASC1"]);
            // A fill-slip source marks no money-count rows.
            Assert.DoesNotContain(db.Executed, x => x.Text.StartsWith("UPDATE netObjektGeldzaehlungBelege"));
        }

        /// <summary>
        /// A manual money count for O1 with everything in SC1 (share 1). Coins 20 plus notes 30
        /// give SummeGesamt 50. Belegnummer is "G" plus the ID, and there is no fill slip.
        /// </summary>
        private static object Zaehlung(int _ID, DateTime _Erfassung) => new
        {
            ID = _ID, Objektnummer = "O1", Objektkennung = "K1", AufteilungBargeldDynamisch = false, AnteilSC0 = 0m, AnteilSC1 = 1m, AnteilSC2 = 0m, Kto = "D100", KtoAdresse = 10, Adresse = 11,
            Befueller = "M1", Zaehlerstand = 100m, Erfassung = _Erfassung, SummeMuenzen = 20m, SummeJetons = 0m, SummeScheine = 30, SummeGesamt = 50m, FuellzettelID = (int?)null,
            Belegnummer = "G" + _ID, Datenquelle = "MANUELL", Wechselgeld = (decimal?)null, WechselgeldAusBargeld = (bool?)null, Testgeld = (decimal?)null, TestgeldAusBargeld = (bool?)null,
            Pfandgeld = (decimal?)null, PfandgeldAusBargeld = (bool?)null
        };

        [Fact]
        public void Bargeldbelege_aus_Geldzaehlungen_je_Periode()
        {
            var db = TourenuebersichtTests.Start();
            var datum = new DateTime(2026, 3, 10);
            // every netGrundlagen entry reads "2": amounts from the counting machine, article "2"
            db.AddRows("netGrundlagen", new { Wert = "2" });
            // Count 7 on the date and count 8 one month earlier, both inside the two-month range
            // passed below.
            db.AddRows("FROM netObjektGeldzaehlungBelege b", Zaehlung(7, datum), Zaehlung(8, datum.AddMonths(-1)));

            // One document per count gives two documents, each with a single position of 50. The
            // counts are marked in the order 7, 8, and count 8 points at the second document's
            // first position. Fill-slip captures stay untouched.
            Assert.True(new FBelegeErstellen().BargeldbelegeErstellen(datum, 3, true, false, datum.AddMonths(-2), datum, 0, false));

            Assert.Equal(2, db.SavedBelege.Count);
            var zaehlungen = db.Executed.Where(x => x.Text.StartsWith("UPDATE netObjektGeldzaehlungBelege")).ToList();
            Assert.Equal(new object[] { 7, 8 }, zaehlungen.Select(x => x.Parameters["ID"]));
            Assert.Equal(db.SavedBelege[1].Positionen[0].Handle, zaehlungen[1].Parameters["BelPosIDASC1"]);
            Assert.Equal(50m, db.SavedBelege[0].Positionen.Single().Einzelpreis);
            Assert.DoesNotContain(db.Executed, x => x.Text.StartsWith("UPDATE netObjektTourenplanungFuellzettelErfassung SET BelID"));
        }

        /// <summary>
        /// Registers machine O1 with filler M7 and token 1 worth 0.5. SetObjekt and the count
        /// loading need this row.
        /// </summary>
        private static void Automat(StandInDatabase _Db)
        {
            _Db.AddRows("WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant", new
            {
                Objektnummer = "O1", Objektkennung = "K1", Bezeichnung = "Automat", Standort = "Flur", Besuchsdauer = (int?)null, Jeton01Wert = 0.5m, Jeton02Wert = (decimal?)null, ZaehlerVersion = 1,
                Befueller = "M7", BefuellerMatchcode = "Meier", Ranking = (int?)null, Artikelnummer = (string)null, ArtikelMatchcode = (string)null, KundeId = "D1", KundeMatchcode = "Kunde",
                KundeFarbe = (string)null, ErsteTour = "T1", KategorieKuerzel = (string)null, AdresseId = 1, AdresseMatchcode = "A", AdresseName1 = "N", AdresseName2 = (string)null, Lieferstrasse = "S",
                LieferPLZ = "1", Lieferort = "O", Lieferland = "D", AdresseLatitude = (double?)null, AdresseLongitude = (double?)null, Mitarbeiter = "M7", FuellrhythmusAlleWochen = (short?)null, FuellrhythmusJeTage = (short?)null
            });
        }

        [Fact]
        public void Geldzaehlung_mit_Zaehlerstand_gespeichert()
        {
            var db = TourenuebersichtTests.Start();
            Automat(db);
            // Counter 3 of O1, version 2, with last reading 100.
            db.AddRows("JOIN netSMObjekteZaehler oz ON oz.Objektnummer=o.Objektnummer", new { ZaehlerID = 3, Bezeichnung1 = "Haupt", NKS = (short)0, ZaehlerVersion = 2, LZSStand = 100m, LZSDatum = new DateTime(2026, 1, 1), LZSZaehlerVersion = 2 });
            // The identity query answers 42, which the count insert must carry as ZaehlerstandID.
            db.AddRows("SELECT CAST(SCOPE_IDENTITY() AS int) AS ID", new { ID = 42 });
            var vm = new vmGeldzaehlungErfassung();
            vm.SetObjekt("O1");
            // Selects the machine's only counter.
            vm.ZaehlerID = vm.SelectedObjektZaehler.ZaehlerID.Value;
            vm.Zaehlerstand = 150m;
            vm.SummeMuenzen = 20m;
            vm.SummeScheine = 30;

            // The save inserts reading 150 for counter 3 in version 2, then the count with
            // SummeGesamt 50 (20 coins plus 30 notes). The filler M7 is taken from the machine,
            // and the last command is not rolled back.
            TAppCore.DBLayer.SaveGeldZaehlungErfassung(vm);

            Assert.Equal("M7", vm.Befueller);
            var stand = db.Executed.Single(x => x.Text.Contains("INSERT INTO netSMObjekteZaehlerStaende"));
            Assert.Equal((3, 150m, 2), ((int)stand.Parameters["ZaehlerID"], (decimal)stand.Parameters["Stand"], (int)stand.Parameters["ZaehlerVersion"]));
            var beleg = db.Executed.Single(x => x.Text.Contains("INSERT INTO netObjektGeldzaehlungBelege"));
            Assert.Equal((42, 50m, "M7"), ((int)beleg.Parameters["ZaehlerstandID"], (decimal)beleg.Parameters["SummeGesamt"], (string)beleg.Parameters["Befueller"]));
            Assert.False(db.Executed.Last().RolledBack);
        }

        [Fact]
        public void Geaenderte_Geldzaehlung_schreibt_Summen_und_Kurs_der_Fremdwaehrung()
        {
            var db = TourenuebersichtTests.Start();
            Automat(db);
            // No counters for O1, so the update below writes no reading.
            db.AddRows("JOIN netSMObjekteZaehler oz ON oz.Objektnummer=o.Objektnummer");
            // Adds CHF at rate 0.5 to the mandant's currencies.
            zenlera.Vending.Core.AppCore.Mandant.WaehrungsManager.Add(new Sagede.OfficeLine.Engine.Waehrung("CHF", 0.5));
            // Stored count 8 in CHF with 30 in notes and 20 in coins.
            db.AddRows("FROM netObjektGeldzaehlungBelege gb", new
            {
                ID = 8, Objektnummer = "O1", Stand = (decimal?)null, ZaehlerID = (int?)null, ZaehlerVersion = (int?)null, AnzahlTest = (decimal?)null, ZaehlerstandID = (int?)null,
                Erfassung = new DateTime(2026, 3, 2), SummeScheine = 30, SummeMuenzen = 20m, Befueller = "M7", Jeton01 = 0, Jeton02 = 0, AbgeschlossenAm = (DateTime?)null, Kto = "D1",
                SummeBargeldlos = 0m, SummeRechnung = 0m, SummeZuschuss = 0m, SummeRueckverguetung = 0m, WKz = "CHF", Kontrollzettelnummer = "K7"
            });
            var vm = new vmGeldzaehlungErfassung();
            vm.SetGeldzaehlung(TAppCore.DBLayer.GetGeldZaehlung(8));
            // Raising the notes to 40 gives SummeGesamt 60. At rate 0.5 the EW amount is 60 / 0.5
            // = 120. The rate is written as WKzKursFw, and Kontrollzettelnummer K7 is kept.
            vm.SummeScheine = 40;

            TAppCore.DBLayer.SaveGeldZaehlungErfassung(vm);

            var update = db.Executed.Single(x => x.Text.Contains("UPDATE netObjektGeldzaehlungBelege"));
            Assert.Equal((8, 60m, 0.5, 120m, "K7"), ((int)update.Parameters["ID"], (decimal)update.Parameters["SummeGesamt"], (double)update.Parameters["WKzKursFw"],
                (decimal)update.Parameters["SummeGesamtEW"], (string)update.Parameters["Kontrollzettelnummer"]));
            Assert.Contains("WKzKursFw=@WKzKursFw", update.Text);
            Assert.DoesNotContain(db.Executed, x => x.Text.Contains("netSMObjekteZaehlerStaende") && !x.IsQuery);
        }

        [Fact]
        public void Preisgruppen_ergeben_Bargeld_und_Differenz()
        {
            var db = TourenuebersichtTests.Start();
            // Filler M1 for fill slip 5.
            db.AddRows("SELECT Befueller FROM netObjektTourenplanungFuellzettel", new { Befueller = "M1" });
            // A1 and A2 at 1.50, A3 at 2.00, with capacities 10, 8 and 5.
            db.AddRows("FROM netObjektTourenplanungFuellzettelArtikel fa",
                new { FuellzettelID = 5, Reihenfolge = 1, ArtikelnummerElement = "A1", AnwahlBehaelter = "11", Bezeichnung = "Cola", Einzelpreis = 1.5m, Kapazitaet = 10m, UmrechnungsfaktorVK = 1m, Verkaufsmengeneinheit = "Stk" },
                new { FuellzettelID = 5, Reihenfolge = 2, ArtikelnummerElement = "A2", AnwahlBehaelter = "12", Bezeichnung = "Wasser", Einzelpreis = 1.5m, Kapazitaet = 8m, UmrechnungsfaktorVK = 1m, Verkaufsmengeneinheit = "Stk" },
                new { FuellzettelID = 5, Reihenfolge = 3, ArtikelnummerElement = "A3", AnwahlBehaelter = "13", Bezeichnung = "Riegel", Einzelpreis = 2m, Kapazitaet = 5m, UmrechnungsfaktorVK = 1m, Verkaufsmengeneinheit = "Stk" });
            // The new capture's ID is 9, which every group insert must reuse.
            db.AddRows("SELECT CAST(SCOPE_IDENTITY() AS int) AS ID", new { ID = 9 });
            // SetFuellzettelID asks through a WPF MessageBox, so the rows are grouped here as it does: by price
            var artikel = TAppCore.DBLayer.GetFuellzettelArtikel(5);
            var vm = new vmFuellzettelErfassungPG { Befueller = TAppCore.DBLayer.GetFuellzettelBefueller(5) };
            // Group 1.50 holds A1 and A2 with a capacity of 18 and 6 returned. Group 2.00 holds A3
            // with a capacity of 5 and 5 returned.
            vm.Preisgruppen.Add(new vmFuellzettelErfassungPGZeile(1.5m, artikel.Take(2).ToList(), null) { MengeZurueck = 6m });
            vm.Preisgruppen.Add(new vmFuellzettelErfassungPGZeile(2m, artikel.Skip(2).ToList(), null) { MengeZurueck = 5m });
            vm.BargeldEntnommen = 17m;
            // Sold is capacity minus returned: 18 - 6 = 12 at 1.50 gives 18, and 5 - 5 = 0 at 2.00
            // gives 0. BargeldBerechnet is therefore 18, and the difference to the 17 taken is 1.
            // Each group becomes one selection row, with Menge 12 and 0.
            TAppCore.DBLayer.SaveErfassungPG(vm);

            Assert.Equal(("M1", 18m, 1m), (vm.Befueller, vm.BargeldBerechnet, vm.BargeldDifferenz));
            var erfassung = db.Executed.Single(x => x.Text.Contains("'Preisgruppen-Erfassung'"));
            Assert.Equal((17m, 18m), ((decimal)erfassung.Parameters["GeldEntnommen"], (decimal)erfassung.Parameters["GeldGezaehlt"]));
            var gruppen = db.Executed.Where(x => x.Text.Contains("INSERT INTO netObjektTourenplanungFuellzettelErfassungAnwahl")).ToList();
            Assert.Equal(new object[] { 12m, 0m }, gruppen.Select(x => x.Parameters["Menge"]));
            Assert.All(gruppen, x => Assert.Equal(9, x.Parameters["ErfassungID"]));
        }

        [Fact]
        public void Erfassung_eines_Fuellzettels_gespeichert_und_gelesen()
        {
            var db = TourenuebersichtTests.Start();
            var tag = new DateTime(2026, 3, 2);
            // The identity query answers 77 as the new capture ID.
            db.AddRows("SELECT CAST(SCOPE_IDENTITY() AS int) AS ErfassungID", new { ErfassungID = 77 });
            var erfassung = new vmErfassung(5, tag.AddHours(8), "M1") { GeldEntnommen = 12.5m };
            // Key and value for A1 in container 11, with factor 6 and quantity 2.
            var key = new vmFuellzettel.AnwahlBehaelterKey(1, "A1", "11", false, 6m);
            erfassung.ErfassungAnwahl = new System.Collections.Generic.Dictionary<vmFuellzettel.AnwahlBehaelterKey, vmErfassungAnwahl> { { key, new vmErfassungAnwahl(1, "A1", "11", false, 2m, null, 6m) } };

            // The save writes 77 back to erfassung.ErfassungID. It inserts the selection with
            // MengeBasis 12 = 2 × 6, dated on the day tag without the added hours.
            TAppCore.DBLayer.SaveFuellzettelErfassung(erfassung);
            // Rows registered after the save answer the reading back.
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassung WHERE FuellzettelID=@FuellzettelID", new
            {
                ErfassungID = 77, FuellzettelID = 5, Datum = tag, IstInventur = false, Befueller = "M1", Bemerkung = (string)null, Wechselgeld = (decimal?)null, WechselgeldAusBargeld = false,
                Testgeld = (decimal?)null, TestgeldAusBargeld = false, Pfandgeld = (decimal?)null, PfandgeldAusBargeld = false, GeldEntnommen = 12.5m, AnzahlJeton01 = (decimal?)null, AnzahlJeton02 = (decimal?)null,
                SummeEntnahme = 12.5m, GeldGezaehlt = (decimal?)null, KontrolleJeton01 = (decimal?)null, KontrolleJeton02 = (decimal?)null, SummeKontrolle = (decimal?)null, AngelegtVon = "Tester",
                AngelegtAm = tag, GeaendertVon = (string)null, GeaendertAm = (DateTime?)null, Jeton01Wert = (decimal?)null, Jeton02Wert = (decimal?)null, IstErfassung = true, AbgeschlossenAm = (DateTime?)null, AbgeschlossenVon = (string)null
            });
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassungAnwahl fea", new { Reihenfolge = 1, ArtikelnummerElement = "A1", AnwahlBehaelter = "11", IstBehaelter = false, Menge = 2m, MengeBasis = 12m, MengeRueck = (decimal?)null, MengeBasisRueck = (decimal?)null, UmrechnungsfaktorVK = 6m, tmpSortKey = (int?)null });
            // Reads slip 5 for the day; MengeBasis 12 comes back as MengeBasisHin.
            var gelesen = TAppCore.DBLayer.GetErfassung(5, tag);

            Assert.Equal(77, erfassung.ErfassungID);
            var anwahl = db.Executed.Single(x => x.Text.StartsWith("INSERT INTO netObjektTourenplanungFuellzettelErfassungAnwahl"));
            Assert.Equal((77, 2m, 12m, tag), ((int)anwahl.Parameters["ErfassungID"], (decimal)anwahl.Parameters["Menge"], (decimal)anwahl.Parameters["MengeBasis"], (DateTime)anwahl.Parameters["Datum"]));
            Assert.Equal((77, 12.5m), (gelesen.ErfassungID.Value, gelesen.GeldEntnommen.Value));
            Assert.Equal(12m, Assert.Single(gelesen.ErfassungAnwahl.Values).MengeBasisHin);
        }
    }
}
