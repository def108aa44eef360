/*
 * Client of the Vensoft service: HTTP + JSON against the base address of the setting
 * "zenlera.Vending.Schnittstelle.Vensoft" / "BaseAddress" (or DefaultBaseAddress). It logs in once
 * and sends the token with every call; an expired token (401) leads to one new login and one retry
 * while AutoReconnect is set.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace zenlera.Vending.Vensoft.API
{
    /// <summary>
    /// An instance keeps the token and the resolved base address between calls; every public
    /// request goes through call, which logs in on first use.
    /// </summary>
    public class VensoftClient
    {
        /// <summary>
        /// Shared by all instances; it is read only when an instance has no base address of its own
        /// at its first send.
        /// </summary>
        public static string DefaultBaseAddress { get; set; }

        public long MandantId { get; }
        public bool AutoReconnect { get; set; } = true;

        private readonly string user;
        private readonly string password;
        private readonly bool isDebug;
        /// <summary>
        /// Not readonly: send fills it on the first request and keeps the value.
        /// </summary>
        private string baseAddress;
        /// <summary>
        /// Null means not logged in; login clears it first, and call logs in whenever it is null.
        /// </summary>
        private string token = null;

        public VensoftClient(string _User, string _Password, long _MandantId, bool _IsDebug, string _BaseAddress = null)
        {
            user = _User;
            password = _Password;
            MandantId = _MandantId;
            isDebug = _IsDebug;
            baseAddress = _BaseAddress;
        }

        /// <summary>
        /// meldet sich jetzt an; eine abgelehnte Anmeldung wirft eine VensoftException
        /// </summary>
        public bool validateLogin()
        {
            login();
            // Login either sets a token or throws, so whenever this line runs the result is true.
            return token != null;
        }

        /// <summary>
        /// Vensoft-Automatentyp zur Artikelnummer, null wenn unbekannt
        /// </summary>
        public long? GetMachineTypeByNum(string _Artikelnummer)
        {
            string body;
            // The article number is URL-escaped, and null becomes an empty segment; a 404 means
            // unknown and returns null before check, while any other non-2xx status throws.
            HttpStatusCode status = call("GET", "machinetypes/" + Uri.EscapeDataString(_Artikelnummer ?? ""), null, out body);
            if (status == HttpStatusCode.NotFound)
                return null;
            check(status, body);
            return JsonConvert.DeserializeObject<VensoftProxy.TransferObject>(body)?.Id;
        }

        public VensoftProxy.TransferObject CreateTransferObject(VensoftProxy.TransferObject _Object)
        {
            string body;
            HttpStatusCode status = call("POST", "objects", _Object, out body);
            check(status, body);
            return JsonConvert.DeserializeObject<VensoftProxy.TransferObject>(body);
        }

        /// <summary>
        /// aktualisiert nur die genannten Attribute des Objekts mit _Object.Id
        /// </summary>
        public VensoftProxy.TransferObject UpdateTransferObject(VensoftProxy.TransferObject _Object, params string[] _AttributeKeys)
        {
            string body;
            // The body wraps both parts, serialized as {"AttributeKeys":[...],"Object":{...}}, and
            // the path uses _Object.Id.
            HttpStatusCode status = call("PUT", "objects/" + _Object.Id, new { AttributeKeys = _AttributeKeys, Object = _Object }, out body);
            check(status, body);
            return JsonConvert.DeserializeObject<VensoftProxy.TransferObject>(body);
        }

        /// <summary>
        /// ersetzt die Produktliste des Automaten
        /// </summary>
        public void SetProducts(long _MachineId, CallSetProducts _Products)
        {
            string body;
            HttpStatusCode status = call("PUT", "machines/" + _MachineId + "/products", _Products, out body);
            check(status, body);
        }

        #region Private Methoden
        private void login()
        {
            // Cleared first so send attaches no old token to the login, and so a failed login
            // leaves the client logged out; the next call then logs in again.
            token = null;
            string body;
            // Uses send and not call, because call would start another login while token is null.
            HttpStatusCode status = send("POST", "login", new { Username = user, Password = password, MandantId = MandantId }, out body);
            if (status == HttpStatusCode.Unauthorized)
                throw new VensoftException("Die Anmeldung an Vensoft wurde abgelehnt (Benutzer \"" + user + "\").");
            check(status, body);
            // Only the Token property is read; a body without Token, or a JSON null, leaves token
            // null and leads to the exception below.
            token = JsonConvert.DeserializeAnonymousType(body ?? "", new { Token = "" })?.Token;
            if (token == null)
                throw new VensoftException("Vensoft hat bei der Anmeldung kein Token geliefert.");
        }

        private HttpStatusCode call(string _Method, string _Path, object _Body, out string _ResponseBody)
        {
            if (token == null)
                login();
            HttpStatusCode status = send(_Method, _Path, _Body, out _ResponseBody);
            // Example: an expired token gives 401, login fetches a new one and the request is sent
            // once more; a second 401 falls through to the throw below.
            if (status == HttpStatusCode.Unauthorized && AutoReconnect)
            {
                login();
                status = send(_Method, _Path, _Body, out _ResponseBody);
            }
            if (status == HttpStatusCode.Unauthorized)
                throw new VensoftException("Vensoft: die Anmeldung ist abgelaufen (401) " + _ResponseBody);
            return status;
        }

        private static void check(HttpStatusCode _Status, string _Body)
        {
            // Any status outside 200 to 299 throws with number, name and body; for example, 404
            // gives "Vensoft: 404 NotFound " followed by the body.
            if ((int)_Status < 200 || (int)_Status > 299)
                throw new VensoftException("Vensoft: " + (int)_Status + " " + _Status + " " + _Body);
        }

        private HttpStatusCode send(string _Method, string _Path, object _Body, out string _ResponseBody)
        {
            // The order is the constructor argument, then DefaultBaseAddress, then the stored
            // setting. The result is kept, so a blank setting makes every later call throw without
            // a new lookup.
            if (baseAddress == null)
                baseAddress = DefaultBaseAddress ?? Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Schnittstelle.Vensoft", "BaseAddress");
            if (string.IsNullOrWhiteSpace(baseAddress))
                throw new VensoftException("Keine Vensoft-Adresse hinterlegt");

            // TrimEnd keeps a base address that ends in a slash from producing a double slash
            // before the path.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(baseAddress.TrimEnd('/') + "/" + _Path);
            request.Method = _Method;
            request.Accept = "application/json";
            // During login the token is null, so no Authorization header is sent.
            if (token != null)
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            if (_Body != null)
            {
                string json = JsonConvert.SerializeObject(_Body);
                if (isDebug) System.Diagnostics.Trace.WriteLine("Vensoft " + _Method + " " + _Path + ": " + json);
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                request.ContentType = "application/json; charset=utf-8";
                // ContentLength is the UTF-8 byte count, which exceeds the character count for
                // non-ASCII text.
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                // Error statuses come back as a response instead of an exception, so callers see
                // 401 or 404 as a status; a WebException without a response, such as a failed
                // connection, is not caught.
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                _ResponseBody = reader.ReadToEnd();
                if (isDebug) System.Diagnostics.Trace.WriteLine("Vensoft " + (int)response.StatusCode + ": " + _ResponseBody);
                return response.StatusCode;
            }
        }
        #endregion
    }
}
