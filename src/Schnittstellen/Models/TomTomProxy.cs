/*
 * Sends a service order to the TomTom service as an HTTP GET on the extern endpoint. The
 * constructor reads the address and credentials once from the add-in's settings. BelegUebergeben
 * collects the order's delivery address, builds the query parameters, leaves out the null ones,
 * escapes the values and checks both the HTTP status and the JSON body for an error.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Models;

namespace zenlera.Vending.Schnittstellen.Models
{
    /// <summary>
    /// Übergibt einen Serviceauftrag als Zielauftrag an ein TomTom-WEBFLEET-Konto (Aufruf im Stil von WEBFLEET.connect,
    /// Antwort als JSON). Adresse und Zugangsdaten stehen in den netGrundlagen des AddIns "zenlera.Vending.Schnittstelle.TomTom"
    /// (BaseAddress, Account, Username, Password doppelt verschlüsselt, ApiKey).
    /// </summary>
    public class TomTomProxy
    {
        private const string AddIn = "zenlera.Vending.Schnittstelle.TomTom";

        public string BaseAddress { get; }
        private readonly string account;
        private readonly string username;
        private readonly string password;
        private readonly string apiKey;

        public TomTomProxy()
        {
            Grundlagen _Grundlagen = new Grundlagen(AddIn);
            BaseAddress = _Grundlagen.GetString("BaseAddress");
            account = _Grundlagen.GetString("Account");
            username = _Grundlagen.GetString("Username");
            // The stored password goes through Decyrpt; a missing setting stays null and is then
            // left out of the query.
            password = _Grundlagen.GetString("Password")?.Decyrpt();
            apiKey = _Grundlagen.GetString("ApiKey");
        }

        /// <summary>
        /// Sendet den Auftrag (orderid = BelID) mit Auftragstext und Lieferadresse; eine Fehlerantwort löst eine Exception aus
        /// </summary>
        public void BelegUebergeben(Serviceauftrag _Auftrag)
        {
            // Checked when sending and not in the constructor, so a proxy can be created even
            // before settings exist.
            if (string.IsNullOrWhiteSpace(BaseAddress)) throw new Exception("Keine TomTom-Adresse hinterlegt");

            // The indexer lookups below throw KeyNotFoundException if the returned dictionary
            // lacks Land, PLZ, Ort or Strasse.
            Dictionary<string, string> _Adresse = AppCore.DBLayerSM.GetServiceauftragLieferadresse(_Auftrag.BelID);
            Dictionary<string, string> _Parameter = new Dictionary<string, string>
            {
                { "account", account },
                { "username", username },
                { "password", password },
                { "apikey", apiKey },
                { "lang", "de" },
                { "outputformat", "json" },
                { "action", "sendDestinationOrderExtern" },
                { "objectno", _Auftrag.Bearbeiter?.Fahrzeug },
                { "orderid", _Auftrag.BelID.ToString() },
                { "ordertext", string.Join(" - ", new[] { _Auftrag.ServiceArt, _Auftrag.Leistung, _Auftrag.Anfahrtsinfos }.Where(x => !string.IsNullOrWhiteSpace(x))) },
                { "country", _Adresse["Land"] },
                { "zip", _Adresse["PLZ"] },
                { "city", _Adresse["Ort"] },
                { "street", _Adresse["Strasse"] }
            };
            // Sent without a time zone offset and only when a start time exists.
            if (_Auftrag.EinsatzzeitVon != null) _Parameter.Add("orderdate", _Auftrag.EinsatzzeitVon.Value.ToString("yyyy-MM-ddTHH:mm:ss"));

            // Parameters whose value is null are dropped, for example objectno when the order has
            // no handler or vehicle. Values are escaped with Uri.EscapeDataString, but keys are
            // not. A trailing slash on BaseAddress is removed so exactly one slash comes before
            // extern.
            string _Url = BaseAddress.TrimEnd('/') + "/extern?" + string.Join("&", _Parameter.Where(x => x.Value != null).Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value)));

            using (HttpClient _Client = new HttpClient())
            {
                // Blocks the calling thread until the response and its body have arrived; the
                // client is disposed after each call.
                HttpResponseMessage _Response = _Client.GetAsync(_Url).Result;
                string _Body = _Response.Content.ReadAsStringAsync().Result;
                if (!_Response.IsSuccessStatusCode) throw new Exception($"TomTom-Übergabe fehlgeschlagen: {(int)_Response.StatusCode} {_Body}");

                // Erfolg liefert eine leere Antwort, ein Fehler ein Objekt mit errorCode und errorMsg
                if (!string.IsNullOrWhiteSpace(_Body) && JToken.Parse(_Body) is JObject _Fehler && _Fehler["errorCode"] != null)
                    throw new Exception($"TomTom-Übergabe fehlgeschlagen: {_Fehler["errorCode"]} {_Fehler["errorMsg"]}");
            }
        }
    }
}
