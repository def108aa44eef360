/*
 * Drives the Vendon machine import through Client and AppCore.DBLayer, against a VendonStandIn
 * loaded from the Daten JSON and a StandInDatabase. Datenbank registers the API key, the base
 * address and an article row. Maschine follows the import order: it fetches the machine, reloads
 * its Objektnummer, loads its products and checks them. InsertMachine can then write the object,
 * its fill articles and their selections.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using StandIns.Vendon;
using zenlera.Vending.Vendon;
using zenlera.Vending.Vendon.API;
using Xunit;

namespace zenlera.Vending.Tests
{
    // Vendon machine import through the add-in's own classes against the Vendon stand-in server on 127.0.0.1.
    [Collection("AppCore")]
    public class VendonTests
    {
        /// <summary>
        /// Machine 4711 holds two products on article 1000 and one on 2000 with three selections.
        /// 4712 has a product without a stock article, and 4713 has a COMPOSITE_PRODUCT. These two
        /// give the rejection messages tested below.
        /// </summary>
        private const string Daten = @"{""token"":""key-1"",
  ""machines"":[{""id"":4711,""name"":""Halle 3"",""description"":""Eingang"",""serial"":""SN-1"",""type"":""SNACK-AUTOMAT""},
                {""id"":4712,""name"":""Kantine"",""description"":"""",""serial"":""SN-2"",""type"":""KAFFEE""},
                {""id"":4713,""name"":""Foyer"",""description"":"""",""serial"":""SN-3"",""type"":""KAFFEE""}],
  ""products"":{
    ""4711"":[{""id"":1,""name"":""Cola"",""type"":""PRODUCT"",""stock_article"":""1000"",""amount"":5,""amount_max"":10,""amount_critical"":2,""amount_standart"":8,""selections"":[{""selection"":""11"",""price"":1.5}]},
              {""id"":2,""name"":""Cola"",""type"":""PRODUCT"",""stock_article"":""1000"",""amount"":1,""amount_max"":10,""amount_critical"":2,""amount_standart"":8,""selections"":[{""selection"":""12"",""price"":1.6}]},
              {""id"":3,""name"":""Wasser"",""type"":""PRODUCT"",""stock_article"":""2000"",""amount"":1,""amount_max"":9,""amount_critical"":2,""amount_standart"":8,""selections"":[{""selection"":""21"",""price"":1.0},{""selection"":""22"",""price"":1.0},{""selection"":""23"",""price"":1.0}]}],
    ""4712"":[{""id"":4,""name"":""Kaffee"",""type"":""PRODUCT"",""stock_article"":"""",""selections"":[]}],
    ""4713"":[{""id"":5,""name"":""Latte"",""type"":""COMPOSITE_PRODUCT"",""stock_article"":""3000"",""selections"":[]}]}}";

        private static VendonStandIn Server()
        {
            string file = Path.Combine(Path.GetTempPath(), "vendon-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, Daten);
            var server = new VendonStandIn(file);
            // The file is deleted right after the constructor returns, so the server must have
            // read it by then.
            File.Delete(file);
            return server;
        }

        private static StandInDatabase Datenbank(string _BaseAddress)
        {
            var db = new StandInDatabase();
            var m = new Mandant(1, db);
            // Both static AppCore members are pointed at this Mandant, so each test overwrites
            // what the previous one set. The AppCore collection keeps these tests from running in
            // parallel.
            Core.AppCore.Mandant = m;
            AppCore.DBLayer.Mandant = m;
            db.AddRows("Eigenschaft='APIKey'", new { Wert = "key-1" });
            db.AddRows("Eigenschaft='BaseAddress'", new { Wert = _BaseAddress });
            // The other test registers further rows under this same fragment, to get the
            // recipe-mismatch and not-found messages.
            db.AddRows("FROM KHKArtikel", new { Artikelnummer = "1000", HatStueckliste = false });
            return db;
        }

        private static vmMachine Maschine(Client _Client, long _Id)
        {
            // Single throws if the server lists no machine with the given id.
            var machine = new vmMachine(_Client.GetMachineResponse().Result.Single(x => x.Id == _Id));
            AppCore.DBLayer.ReloadObjektnummer(machine);
            machine.Products = _Client.GetProductsInMachineResponse(_Id).Result;
            // CheckProducts runs only after Products is assigned, because IsChecked and FehlerText
            // are expected to reflect those products.
            AppCore.DBLayer.CheckProducts(machine);
            return machine;
        }

        [Fact]
        public void ProductsAreCheckedAndTheMachineImported()
        {
            using (var server = Server())
            {
                var db = Datenbank(server.Start());
                var client = new Client(AppCore.DBLayer.GetVendonToken(), AppCore.DBLayer.GetVendonBaseAddress());
                var machine = Maschine(client, 4711);
                Assert.True(machine.IsChecked);
                Assert.Null(machine.Objektnummer);

                AppCore.DBLayer.InsertMachine(machine);
                var inserts = db.Executed.Where(c => c.Text.StartsWith("INSERT")).ToList();
                // Both the number and the key are expected to be the machine id 4711 when no key
                // was typed. The type SNACK-AUTOMAT is expected to be cut to SNACK-AUTO for
                // Objektgruppe.
                Assert.Equal(("4711", "4711", "Halle 3", "SNACK-AUTO"), ((string)inserts[0].Parameters["Objektnummer"], (string)inserts[0].Parameters["Objektkennung"],
                    (string)inserts[0].Parameters["Bezeichnung"], (string)inserts[0].Parameters["Objektgruppe"]));
                var fuellartikel = inserts.Where(c => c.Text.StartsWith("INSERT INTO netSMObjekteFuellartikel ")).ToList();
                // The two Cola products share article 1000, so they are expected to merge into one
                // fill article that keeps the first price, 1.5.
                Assert.Equal(new object[] { "1000", "2000" }, fuellartikel.Select(c => c.Parameters["Artikelnummer"]));
                Assert.Equal(1.5, Convert.ToDouble(fuellartikel[0].Parameters["Preis1"]));
                var anwahlen = inserts.Where(c => c.Text.StartsWith("INSERT INTO netSMObjekteFuellartikelAnwahl")).ToList();
                Assert.Equal(new object[] { "11", "12", "21", "22", "23" }, anwahlen.Select(c => c.Parameters["Anwahl"]));
                // Article 1000 has amount_max 10, and each of its selections is expected at
                // capacity 10. Article 2000 has amount_max 9 spread over three selections, giving
                // 3 each.
                Assert.Equal(new[] { 10m, 10m, 3m, 3m, 3m }, anwahlen.Select(c => Convert.ToDecimal(c.Parameters["Kapazitaet"])));
            }
        }

        [Fact]
        public void ProductsWithoutArticleOrWithRecipeOrUnknownArticleAreNotImported()
        {
            using (var server = Server())
            {
                var db = Datenbank(server.Start());
                var client = new Client("key-1", server.BaseAddress);
                // Every call to Maschine runs the check again, so rows added later under FROM
                // KHKArtikel change the message on the next call.
                Assert.Contains("ohne OL-Artikelnummer", Maschine(client, 4712).FehlerText);
                Assert.Contains("mit Rezeptur", Maschine(client, 4713).FehlerText);
                db.AddRows("FROM KHKArtikel", new { Artikelnummer = "1000", HatStueckliste = true });
                Assert.Equal("Der Artikel 1000 hat in der OL eine Rezeptur, in Vendon allerdings nicht.", Maschine(client, 4711).FehlerText);
                db.AddRows("FROM KHKArtikel");
                var machine = Maschine(client, 4711);
                Assert.Equal((false, "Die Artikelnummer 1000 wurde in der OL nicht gefunden."), (machine.IsChecked, machine.FehlerText));
            }
        }

        [Fact]
        public void TypedObjektkennungIsWritten()
        {
            using (var server = Server())
            {
                var db = Datenbank(server.Start());
                var machine = Maschine(new Client("key-1", server.BaseAddress), 4711);
                // A key typed before InsertMachine is expected to replace the default taken from
                // the machine id.
                machine.Objektkennung = "K-1";
                AppCore.DBLayer.InsertMachine(machine);
                Assert.Equal("K-1", db.Executed.First(c => c.Text.StartsWith("INSERT INTO netSMObjekte ")).Parameters["Objektkennung"]);
            }
        }

        [Fact]
        public void WrongTokenAndUnknownMachineFailAndAnEmptyAnswerIsNull()
        {
            using (var server = Server())
            {
                var client = new Client("key-1", server.Start());
                // A wrong token is expected to surface as a WebException whose response carries
                // status 401 Unauthorized.
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)Assert.Throws<WebException>(() => new Client("falsch", server.BaseAddress).GetMachineResponse()).Response).StatusCode);
                Assert.Throws<WebException>(() => client.GetProductsInMachineResponse(1));
                // An empty body with status 200 is expected to make GetMachineResponse return null
                // instead of throwing.
                server.Answer("GET", "/machines", 200, "");
                Assert.Null(client.GetMachineResponse());
                // A Client built without a base address is expected to throw
                // InvalidOperationException on its first request.
                Assert.Throws<InvalidOperationException>(() => new Client("key-1").GetMachineResponse());
            }
        }
    }
}
