using System;
using System.Linq;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using StandIns.Vensoft;
using zenlera.Vending.Vensoft.API;
using Xunit;

namespace zenlera.Vending.Tests
{
    // Vensoft interface through the add-in's own classes against the Vensoft stand-in server on 127.0.0.1.
    [Collection("AppCore")]
    public class VensoftTests
    {
        /// <summary>
        /// The three ids fill the TelemetrieKennung columns of machine, account and address; null,
        /// as the first run passes, leads the export to create those objects on the server.
        /// </summary>
        private static (StandInDatabase, Mandant) Datenbank(string _BaseAddress, string _TelemetrieKennung, string _KontoKennung, string _AdresseKennung)
        {
            var db = new StandInDatabase();
            var m = new Mandant(1, db);
            // AppCore.Mandant is static, so each call reroutes all later add-in code to this new
            // database.
            Core.AppCore.Mandant = m;
            db.AddRows("SELECT Eigenschaft, Wert FROM netGrundlagen", new { Eigenschaft = "Username", Wert = "vs" }, new { Eigenschaft = "Password", Wert = "pw" },
                new { Eigenschaft = "MandantId", Wert = "77" }, new { Eigenschaft = "IsDebug", Wert = "0" });
            db.AddRows("SELECT TOP(1) Wert FROM netGrundlagen", new { Wert = _BaseAddress });
            db.AddRows("FROM netSMObjekte o", new { Objektnummer = "1000", Objektkennung = "K-1", Bezeichnung = "Snack 1", Kto = "D100", Adresse = 5, Artikelnummer = "AUT-1",
                Standort = "Halle 3", Seriennummer = "SN-9", TelemetrieKennung = _TelemetrieKennung, TelemetrieTyp = "Vensoft", ErfassungFuellartikel = (short)0, FuellartikelSortierung = (short)0 });
            db.AddRows("FROM netSMObjekteFuellartikel f", new { Objektnummer = "1000", Artikelnummer = "A1", Bezeichnung1 = "Cola", Bezeichnung2 = "", Matchcode = "COLA",
                Basismengeneinheit = "Stk", DezimalstellenBasis = (short)0, Verkaufsmengeneinheit = "Stk", DezimalstellenVK = (short)0, UmrechnungsfaktorVK = 1m,
                Basis = false, VorschlagMenge = 0m, Preis1 = 1.5m, Preis2 = 0m, HatRezeptur = false });
            // Two selections, 11 and 12, which the server later holds as product keys in this
            // order.
            db.AddRows("FROM netSMObjekteFuellartikelAnwahl", new { Anwahl = "11", BehaelterTyp = 0, Kapazitaet = 10m, ReferenzTelemetrie = "11", Bemerkung = "" },
                new { Anwahl = "12", BehaelterTyp = 0, Kapazitaet = 10m, ReferenzTelemetrie = "12", Bemerkung = "" });
            db.AddRows("FROM KHKKontokorrent", new { Kto = "D100", Matchcode = "Kunde AG", USER_TelemetrieKennung = _KontoKennung });
            db.AddRows("FROM KHKAdressen", new { Name1 = "Kunde AG", LieferStrasse = "Weg 1", LieferPLZ = "12345", LieferOrt = "Stadt", Matchcode = "KUNDE", LieferZusatz = "Bau B",
                USER_TelemetrieKennung = _AdresseKennung });
            return (db, m);
        }

        /// <summary>
        /// Single throws when the statement ran zero times or more than once, so a duplicated write
        /// also fails the test.
        /// </summary>
        private static object Parameter(StandInDatabase _Db, string _Text, string _Name) =>
            _Db.Executed.Single(c => c.Text.StartsWith(_Text)).Parameters[_Name];

