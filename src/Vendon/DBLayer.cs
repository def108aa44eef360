/*
 * Reads interface settings and machine data from the database and writes imported machines into
 * it, all through commands on the main connection of the Mandant field. Token and base address
 * come from netGrundlagen rows for the interface add-in. For an imported machine,
 * ReloadObjektnummer looks up an existing object by telemetry id. CheckProducts validates its
 * products against the article master and records the first problem on the machine. InsertMachine
 * writes the object, one fill article per distinct article number and one selection row per
 * selection.
 */
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using zenlera.Vending.Vendon.API;
using zenlera.Vending.Vendon.API.Machine;
using System.Data.SqlClient;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Vendon
{
    public class DBLayer
    {
        /// <summary>
        /// Every method dereferences this, so it must be set before any call or the call throws.
        /// </summary>
        public Mandant Mandant = null;

        public string GetVendonToken()
        {
            var device = Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            device.CommandText = "SELECT TOP(1) Wert FROM netGrundlagen WHERE Addin='zenlera.Vending.Schnittstelle' AND Eigenschaft='APIKey' AND Mandant=@Mandant";
            device.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            using (var reader = device.ExecuteReader())
            {
                if (reader.Read()) return reader.GetNullableString("Wert");
            }
            // Returns null when no setting row exists for this Mandant; GetVendonBaseAddress below
            // works the same way.
            return null;
        }

        public string GetVendonBaseAddress()
        {
            var device = Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            device.CommandText = "SELECT TOP(1) Wert FROM netGrundlagen WHERE Addin='zenlera.Vending.Schnittstelle' AND Eigenschaft='BaseAddress' AND Mandant=@Mandant";
            device.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            using (var reader = device.ExecuteReader())
            {
                if (reader.Read()) return reader.GetNullableString("Wert");
            }
            return null;
        }

        public void ReloadObjektnummer(vmMachine _VmMachine)
        {
            var device = Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            device.CommandText = "SELECT TOP(1) Objektnummer, Objektkennung FROM netSMObjekte WHERE TelemetrieKennung=@TelemetrieKennung AND Mandant=@Mandant";
            // The machine id is matched as text against TelemetrieKennung; without a matching row
            // the machine keeps its current Objektnummer and Objektkennung.
            device.AppendInParameter("TelemetrieKennung", typeof(string), _VmMachine.Machine.Id.ToString());
            device.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            using (var reader = device.ExecuteReader())
            {
                if (reader.Read())
                {
                    _VmMachine.Objektnummer = reader.GetString("Objektnummer");
                    _VmMachine.Objektkennung = reader.GetNullableString("Objektkennung");
                }
            }
        }

        public void CheckProducts(vmMachine _VmMachine)
        {
            var device = Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            // HatStueckliste is 1 when the article appears as a Stueckliste in
            // KHKArtikelStueckliste for the same Mandant; the command is built once and rerun per
            // product.
            device.CommandText = "SELECT TOP(1) Artikelnummer, CAST(CASE WHEN EXISTS (SELECT 1 FROM KHKArtikelStueckliste WHERE Stueckliste=KHKArtikel.Artikelnummer AND Mandant=KHKArtikel.Mandant) THEN 1 ELSE 0 END AS bit) AS HatStueckliste FROM KHKArtikel WHERE Artikelnummer=@Artikelnummer AND Mandant=@Mandant";

            foreach (Product product in _VmMachine.Products)
            {
                // Checks stop at the first failing product; IsChecked is only set to false here,
                // so a passing machine keeps whatever value it had.
                if (string.IsNullOrWhiteSpace(product.Stock_article))
                {
                    _VmMachine.IsChecked = false;
                    _VmMachine.FehlerText = $"Es ist mindestens ein Produkt ({product.Id}, \"{product.Name}\") ohne OL-Artikelnummer vorhanden.";
                    return;
                }
                else if (product.Type.ToUpperInvariant() == "COMPOSITE_PRODUCT")
                {
                    _VmMachine.IsChecked = false;
                    _VmMachine.FehlerText = $"Es ist mindestens ein Produkt ({product.Id}, \"{product.Name}\") mit Rezeptur vorhanden. Dieser Typ wird momentan noch nicht unterstützt.";
                    return;
                }
                // Parameters are cleared first because the same command object is reused for each
                // product.
                device.ClearParameters();
                device.AppendInParameter("Artikelnummer", typeof(string), product.Stock_article);
                device.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                using (var reader = device.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // An article with a bill of materials in the database is rejected for a
                        // plain product.
                        if (reader.GetNullableBoolean("HatStueckliste").GetValueOrDefault(false) == true && product.Type.ToUpperInvariant() != "COMPOSITE_PRODUCT")
                        {
                            _VmMachine.IsChecked = false;
                            _VmMachine.FehlerText = $"Der Artikel {product.Stock_article} hat in der OL eine Rezeptur, in Vendon allerdings nicht.";
                            return;
                        }
                    }
                    else
                    {
                        // No row means the article number does not exist for this Mandant.
                        _VmMachine.IsChecked = false;
                        _VmMachine.FehlerText = $"Die Artikelnummer {product.Stock_article} wurde in der OL nicht gefunden.";
                        return;
                    }
                }
            }
        }

        public void InsertMachine(vmMachine _VmMachine)
        {
            var device = Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            device.CommandText = "INSERT INTO netSMObjekte (Objektnummer, Mandant, Objektkennung, Bezeichnung, Standort, TelemetrieKennung, Seriennummer, Objektgruppe, Aktiv, Besonderheit) VALUES (@Objektnummer, @Mandant, @Objektkennung, @Bezeichnung, @Standort, @TelemetrieKennung, @Seriennummer, @Objektgruppe, @Aktiv, 'Vendon Import')";
            // The machine id serves as both Objektnummer and TelemetrieKennung, which is what
            // ReloadObjektnummer later matches on; Objektkennung falls back to the id when blank.
            device.AppendInParameter("Objektnummer", typeof(string), _VmMachine.Machine.Id.ToString());
            device.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            device.AppendInParameter("Objektkennung", typeof(string), string.IsNullOrWhiteSpace(_VmMachine.Objektkennung) ? _VmMachine.Machine.Id.ToString() : _VmMachine.Objektkennung);
            device.AppendInParameter("Bezeichnung", typeof(string), _VmMachine.Machine.Name.LimitTo(50));
            device.AppendInParameter("Standort", typeof(string), _VmMachine.Machine.Description.LimitTo(50));
            device.AppendInParameter("TelemetrieKennung", typeof(string), _VmMachine.Machine.Id.ToString());
            device.AppendInParameter("Seriennummer", typeof(string), _VmMachine.Machine.Serial.LimitTo(50));
            device.AppendInParameter("Objektgruppe", typeof(string), _VmMachine.Machine.Type.LimitTo(10));
            device.AppendInParameter("Aktiv", typeof(Int16), -1);
            device.ExecuteNonQuery();

            // Both follow-up commands are created once and reused with cleared parameters; the
            // variable device is repointed to the selection insert.
            var deviceFuellartikel = Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            deviceFuellartikel.CommandText = "INSERT INTO netSMObjekteFuellartikel (Objektnummer, Artikelnummer, Mandant, Basis, Preis1) VALUES (@Objektnummer, @Artikelnummer, @Mandant, 0, @Preis1)";

            device = Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            device.CommandText = "INSERT INTO netSMObjekteFuellartikelAnwahl (Objektnummer, Artikelnummer, Mandant, Anwahl, Kapazitaet, ReferenzTelemetrie) VALUES (@Objektnummer, @Artikelnummer, @Mandant, @Anwahl, @Kapazitaet, @ReferenzTelemetrie)";

            // Products sharing an article number are merged into the first one seen: its
            // selections are extended and its amounts summed. For Amount_max 10 and 6 with one
            // selection each, the article gets Amount_max 16 and two selections. The first product
            // object itself is changed.
            var products = new Dictionary<string, Product>();
            foreach (var product in _VmMachine.Products)
            {
                if (products.ContainsKey(product.Stock_article))
                {
                    foreach (var p in product.Selections) products[product.Stock_article].Selections.Add(p);
                    products[product.Stock_article].Amount += product.Amount;
                    products[product.Stock_article].Amount_max += product.Amount_max;
                    products[product.Stock_article].Amount_critical += product.Amount_critical;
                    products[product.Stock_article].Amount_standart += product.Amount_standart;
                }
                else products.Add(product.Stock_article, product);
            }

            foreach (var pKey in products.Keys)
            {
                var product = products[pKey];

                deviceFuellartikel.ClearParameters();
                deviceFuellartikel.AppendInParameter("Objektnummer", typeof(string), _VmMachine.Machine.Id.ToString());
                deviceFuellartikel.AppendInParameter("Artikelnummer", typeof(string), product.Stock_article);
                deviceFuellartikel.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                // Preis1 is the price of the first selection, or NULL when the article has none.
                deviceFuellartikel.AppendInParameter("Preis1", typeof(decimal), product.Selections.Count > 0 ? product.Selections[0].Price : (double?)null);
                deviceFuellartikel.ExecuteNonQuery();

                foreach (var selection in product.Selections)
                {
                    device.ClearParameters();
                    device.AppendInParameter("Objektnummer", typeof(string), _VmMachine.Machine.Id.ToString());
                    device.AppendInParameter("Artikelnummer", typeof(string), product.Stock_article);
                    device.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                    device.AppendInParameter("Anwahl", typeof(string), selection.Selection);
                    // The merged Amount_max is spread evenly across selections, e.g. 16 over two
                    // selections gives 8 each; the loop runs only when Count is at least one, so
                    // the divisor is never zero.
                    device.AppendInParameter("Kapazitaet", typeof(decimal), product.Amount_max / product.Selections.Count);
                    device.AppendInParameter("ReferenzTelemetrie", typeof(string), selection.Selection);
                    device.ExecuteNonQuery();
                }
            }
        }
    }
}
