/*
 * Stand-in for the TomTom WEBFLEET.connect service (the "extern" endpoint that takes destination orders), which
 * can't be had here. It listens on 127.0.0.1 only, keeps every order it is sent and answers from them:
 *   GET {BaseAddress}extern?account=&username=&password=&apikey=&action=sendDestinationOrderExtern&orderid=&...
 *       -> empty body on success; {"errorCode":..,"errorMsg":..} for wrong credentials, a missing orderid or an
 *          orderid it already holds
 *   GET {BaseAddress}extern?...&action=showOrderReportExtern[&orderid=] -> JSON array of the kept orders
 * The error codes are this stand-in's own. Orders are the query parameters as sent (without the credentials).
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns.TomTom
{
    public class TomTomStandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string account, username, password, apiKey;
        private readonly List<Dictionary<string, string>> orders = new List<Dictionary<string, string>>();

        /// <summary>Base address to put into the client's setting, ends with "/".</summary>
        public string BaseAddress { get; }

        /// <summary>Copy of the orders received so far, in order of arrival.</summary>
        public List<Dictionary<string, string>> Orders { get { lock (orders) return orders.Select(o => new Dictionary<string, string>(o)).ToList(); } }

        /// <summary>Listens on the port given, else on a free one.</summary>
        public TomTomStandInServer(string _Account, string _Username, string _Password, string _ApiKey, int _Port = 0)
        {
            account = _Account; username = _Username; password = _Password; apiKey = _ApiKey;
            TcpListener probe = new TcpListener(IPAddress.Loopback, _Port);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseAddress = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { return; }
                string body = Answer(ctx.Request);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath.TrimEnd('/').EndsWith("/extern") ? 200 : 404;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        private static string Error(int code, string msg) => JsonConvert.SerializeObject(new { errorCode = code, errorMsg = msg });

        private string Answer(HttpListenerRequest request)
        {
            var q = request.QueryString;
            if (q["account"] != account || q["username"] != username || q["password"] != password || q["apikey"] != apiKey)
                return Error(1, "authentication failed");

            Dictionary<string, string> order = q.AllKeys.Where(k => k != null && k != "account" && k != "username" && k != "password" && k != "apikey")
                .ToDictionary(k => k, k => q[k]);
            lock (orders)
            {
                switch (q["action"])
                {
                    case "sendDestinationOrderExtern":
                        if (string.IsNullOrEmpty(q["orderid"])) return Error(2, "orderid missing");
                        if (orders.Any(o => o["orderid"] == q["orderid"])) return Error(3, "order " + q["orderid"] + " already exists");
                        orders.Add(order);
                        return "";
                    case "showOrderReportExtern":
                        return JsonConvert.SerializeObject(orders.Where(o => q["orderid"] == null || o["orderid"] == q["orderid"]));
                    default:
                        return Error(4, "unknown action");
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