        [Fact]
        public void MachineIsCreatedThenUpdatedWithKeyAccountSiteAndProducts()
        {
            using (var server = new VensoftStandIn("vs", "pw"))
            {
                // Maps article AUT-1 to type 555 before start, so the type lookup by article
                // number succeeds.
                server.MachineTypes["AUT-1"] = 555;
                string address = server.Start();
                var (db, m) = Datenbank(address, null, null, null);

                // The first run returns null even though it creates the objects; the new ids are
                // read back from the UPDATE statements that follow.
                Assert.Null(new Schnittstellen.OLStart().VensoftAutomatCreateOL(m, "1000"));

                long konto = long.Parse((string)Parameter(db, "UPDATE KHKKontokorrent", "USER_TelemetrieKennung"));
                long site = long.Parse((string)Parameter(db, "UPDATE KHKAdressen", "USER_TelemetrieKennung"));
                long machine = long.Parse((string)Parameter(db, "UPDATE netSMObjekte", "TelemetrieKennung"));
                // Checks the hierarchy: key account under Mandant 77, site pointing to the key
                // account, machine under the site.
                Assert.Equal("77", (string)server.Attribute(konto, "ParentId"));
                Assert.Equal(konto.ToString(), (string)server.Attribute(site, "KeyAccountId"));
                Assert.Equal(site.ToString(), (string)server.Attribute(machine, "ParentId"));
                Assert.Equal("555", (string)server.Attribute(machine, "MachineTypeId"));
                Assert.Equal(new[] { "11", "12" }, server.Products[machine]["Products"].Children<Newtonsoft.Json.Linq.JProperty>().Select(p => p.Name));
                // Decimal ToString is used on both sides so the expected text follows the same
                // culture formatting.
                Assert.Equal(1.5m.ToString(), (string)server.Products[machine]["Products"]["11"]["Price"]);

                // second run: the ids are known, the machine is updated
                (db, m) = Datenbank(address, machine.ToString(), konto.ToString(), site.ToString());
                // Same machine with a new description and site, now carrying the known machine id.
                db.AddRows("FROM netSMObjekte o", new { Objektnummer = "1000", Objektkennung = "K-1", Bezeichnung = "Snack neu", Kto = "D100", Adresse = 5, Artikelnummer = "AUT-1",
                    Standort = "Halle 4", Seriennummer = "SN-9", TelemetrieKennung = machine.ToString(), TelemetrieTyp = "Vensoft", ErfassungFuellartikel = (short)0, FuellartikelSortierung = (short)0 });

                // With every id known the call returns the machine id.
                Assert.Equal(machine.ToString(), new Schnittstellen.OLStart().VensoftAutomatCreateOL(m, "1000"));
                // Still three objects (key account, site, machine): the second run created nothing
                // new.
                Assert.Equal(3, server.Objects.Count);
                Assert.Equal("Snack neu", (string)server.Attribute(machine, "Description"));
                // No non-query command ran, so nothing was written back on the update run.
                Assert.DoesNotContain(db.Executed, c => !c.IsQuery);
            }
        }

        [Fact]
        public void ExpiredTokenLeadsToOneNewLoginOnlyWithAutoReconnect()
        {
            using (var server = new VensoftStandIn("vs", "pw"))
            {
                var client = new VensoftClient("vs", "pw", 77, false, server.Start());
                Assert.True(client.validateLogin());
                server.ExpireToken();
                // AutoReconnect is still on here, so the expired token causes exactly one more
                // /login, and the request is repeated with the second token t2; an unknown type
                // number yields null, not an error.
                Assert.Null(client.GetMachineTypeByNum("unbekannt"));
                Assert.Equal(2, server.Requests.Count(r => r.Path == "/login"));
                Assert.Equal("Bearer t2", server.Requests.Last().Headers["Authorization"]);

                client.AutoReconnect = false;
                server.ExpireToken();
                // With reconnect off, the expired token surfaces as VensoftException.
                Assert.Throws<VensoftException>(() => client.SetProducts(1, new CallSetProducts()));
                // A wrong password already fails at validateLogin.
                Assert.Throws<VensoftException>(() => new VensoftClient("vs", "falsch", 77, false, server.BaseAddress).validateLogin());
            }
        }

