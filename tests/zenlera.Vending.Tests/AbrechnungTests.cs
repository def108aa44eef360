/*
 * Meter-reading billing (src/Abrechnung): the billing run over the data stand-in and the rules it rests on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.Tools;
using Xunit;
using zenlera.Vending.Abrechnung;
using zenlera.Vending.Abrechnung.Models;
using zenlera.Vending.Core;

namespace zenlera.Vending.Tests
{
    public class AbrechnungTests
    {
        private readonly StandInDatabase db = new StandInDatabase();

        /// <summary>
        /// AppCore.Mandant is static, so each test reassigns it to its own database. The settings
        /// rows go in next, so every test has the document mark and the three article numbers.
        /// </summary>
        public AbrechnungTests()
        {
            AppCore.Mandant = new Mandant(1, db);
            Grundlagen(db);
        }

        /// <summary>
        /// These are the settings answered for the netGrundlagen query: document mark VFR and
        /// article numbers Z, R and S. The first billing test expects VFR as the document's
        /// Kennzeichen and Z on the subsidy position.
        /// </summary>
        internal static void Grundlagen(StandInDatabase db) => db.AddRows("FROM netGrundlagen WHERE AddIn=@AddIn",
            new { Eigenschaft = "Belegkennzeichen", Wert = "VFR" }, new { Eigenschaft = "ArtikelZuschuss", Wert = "Z" },
            new { Eigenschaft = "ArtikelRueckverguetung", Wert = "R" }, new { Eigenschaft = "ArtikelSonstiges", Wert = "S" });

        /// <summary>
        /// This is a machine row for the netSMObjekte query. Rechnungsempfaenger is set to the
        /// account, so grouping by invoice recipient splits the machines the same way as their
        /// accounts. Adresse is what the ProLieferadresse test groups by.
        /// </summary>
        internal static object Automat(string objektnummer, string kto, int adresse, short preiskennzeichen = 0) => new
        {
            Objektnummer = objektnummer, Objektkennung = "K" + objektnummer, Bezeichnung = "Automat " + objektnummer, Kto = kto, Adresse = adresse,
            Standort = (string)null, Befueller = (string)null, KundeMatchcode = "Kunde", PreiskennzeichenZaehlerAbrechnung = preiskennzeichen, Rechnungsempfaenger = kto
        };

        /// <summary>
        /// The reading is 1500 against a last reading of 1200, with 5 test sales at unit price 2,
        /// so the billed quantity is 1500 − 1200 − 5 = 295. Only the subsidy and the refund
        /// percentage vary between tests; the other surcharges are null.
        /// </summary>
        internal static object Stand(int id, decimal? zuschuss, decimal? rueckProzent) => new Dictionary<string, object>
        {
            ["ID"] = id, ["ZaehlerID"] = 1, ["ZaehlerVersion"] = 1, ["Datum"] = new DateTime(2024, 1, 31), ["Stand"] = 1500m, ["AnzahlTest"] = 5m,
            ["LetzterStand"] = 1200m, ["DatumLetzterStand"] = new DateTime(2023, 12, 31), ["Einzelpreis"] = 2m, ["Zuschuss"] = zuschuss, ["ZuschussProzent"] = null,
            ["Rueckverguetung"] = null, ["RueckverguetungProzent"] = rueckProzent, ["Sonstiges"] = null, ["SonstigesProzent"] = null,
            ["Steuerklasse"] = (short)1, ["NKS"] = (short)0, ["Bezeichnung1"] = "Zähler"
        };

        [Fact]
        public void Abrechnen_ErstelltBelegMitPositionenUndMarkiertZaehlerstaende()
        {
            db.AddRows("FROM netSMObjekte o", Automat("A1", "D1", 10, -1));
            db.AddRows("FROM netSMObjekteZaehlerStaende zs", Stand(7, 0.5m, 10m));

            var abr = new Zaehlerstandsabrechnung { Belegdatum = new DateTime(2024, 2, 1), ZwischensummenBilden = true };
            Assert.True(abr.Abrechnen(Zaehlerstandsabrechnung.Zusammenfassung.ProAutomat, 3, false));

            var beleg = db.SavedBelege.Single();
            Assert.Equal("VFR", beleg.Kennzeichen);
            Assert.Equal("D1", beleg.A0Konto);
            Assert.Equal(10, beleg.A1AdressNummer);
            // The machine's price mark −1 is expected on the document.
            Assert.Equal((short)-1, beleg.Preiskennzeichen);
            // The positions are a heading, subsidy, refund and a subtotal, the last because
            // ZwischensummenBilden is set. The null Sonstiges gives no position.
            Assert.Equal(new[] { Positionstyp.Überschrift, Positionstyp.Artikel, Positionstyp.Artikel, Positionstyp.Zwischensumme },
                beleg.Positionen.Select(p => p.Positionstyp).ToArray());
            var zuschuss = beleg.Positionen[1];
            Assert.Equal("Z", zuschuss.Artikelnummer);
            Assert.Equal(295m, zuschuss.Menge);
            Assert.Equal(0.5m, zuschuss.Einzelpreis);
            Assert.Equal((short)1, zuschuss.Steuerklasse);
            // The refund is 10 % of the unit price 2, which gives 0.2.
            Assert.Equal(0.2m, beleg.Positionen[2].Einzelpreis);

            // Reading 7 gets the handles of the positions it was billed on. The missing Sonstiges
            // position leaves its column null.
            var update = db.Executed.Single(c => c.Text.StartsWith("UPDATE netSMObjekteZaehlerStaende"));
            Assert.Equal(zuschuss.Handle, update.Parameters["BelPosIDZuschuss"]);
            Assert.Equal(beleg.Positionen[2].Handle, update.Parameters["BelPosIDRueckverguetung"]);
            Assert.Null(update.Parameters["BelPosIDSonstiges"]);
            Assert.Equal(7, update.Parameters["ID"]);
            // The last argument of Abrechnen is false here, so no batch-print entry is expected.
            Assert.DoesNotContain(db.Executed, c => c.Text.Contains("KHKDruckbelegeKennzeichen"));
        }

        [Fact]
        public void Abrechnen_ProRechnungsempfaenger_EinBelegFuerMehrereAutomaten()
        {
            // D1 holds two machines and D2 one. One document per recipient is expected, in the
            // order D1, D2, with a heading for each machine in D1's document.
            db.AddRows("FROM netSMObjekte o", Automat("A1", "D1", 10), Automat("A2", "D1", 11), Automat("A3", "D2", 12));
            db.AddRows("FROM netSMObjekteZaehlerStaende zs", Stand(7, 1m, null));

            new Zaehlerstandsabrechnung().Abrechnen(Zaehlerstandsabrechnung.Zusammenfassung.ProRechnungsempfaenger, 3, false);

            Assert.Equal(new[] { "D1", "D2" }, db.SavedBelege.Select(b => b.A0Konto).ToArray());
            Assert.Equal(2, db.SavedBelege[0].Positionen.Count(p => p.Positionstyp == Positionstyp.Überschrift));
            // ZwischensummenBilden is left unset here, and no subtotal is expected.
            Assert.DoesNotContain(db.SavedBelege[0].Positionen, p => p.Positionstyp == Positionstyp.Zwischensumme);
        }

        [Fact]
        public void Abrechnen_ProLieferadresse_TrenntAdressen()
        {
            // All three machines are on account D1 but at addresses 10, 10 and 11, so billing per
            // delivery address gives two documents.
            db.AddRows("FROM netSMObjekte o", Automat("A1", "D1", 10), Automat("A2", "D1", 10), Automat("A3", "D1", 11));
            db.AddRows("FROM netSMObjekteZaehlerStaende zs", Stand(7, 1m, null));

            new Zaehlerstandsabrechnung().Abrechnen(Zaehlerstandsabrechnung.Zusammenfassung.ProLieferadresse, 3, false);

            Assert.Equal(new[] { 10, 11 }, db.SavedBelege.Select(b => b.A1AdressNummer).ToArray());
        }

        [Fact]
        public void Abrechnen_AutomatOhneZaehlerstaende_KeinBeleg()
        {
            db.AddRows("FROM netSMObjekte o", Automat("A1", "D1", 10));

            // A machine without readings is not a failure: the run returns true and saves nothing.
            Assert.True(new Zaehlerstandsabrechnung().Abrechnen(Zaehlerstandsabrechnung.Zusammenfassung.ProAutomat, 3, false));
            Assert.Empty(db.SavedBelege);
        }

        [Fact]
        public void Abrechnen_FehlerBeimBeleg_SchreibtProtokollUndRolltZurueck()
        {
            db.AddRows("FROM netSMObjekte o", Automat("A1", "D1", 10));
            db.AddRows("FROM netSMObjekteZaehlerStaende zs", Stand(7, 1m, null));
            // The settings are added again, now with no subsidy article, and the test expects the
            // run to fail because of it.
            db.AddRows("FROM netGrundlagen WHERE AddIn=@AddIn",
                new { Eigenschaft = "Belegkennzeichen", Wert = "VFR" }, new { Eigenschaft = "ArtikelZuschuss", Wert = (string)null },
                new { Eigenschaft = "ArtikelRueckverguetung", Wert = "R" }, new { Eigenschaft = "ArtikelSonstiges", Wert = "S" });

            // A failed document makes the run return false and saves nothing. The failure goes to
            // a protocol row whose Text1 is account/machine number and whose type is the 3 passed
            // as the second argument.
            Assert.False(new Zaehlerstandsabrechnung().Abrechnen(Zaehlerstandsabrechnung.Zusammenfassung.ProAutomat, 3, false));

            Assert.Empty(db.SavedBelege);
            var protokoll = db.Executed.Single(c => c.Text.StartsWith("INSERT INTO tKHKProtokoll"));
            Assert.Equal("D1/A1", protokoll.Parameters["Text1"]);
            Assert.Equal(3, protokoll.Parameters["ProtokollTyp"]);
        }

        [Fact]
        public void Abrechnen_Stapeldruck_NimmtBelegInDruckprozessAuf()
        {
            db.AddRows("FROM netSMObjekte o", Automat("A1", "D1", 10));
            db.AddRows("FROM netSMObjekteZaehlerStaende zs", Stand(7, 1m, null));

            // With the last argument true, the document joins batch print 4: the insert carries 4
            // as DruckprozessTAN and the saved document's handle as BelID.
            new Zaehlerstandsabrechnung { StapeldruckDruckprozess = 4 }.Abrechnen(Zaehlerstandsabrechnung.Zusammenfassung.ProAutomat, 3, true);

            var insert = db.Executed.Single(c => c.Text.StartsWith("INSERT INTO KHKDruckbelegeKennzeichen"));
            Assert.Equal(4, insert.Parameters["DruckprozessTAN"]);
            Assert.Equal(db.SavedBelege.Single().Handle, insert.Parameters["BelID"]);
        }

        [Fact]
        public void Zaehlerstand_Menge_IstDifferenzOhneTestverkaeufe()
        {
            Assert.Equal(295m, new Zaehlerstand { Stand = 1500, LetzterStand = 1200, AnzahlTest = 5, NKS = 0 }.Menge);
            // With only Stand set, the quantity is 0, not 1500.
            Assert.Equal(0m, new Zaehlerstand { Stand = 1500 }.Menge);
        }

        [Fact]
        public void Automat_LetzterStandNurVomSelbenZaehler()
        {
            db.AddRows("FROM netSMObjekte o", Automat("A1", "D1", 10));
            // Only the SQL text is checked. The last reading must come from the same meter and
            // meter version with a lower Stand, and the date limit is before the day after @Datum,
            // so a reading at any time on 31 January still counts.
            AppCore.DBLayerAT.GetAbrechnungAutomaten(new Zaehlerstandsabrechnung { Datum = new DateTime(2024, 1, 31) });
            var select = db.Executed.Single(c => c.Text.Contains("FROM netSMObjekteZaehlerStaende zs"));
            Assert.Contains("AND ZaehlerID=zs.ZaehlerID AND ZaehlerVersion=zs.ZaehlerVersion AND Stand < zs.Stand", select.Text);
            Assert.Contains("AND zs.Datum < DATEADD(DAY, 1, @Datum)", select.Text);
        }

        [Fact]
        public void MaxMin_GleicheStaende_MaxLetzterMinErster()
        {
            var a = new Zaehlerstand { ID = 1, Stand = 5 };
            var b = new Zaehlerstand { ID = 2, Stand = 5 };
            // For readings with equal Stand, Max gives the later one in the sequence and Min the
            // earlier one, and Max of an empty array gives null.
            Assert.Same(b, new[] { a, b }.Max());
            Assert.Same(a, new[] { a, b }.Min());
            Assert.Null(new Zaehlerstand[0].Max());
        }
    }
}
