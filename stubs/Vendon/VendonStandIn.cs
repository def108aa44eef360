// Stand-in for the Vendon telemetry service (what zenlera.Vending.Vendon.API.Client talks to): serves
// the machines of an account and the products of each machine from the JSON data file it is started with:
// {"token":"…","machines":[{"id":4711,"name":…}],"products":{"4711":[{"id":1,"stock_article":…,"selections":[…]}]}}
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace StandIns.Vendon
{
    public class VendonStandIn : HttpStandIn
    {
        private readonly JObject data;

        public VendonStandIn(string _DataFile)
        {
            data = JObject.Parse(File.ReadAllText(_DataFile));
        }

        protected override Tuple<int, string> Handle(StandInRequest _Request)
        {
            string header;
            if (!_Request.Headers.TryGetValue("Authorization", out header) || header != "Bearer " + (string)data["token"]) return Status(401);

            string[] parts = _Request.Path.Trim('/').Split('/');
            if (_Request.Method != "GET" || parts[0] != "machines") return Status(404);
            if (parts.Length == 1)
                return Status(200, new JObject { ["result"] = data["machines"] }.ToString());
            JToken products = data["products"]?[parts[1]];
            if (parts.Length == 3 && parts[2] == "products" && products != null)
                return Status(200, new JObject { ["result"] = products }.ToString());
            return Status(404);
        }
    }
}