        [Fact]
        public void UpdateSendsOnlyTheNamedAttributes()
        {
            using (var server = new VensoftStandIn("vs", "pw"))
            {
                var client = new VensoftClient("vs", "pw", 77, false, server.Start());
                var o = client.CreateTransferObject(new VensoftProxy.TransferObject { TypeId = 1, Attributes = new[] {
                    new VensoftProxy.Attrib { Key = "Name", Value = "alt" }, new VensoftProxy.Attrib { Key = "Zip", Value = "1" } } });
                // Both attributes change locally, but only "Name" is named in the update, so the
                // server keeps Zip "1".
                o.Attributes[0].Value = "neu";
                o.Attributes[1].Value = "2";
                Assert.Equal(o.Id, client.UpdateTransferObject(o, "Name").Id);
                Assert.Equal(("neu", "1"), ((string)server.Attribute(o.Id, "Name"), (string)server.Attribute(o.Id, "Zip")));
                // A scripted 500 answer; the exception message carries the response body.
                server.Answer("PUT", "/objects/" + o.Id, 500, "kaputt");
                Assert.Contains("kaputt", Assert.Throws<VensoftException>(() => client.UpdateTransferObject(o, "Name")).Message);
            }
        }

        [Fact]
        public void SavedMachineOfUnknownTypeGivesTheDcmListAnError()
        {
            using (var server = new VensoftStandIn("vs", "pw"))
            {
                // Account and address ids are known, but AUT-1 is not registered as a machine
                // type, so the save fails.
                var (db, m) = Datenbank(server.Start(), null, "1", "2");
                var context = new DcmContextEngine(m, "AutomatAfterSave");
                context.ParameterBag.StringValues["Objektnummer"] = "1000";
                // Entry returns false and reports the error through ParameterBag "Error", naming
                // the article and the machine identifier K-1.
                Assert.False(new DCMListener().Entry(context));
                Assert.StartsWith("Der Artikel \"AUT-1\" des Automaten \"K-1\"", context.ParameterBag.StringValues["Error"]);
            }
        }

        [Fact]
        public void DuplicateAnwahlStopsTheMachine()
        {
            using (var server = new VensoftStandIn("vs", "pw"))
            {
                var (db, m) = Datenbank(server.Start(), null, "1", "2");
                var wrapper = new Schnittstellen.Functions.VensoftWrapper();
                server.MachineTypes["AUT-1"] = 555;
                // Two rows with the same selection 11.
                db.AddRows("FROM netSMObjekteFuellartikelAnwahl", new { Anwahl = "11", BehaelterTyp = 0, Kapazitaet = 10m, ReferenzTelemetrie = "11", Bemerkung = "" },
                    new { Anwahl = "11", BehaelterTyp = 0, Kapazitaet = 10m, ReferenzTelemetrie = "11", Bemerkung = "" });
                var automat = Core.AppCore.DBLayerAT.GetAutomat("1000", _MitFuellartikel: true);
                // Assert.Throws requires exactly System.Exception; the message names the
                // selection, the article A1 and its matchcode.
                Assert.Equal("Anwahl \"11\" ist bereits in dem Füllartikel \"A1\" (COLA) vorhanden.", Assert.Throws<Exception>(() => wrapper.CreateUpdateMachine(automat)).Message);
            }
        }

        [Fact]
        public void VBToolsEncryptionRoundTrip()
        {
            var tools = new Core.VBTools();
            // Pins a fixed ciphertext for a known input, so any change in how Encrypt works breaks
            // this check.
            Assert.Equal("Y+bliwB3AIQqHNxdgd3g4stlGx3mbab5alLTyuMd3bo=", tools.Encrypt("Geheim123"));
            // The round trip with umlauts and the euro sign checks that non-ASCII text survives.
            Assert.Equal("äöü€", tools.Decrypt(tools.Encrypt("äöü€")));
            // Whitespace-only input encrypts to null.
            Assert.Null(tools.Encrypt(" "));
            // Input that is not base64 fails with FormatException instead of returning a value.
            Assert.Throws<FormatException>(() => tools.Decrypt("nicht base64!"));
        }
    }
}
