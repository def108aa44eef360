/*
 * Macros, app-library functions and the business process of src/RealTimeData, run through the host drivers over the data
 * stand-in. EKBelegPositionFunctions, VKBelegFunctions and the dialog branches of VertragFunctions open WPF windows and
 * are not run here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.Shared.RealTimeData.Common;
using Xunit;
using zenlera.Vending.Core;
using zenlera.Vending.RealTimeData.Macros.Zaehlerstandsabrechnung;

namespace zenlera.Vending.Tests
{
    public class RealTimeDataTests
    {
        private readonly StandInDatabase db = new StandInDatabase();
        private readonly Mandant m;

        public RealTimeDataTests()
        {
            // AppCore.Mandant is cleared here so that tests asserting Assert.Same(m,
            // AppCore.Mandant) prove the macro set it itself.
            m = new Mandant(1, db);
            AppCore.Mandant = null;
        }

        /// <summary>
        /// Values are passed as strings, the way the macros read them. Entries with null give the
        /// macro the output fields that the asserts later read back from the same object through
        /// TryGetItem.
        /// </summary>
        private static NamedParameters Params(params (string, string)[] values)
        {
            var p = new NamedParameters();
            foreach (var v in values) p.Add(v.Item1, v.Item2);
            return p;
        }

        /// <summary>
        /// HostInit binds the macro to the mandant before HostRun. Results come back as changes to
        /// the passed parameters plus the cancel flag and message, so callers keep p and ignore the
        /// return value.
        /// </summary>
        private NamedParameters Run(Sagede.OfficeLine.Shared.RealTimeData.MacroProcess.MacroProcessBase macro, NamedParameters p, out bool cancel, out string message)
        {
            macro.HostInit(m);
            return macro.HostRun(p, out cancel, out message);
        }

        [Fact]
        public void Tools_GetErstesLetztesDatum_GibtErstenUndLetztenTagDesMonats()
        {
            // 2024 is a leap year, so 15 February yields 1 February and 29 February.
            var p = Params(("_Action", "GetErstesLetztesDatum"), ("_Datum", "2024-02-15"), ("_DatumVon", null), ("_DatumBis", null));
            Run(new RealTimeData.Macros.Allgemein.Tools(), p, out bool cancel, out _);
            Assert.False(cancel);
            Assert.Equal(new DateTime(2024, 2, 1), p.TryGetItem("_DatumVon").GetDateTime());
            Assert.Equal(new DateTime(2024, 2, 29), p.TryGetItem("_DatumBis").GetDateTime());
        }

        [Fact]
        public void Tools_UnbekannteAktion_BrichtMitNotImplementedAb()
        {
            // An unknown action cancels, and the message starts with the exception's type name, so
            // it carries the exception text rather than a custom message.
            Run(new RealTimeData.Macros.Allgemein.Tools(), Params(("_Action", "X")), out bool cancel, out string message);
            Assert.True(cancel);
            Assert.StartsWith("System.NotImplementedException", message);
        }

        [Fact]
        public void AnwahlAfterUpdate_BehaelterTyp_SetztKapazitaet()
        {
            // The container type arrives as the string "5" and must reach the query as the integer
            // 5; the Groesse of 12 becomes the capacity.
            db.AddRows("FROM netSMObjekteBehaelterTypen WHERE ID=@ID", new { Groesse = 12m });
            var p = Params(("_Field", "BehaelterTyp"), ("BehaelterTyp", "5"), ("_Kapazitaet", null));
            Run(new RealTimeData.Macros.Automatenstamm.AutomatFuellartikelAnwahlAfterUpdate(), p, out bool cancel, out _);
            Assert.False(cancel);
            Assert.Equal(12m, p.TryGetItem("_Kapazitaet").GetDecimal());
            Assert.Equal(5, db.Executed.Single().Parameters["ID"]);
        }

        [Fact]
        public void AutomatFunctions_AlleAnwahlenLoeschen_LoeschtAnwahlenDesAutomaten()
        {
            // The Mandant parameter is expected as short 1, taken from the mandant created with
            // number 1 in the constructor.
            Run(new RealTimeData.Macros.Automatenstamm.AutomatFunctions(), Params(("_Function", "AlleAnwahlenLoeschen"), ("Objektnummer", "A1")), out bool cancel, out _);
            Assert.False(cancel);
            var cmd = db.Executed.Single();
            Assert.StartsWith("DELETE FROM netSMObjekteFuellartikelAnwahl", cmd.Text);
            Assert.Equal("A1", cmd.Parameters["Objektnummer"]);
            Assert.Equal((short)1, cmd.Parameters["Mandant"]);
        }

        [Fact]
        public void AutomatAfterUpdate_AnteileErgebenEins_DoppelteKennungBrichtAb()
        {
            // Editing AnteilSC2 with SC0 at 0.7 and SC1 null sets SC2 to 1 - 0.7 - 0 = 0.3, with
            // null counted as 0 and written back as 0, so the shares add up to 1.
            var p = Params(("_Field", "AnteilSC2"), ("AnteilSC0", "0.7"), ("AnteilSC1", null), ("AnteilSC2", "0.5"));
            Run(new RealTimeData.Macros.Automatenstamm.AutomatAfterUpdate(), p, out bool cancel, out _);
            Assert.False(cancel);
            Assert.Equal(0.3m, p.TryGetItem("AnteilSC2").GetDecimal());
            Assert.Equal(0m, p.TryGetItem("AnteilSC1").GetDecimal());

            db.AddRows("FROM netSMObjekte WHERE", new { Objektnummer = "A7" });
            // With Objektnummer null, as for a new machine, the duplicate check must still run.
            // Its SQL therefore has an IS NULL branch, and the found machine A7 is named in the
            // message.
            Run(new RealTimeData.Macros.Automatenstamm.AutomatAfterUpdate(), Params(("_Field", "Objektkennung"), ("Objektnummer", null), ("Objektkennung", "K1")), out cancel, out string message);
            Assert.True(cancel);
            Assert.Equal("Die Kennung wird schon bei Automat A7 verwendet!", message);
            Assert.Contains("@Objektnummer IS NULL OR", db.Executed.Single().Text);
        }

        [Fact]
        public void AutomatBeforeDelete_MitGeldzaehlungen_BrichtAb()
        {
            // Any row in the money-count table blocks deletion; two commands run before the macro
            // cancels.
            db.AddRows("FROM netObjektGeldzaehlungBelege", new { X = 1 });
            Run(new RealTimeData.Macros.Automatenstamm.AutomatBeforeDelete(), Params(("Objektnummer", "A1")), out bool cancel, out string message);
            Assert.True(cancel);
            Assert.StartsWith("Auf diesen Automat wurden bereits Geldzählungen erfasst.", message);
            Assert.Equal(2, db.Executed.Count);
        }

        [Fact]
        public void AutomatZaehlerBeforeDelete_InAbrechnungVerwendet_BrichtMitVereinbarungAb()
        {
            // The ZaehlerID "3" is passed to the query as an integer, and the agreement 42 that
            // uses the counter appears in the message.
            db.AddRows("FROM netVereinbarungenAbrechnung", new { Vereinbarung = 42 });
            Run(new RealTimeData.Macros.Automatenstamm.AutomatZaehlerBeforeDelete(), Params(("Objektnummer", "A1"), ("ZaehlerID", "3")), out bool cancel, out string message);
            Assert.True(cancel);
            Assert.StartsWith("Dieser Zähler wird in einer Abrechnung von der Vereinbarung 42 verwendet.", message);
            Assert.Equal(3, db.Executed.Single().Parameters["ZaehlerID"]);
        }

        [Fact]
        public void AutomatWKVBeforeSave_DatumszaehlerOhneBeginn_BrichtAb()
        {
            var macro = new RealTimeData.Macros.Automatenstamm.AutomatWKVBeforeSave();
            // This HostInit overload takes the current record's values. A date counter with an
            // interval but a null start date must cancel the save.
            macro.HostInit(m, new Dictionary<string, object> { ["ZaehlerIDDatum"] = 3, ["IntervallDatum"] = 2m, ["StartBeiDatum"] = null });
            macro.HostRun(new NamedParameters(), out bool cancel, out string message);
            Assert.True(cancel);
            Assert.Equal("Das Feld \"Beginn (Datum)\" muss gefüllt sein!", message);
        }

        [Fact]
        public void AutomatWKVAfterUpdate_Jahresintervall_MultipliziertMitZaehlerIntervall()
        {
            db.AddRows("SELECT GETDATE()", new { Datum = new DateTime(2024, 5, 1) });
            db.AddRows("FROM netSMZaehler WHERE", new { IntervallTyp = "y", Intervall = (short)2 });
            var p = Params(("_Field", "IntervallDatum"), ("ZaehlerIDDatum", "3"), ("IntervallDatum", "3"), ("StartBeiDatum", "2024-01-15"),
                ("LetzteAktionDatum", null), ("NaechsteAktionDatum", null), ("AktuellerStandDatum", null));
            // The server date 1 May 2024 becomes AktuellerStandDatum. Counter type "y" with
            // Intervall 2 and a field interval of 3 gives 3 × 2 = 6 years, so 15 January 2024
            // becomes 15 January 2030.
            Run(new RealTimeData.Macros.Automatenstamm.AutomatWKVAfterUpdate(), p, out bool cancel, out string message);
            Assert.False(cancel, message);
            Assert.Equal(new DateTime(2024, 5, 1), p.TryGetItem("AktuellerStandDatum").GetDateTime());
            Assert.Equal(new DateTime(2030, 1, 15), p.TryGetItem("NaechsteAktionDatum").GetDateTime());
        }

        [Fact]
        public void AutomatFuellartikelAfterUpdate_Artikel_FuelltArtikeldatenUndEKBrutto()
        {
            db.AddRows("FROM KHKArtikel a JOIN KHKArtikelVarianten v", new { Matchcode = "COLA", Bezeichnung1 = "Cola", Bezeichnung2 = "0,5 l", Basismengeneinheit = "Stk",
                DezimalstellenBasis = (short)0, Steuersatz = 19m, HatRezeptur = 0, LetzterEK = 1m, MittlererEK = 0.9m, KalkulatorischerEK = 0.8m, ArtikelgruppeBezeichnung = "Getränke" });
            db.AddRows("END AS SummeEK", new { SummeEK = 1m });
            var p = Params(("_Field", "Artikelnummer"), ("Artikelnummer", "ART"), ("_ArtikelMatchcode", null), ("_ArtikelBezeichnung", null), ("_ArtikelBezeichnung2", null),
                ("_Artikelgruppe", null), ("_HatRezeptur", null), ("_ME", null), ("_NKS", null), ("_SummeEKBrutto", null), ("_LEK", null), ("_MEK", null), ("_KEK", null),
                ("_Preis1", null), ("_PreislisteID", null), ("_Kto", null));
            Run(new RealTimeData.Macros.Automatenstamm.AutomatFuellartikelAfterUpdate(), p, out bool cancel, out string message);
            Assert.False(cancel, message);
            Assert.Equal("Cola", p.TryGetItem("_ArtikelBezeichnung").Value);
            Assert.Equal("Getränke", p.TryGetItem("_Artikelgruppe").Value);
            Assert.False(p.TryGetItem("_HatRezeptur").GetBoolean());
            Assert.Equal(0.9m, p.TryGetItem("_MEK").GetDecimal());
            Assert.Equal(1.19m, p.TryGetItem("_SummeEKBrutto").GetDecimal());
            Assert.Null(p.TryGetItem("_Preis1").Value);
        }

        [Fact]
        public void AutomatFuellartikelBeforeSave_AnwahlPflichtOhneAnwahl_BrichtAb()
        {
            var macro = new RealTimeData.Macros.Automatenstamm.AutomatFuellartikelBeforeSave();
            // The extra dictionaries give an empty Anwahlen on the record and AnwahlenPflicht -1;
            // together these must stop the save.
            macro.HostInit(m, new Dictionary<string, object> { ["Anwahlen"] = "" }, null, new Dictionary<string, object> { ["AnwahlenPflicht"] = (short)-1 }, true);
            macro.HostRun(new NamedParameters(), out bool cancel, out string message);
            Assert.True(cancel);
            Assert.Equal("Bitte geben Sie min. eine Anwahl ein.", message);
        }

        [Fact]
        public void AusstattungAfterUpdate_Artikel_SetztBezeichnungUndGruppe()
        {
            db.AddRows("JOIN KHKArtikelgruppen ag", new { Artikelgruppe = "Getränke", Bezeichnung1 = "Cola" });
            var p = Params(("Artikelnummer", "ART"), ("_ArtikelBezeichnung", null), ("_Artikelgruppe", null));
            // One joined row supplies both the description and the group, and the lookup is keyed
            // by the article number passed in.
            Run(new RealTimeData.Macros.Automatenstamm.AutomatAusstattungAfterUpdate(), p, out bool cancel, out string message);
            Assert.False(cancel, message);
            Assert.Equal("Cola", p.TryGetItem("_ArtikelBezeichnung").Value);
            Assert.Equal("Getränke", p.TryGetItem("_Artikelgruppe").Value);
            Assert.Equal("ART", db.Executed.Single().Parameters["Artikelnummer"]);
        }

        [Fact]
        public void KundeFunctions_PreiseAktualisieren_SetztMandantFuerTools()
        {
            // FuellartikelPreisAktualisieren must set AppCore.Mandant to m, which was null before,
            // and must filter the filling-article query by Kto. Single with a predicate picks that
            // query out of the other commands.
            Run(new RealTimeData.Macros.Automatenstamm.KundeFunctions(), Params(("_Function", "FuellartikelPreisAktualisieren"), ("Kto", "D1")), out bool cancel, out string message);
            Assert.False(cancel, message);
            Assert.Same(m, AppCore.Mandant);
            Assert.Equal("D1", db.Executed.Single(c => c.Text.Contains("FROM netSMObjekteFuellartikel f")).Parameters["Kto"]);
        }

        [Fact]
        public void KundeFunctions_OhneKonto_BrichtAb()
        {
            // An empty Kto cancels, and the message names the missing field.
            Run(new RealTimeData.Macros.Automatenstamm.KundeFunctions(), Params(("_Function", "FuellartikelPreisAktualisieren"), ("Kto", "")), out bool cancel, out string message);
            Assert.True(cancel);
            Assert.Contains("Kto", message);
        }

        [Fact]
        public void VertragAfterUpdate_BesteuerungOE_SetztAbrechnungsgruppeOE()
        {
            db.AddRows("FROM KHKKontokorrent", new { Adresse = 12, Besteuerung = (short)4 });
            var p = Params(("_Field", "Kunde"), ("Kto", "D1"), ("_Adresse", null), ("_Abrechnungsgruppe", null));
            // Besteuerung 4 is expected to map to the group "OE", and the address number 12 is
            // written back as the string "12".
            Run(new RealTimeData.Macros.Vertragsverwaltung.VertragAfterUpdate(), p, out bool cancel, out _);
            Assert.False(cancel);
            Assert.Equal("12", p.TryGetItem("_Adresse").Value);
            Assert.Equal("OE", p.TryGetItem("_Abrechnungsgruppe").Value);
        }

        [Fact]
        public void VertragAbrechnungsartikelAfterUpdate_SetztArtikeldatenPreisUndRabatt()
        {
            db.AddRows("FROM KHKArtikel WHERE", new { Bezeichnung1 = "Miete", Basismengeneinheit = "Mon", DezimalstellenBasis = (short)0 });
            db.VKPreise.Add(new StandInVKPreis { Artikelnummer = "M1", Konto = "D1", Einzelpreis = 2.5m, BesondereBesteuerung = true, Rabatt = 10m });
            var p = Params(("_Field", "Artikelnummer"), ("_Artikelnummer", "M1"), ("_Kto", "D1"), ("_Bezeichnung", null), ("_BME", null), ("_NKS", null),
                ("_Einzelpreis", null), ("_Rabatt", null));
            Run(new RealTimeData.Macros.Vertragsverwaltung.VertragAbrechnungsartikelAfterUpdate(), p, out bool cancel, out string message);
            // The first price row has BesondereBesteuerung set and yields the price 2.5 and a
            // discount of 10; p is rebuilt below so the first run's outputs cannot carry over.
            Assert.False(cancel, message);
            Assert.Equal("Miete", p.TryGetItem("_Bezeichnung").Value);
            Assert.Equal("Mon", p.TryGetItem("_BME").Value);
            Assert.Equal(2.5m, p.TryGetItem("_Einzelpreis").GetDecimal());
            Assert.Equal(10m, p.TryGetItem("_Rabatt").GetDecimal());

            // Der Rabatt gilt auch ohne besondere Besteuerung.
            db.VKPreise.Add(new StandInVKPreis { Artikelnummer = "M2", Konto = "D1", Einzelpreis = 3m, Rabatt = 5m });
            p = Params(("_Field", "Artikelnummer"), ("_Artikelnummer", "M2"), ("_Kto", "D1"), ("_Bezeichnung", null), ("_BME", null), ("_NKS", null),
                ("_Einzelpreis", null), ("_Rabatt", null));
            Run(new RealTimeData.Macros.Vertragsverwaltung.VertragAbrechnungsartikelAfterUpdate(), p, out cancel, out message);
            Assert.Equal(5m, p.TryGetItem("_Rabatt").GetDecimal());
        }

        [Fact]
        public void MitarbeiterstammEigenschaftOnLoad_LiestMatchcodesUndLagerplatz()
        {
            db.AddRows("FROM KHKArtikel WHERE Artikelnummer='A''1' AND Mandant=1", new { Matchcode = "ARBEIT" });
            db.AddRows("FROM KHKLagerplaetze WHERE PlatzID=5 AND Mandant=1", new { Kurzbezeichnung = "LKW" });
            var p = Params(("_ArtikelArbeitzeitMatchcode", null), ("_ArtikelFahrKMMatchcode", "alt"), ("_ArtikelFahrzeitMatchcode", "alt"),
                ("_LagerplatzKurzbezeichnung", null), ("_ArtikelArbeitzeit", "A'1"), ("_ArtikelFahrKM", ""), ("_LagerplatzID", "5"));
            // The empty _ArtikelFahrKM and the absent fahrzeit article must clear their stale
            // "alt" matchcodes to null, while the filled article and place 5 are looked up.
            Run(new RealTimeData.Macros.Mitarbeiterstamm.MitarbeiterstammEigenschaftOnLoad(), p, out bool cancel, out string message);
            Assert.False(cancel, message);
            Assert.Equal("ARBEIT", p.TryGetItem("_ArtikelArbeitzeitMatchcode").Value);
            Assert.Null(p.TryGetItem("_ArtikelFahrKMMatchcode").Value);
            Assert.Null(p.TryGetItem("_ArtikelFahrzeitMatchcode").Value);
            Assert.Equal("LKW", p.TryGetItem("_LagerplatzKurzbezeichnung").Value);
        }

        [Fact]
        public void VertragOnCurrent_SetztOEDesBenutzers()
        {
            db.AddRows("FROM KHKMitarbeiter", new { USER_OE = 3 });
            var p = Params(("_OE", null));
            Run(new RealTimeData.Macros.Vertragsverwaltung.VertragOnCurrent(), p, out bool cancel, out _);
            Assert.False(cancel);
            Assert.Equal("3", p.TryGetItem("_OE").Value);
            Assert.Equal("Tester", db.Executed.Single().Parameters["UserName"]);
        }

        [Fact]
        public void SetFuellzettelStatusGesperrt_Sperren_SperrtAlleIDs()
        {
            // From "1;2;x;" the non-numeric x and the empty trailing entry are dropped, and the
            // remaining IDs are written inline as IN (1, 2).
            Run(new RealTimeData.Macros.Fuellzettel.SetFuellzettelStatusGesperrt(), Params(("ErfassungID", "1;2;x;"), ("_Aktion", "sperren")), out bool cancel, out _);
            Assert.False(cancel);
            var cmd = db.Executed.Single();
            Assert.Contains("GesperrtVon=@Benutzer", cmd.Text);
            Assert.EndsWith("WHERE ErfassungID IN (1, 2)", cmd.Text);
        }

        [Fact]
        public void SetFuellzettelStatusGesperrt_UnbekannteAktion_BrichtAb()
        {
            // An unknown action cancels before any command runs.
            Run(new RealTimeData.Macros.Fuellzettel.SetFuellzettelStatusGesperrt(), Params(("ErfassungID", "1"), ("_Aktion", "X")), out bool cancel, out _);
            Assert.True(cancel);
            Assert.Empty(db.Executed);
        }

        [Fact]
        public void AuswertungErfassungLagerbuchung_BuchtDieGewaehltenErfassungen()
        {
            db.AddRows("Eigenschaft=@Eigenschaft", new { Wert = "3" });
            db.AddRows("FROM netObjektTourenplanungFuellzettelErfassung fe JOIN netObjektTourenplanungFuellzettelErfassungAnwahl", FuellzettelTests.ErfassungZeile(3, 5, 9, 2m, 1m));
            // The selection "3;4" becomes the inline list IN (3, 4). The property value "3"
            // supplies the return place, which is the target of the second booking, after the
            // filling booking to place 9.
            Run(new RealTimeData.Macros.Fuellzettel.AuswertungErfassungLagerbuchung(), Params(("ErfassungID", "3;4")), out bool cancel, out string message);
            Assert.False(cancel, message);
            Assert.Contains("AND fe.ErfassungID IN (3, 4)", db.Executed.Single(c => c.Text.Contains("FROM netObjektTourenplanungFuellzettelErfassung fe")).Text);
            // Befüllung in den Automaten, Rücknahme auf den Rücknahmeplatz aus netGrundlagen
            Assert.Equal(new[] { 9, 3 }, db.SavedBuchungen.Select(b => b.Nach.PlatzID).ToArray());
        }

        [Fact]
        public void AutomatFuellartikelOnCurrent_OhneVerbrauch_LeertWert()
        {
            var p = Params(("Artikelnummer", "ART"), ("_Objektnummer", "A1"), ("_Verbrauch", "5"), ("_Property", ""));
            // No consumption rows are registered, so the preset _Verbrauch of 5 is cleared to
            // null, and AppCore.Mandant is set on the way.
            Run(new RealTimeData.Macros.Automatenstamm.AutomatFuellartikelOnCurrent(), p, out bool cancel, out string message);
            Assert.False(cancel, message);
            Assert.Null(p.TryGetItem("_Verbrauch").Value);
            Assert.Same(m, AppCore.Mandant);
        }

        [Fact]
        public void Zaehlerstandabrechnung_UebergibtBereicheUndSetztConnID()
        {
            var p = Params(("KundeVon", "D1"), ("KundeBis", "D2"), ("AdresseVon", null), ("AdresseBis", null), ("AutomatVon", "A1"), ("AutomatBis", null),
                ("Belegdatum", "2024-01-31"), ("Datum", null), ("StapeldruckDruckprozess", null), ("BelegZusammenfassen", "0"), ("ProtokollTyp", "7"),
                ("Stapeldruck", "0"), ("ConnID", null));
            AbrechnungTests.Grundlagen(db);
            db.AddRows("FROM netSMObjekte o", AbrechnungTests.Automat("A1", "D1", 10));
            db.AddRows("FROM netSMObjekteZaehlerStaende zs", AbrechnungTests.Stand(7, 1m, null));
            // KundeBis is given but AutomatBis is null, so the machine query gets lower bounds and
            // no @ObjektnummerBis clause. The resulting document ends with a subtotal line, and
            // ConnID is set to the mandant's connection id.
            Run(new Zaehlerstandabrechnung(), p, out bool cancel, out string message);
            Assert.False(cancel, message);
            Assert.Equal(Sagede.OfficeLine.Wawi.Tools.Positionstyp.Zwischensumme, db.SavedBelege.Single().Positionen.Last().Positionstyp);
            var select = db.Executed.Single(c => c.Text.Contains("FROM netSMObjekte o"));
            Assert.Contains("o.Kto >= @KundeVon", select.Text);
            Assert.Contains("o.Objektnummer >= @ObjektnummerVon", select.Text);
            Assert.DoesNotContain("@ObjektnummerBis", select.Text);
            Assert.Equal("A1", select.Parameters["ObjektnummerVon"]);
            Assert.Equal(m.MultiUserServiceMain.ConnectionId, p.TryGetItem("ConnID").GetInt32());
        }

        [Fact]
        public void Zaehlerstandabrechnung_FehlenderParameter_BrichtMitMeldungAb()
        {
            // With only KundeVon supplied, the macro cancels, and its message carries no
            // stack-trace lines.
            Run(new Zaehlerstandabrechnung(), Params(("KundeVon", "D1")), out bool cancel, out string message);
            Assert.True(cancel);
            Assert.DoesNotContain("   at ", message);
        }

        [Fact]
        public void GenericEnumerableCreator_ErzeugtZeilenMitBeschriftung()
        {
            // Keys count from StartValue 1 for 3 rows; the first row uses the CaptionFirstValue
            // format and the others use Caption, each with the key in place of {0}.
            var rows = new RealTimeData.BusinessProcesses.Allgemein.GenericEnumerableCreator().HostRun(m,
                new Dictionary<string, object> { ["StartValue"] = "1", ["Count"] = "3", ["Caption"] = "{0} Monate", ["CaptionFirstValue"] = "{0} Monat" });
            Assert.Equal(new object[] { "1 Monat", "2 Monate", "3 Monate" }, rows.Select(r => r["Value"]).ToArray());
            Assert.Equal(new object[] { 1, 2, 3 }, rows.Select(r => r["Key"]).ToArray());
        }

        [Fact]
        public void GenericEnumerableCreator_OhneBeschriftung_WertIstZahl()
        {
            // An empty Caption and a whitespace-only CaptionFirstValue count as no caption, so
            // Value is the integer key 4 itself.
            var rows = new RealTimeData.BusinessProcesses.Allgemein.GenericEnumerableCreator().HostRun(m,
                new Dictionary<string, object> { ["StartValue"] = "4", ["Count"] = "1", ["Caption"] = "", ["CaptionFirstValue"] = " " });
            Assert.Equal(4, rows.Single()["Value"]);
        }

        [Fact]
        public void VertragFunctions_AktuellesVertragsende_BleibtAmMonatsende()
        {
            var f = new RealTimeData.AppLibraryExecute.Vertragsverwaltung.VertragFunctions();
            var data = new DataContainer();
            data["Vertragsnummer"] = 1;
            data["VertragslaufzeitVon"] = new DateTime(2023, 1, 31);
            data["VerlaengernUmErste"] = 1;
            data["VerlaengernUm"] = 1;
            // An empty string means success, and the result is read from HostData. Starting on 31
            // January, each one-month extension must land on a month end, and the current end must
            // fall after today and within one month.
            Assert.Equal("", f.HostRun(m, "AktuellesVertragsendeBerechnen", data));
            DateTime ende = (DateTime)f.HostData["AktuellesVertragsende"];
            Assert.True(ende > DateTime.Now.Date && ende <= DateTime.Now.Date.AddMonths(1));
            Assert.Equal(DateTime.DaysInMonth(ende.Year, ende.Month), ende.Day);
        }

        [Fact]
        public void VertragDcmCaller_OhneFunktionsname_GibtNullZurueck()
        {
            // A whitespace-only function name returns null.
            Assert.Null(new RealTimeData.AppLibraryExecute.Vertragsverwaltung.VertragDcmCaller().HostRun(m, " ", new DataContainer()));
        }

        /// <summary>
        /// The callback casts the context to the generic data-container type, cancels, and builds
        /// the message from the list name and the container's Grund value.
        /// </summary>
        private class Ablehnen : Sagede.OfficeLine.Shared.Customizing.IDcmCallback
        {
            public bool Entry(Sagede.OfficeLine.Shared.Customizing.IDcmContext _Context)
            {
                var ctx = (RealTimeData.DcmContext.DcmContextGenericDataContainer)_Context;
                ctx.Cancel = true;
                ctx.CancelMessage = _Context.Listname + ":" + ctx.DataContainer["Grund"];
                return true;
            }
        }

        [Fact]
        public void VertragDcmCaller_ListenerBrichtAb_GibtMeldungZurueck()
        {
            // The callback is registered on the mandant, so the caller's cancel message becomes
            // its return value: "VertragPruefen:X".
            m.DcmCallbacks.Add(new Ablehnen());
            var data = new DataContainer();
            data["Grund"] = "X";
            Assert.Equal("VertragPruefen:X", new RealTimeData.AppLibraryExecute.Vertragsverwaltung.VertragDcmCaller().HostRun(m, "VertragPruefen", data));
        }

        [Fact]
        public void AppLibraryAutomatFunctions_OhneObjektnummer_GibtFehlermeldung()
        {
            var f = new RealTimeData.AppLibraryExecute.Automatenstamm.AutomatFunctions();
            // With no Objektnummer in the container, a non-empty error text is returned, yet
            // AppCore.Mandant has still been set to m.
            Assert.NotEqual("", f.HostRun(m, "X", new DataContainer()));
            Assert.Same(m, AppCore.Mandant);
        }
    }
}
