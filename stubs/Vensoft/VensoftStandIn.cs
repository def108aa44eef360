// Stand-in for the Vensoft telemetry service (what zenlera.Vending.Vensoft.API.VensoftClient talks to):
// login with a token, machine types by article number, an in-memory store of the objects it is sent
// (key accounts, sites, machines) that gives them ids and answers from them, product lists per machine.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns.Vensoft
{
    public class VensoftStandIn : HttpStandIn
    {
        private readonly string user;
        private readonly string password;
        private int tokenNumber = 0;
        private string token = null;
        private long nextId = 100000000000000001;

        /// <summary>Vensoft machine type per article number.</summary>
        public Dictionary<string, long> MachineTypes { get; } = new Dictionary<string, long>();
        /// <summary>The objects sent, by id (Id, TypeId, Attributes[{Key, Value}]).</summary>
        public Dictionary<long, JObject> Objects { get; } = new Dictionary<long, JObject>();
        /// <summary>The product list last set per machine id ({"Products":{...}}).</summary>
        public Dictionary<long, JObject> Products { get; } = new Dictionary<long, JObject>();

        public VensoftStandIn(string _User, string _Password)
        {
            user = _User;
            password = _Password;
        }

        /// <summary>The current token becomes invalid: the next call answers 401.</summary>
        public void ExpireToken() => token = null;

        /// <summary>The value of an attribute of a stored object (null when missing).</summary>
        public JToken Attribute(long _Id, string _Key) =>
            (Objects[_Id]["Attributes"] as JArray)?.FirstOrDefault(a => (string)a["Key"] == _Key)?["Value"];

        protected override Tuple<int, string> Handle(StandInRequest _Request)
        {
            string[] parts = _Request.Path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (_Request.Method == "POST" && parts[0] == "login")
            {
                var login = JObject.Parse(_Request.Body);
                if ((string)login["Username"] != user || (string)login["Password"] != password) return Status(401);
                token = "t" + (++tokenNumber);
                return Status(200, JsonConvert.SerializeObject(new { Token = token }));
            }
            string header;
            if (token == null || !_Request.Headers.TryGetValue("Authorization", out header) || header != "Bearer " + token) return Status(401);

            lock (Objects)
            {
                if (_Request.Method == "GET" && parts[0] == "machinetypes" && parts.Length == 2)
                    return MachineTypes.TryGetValue(parts[1], out long typeId) ? Status(200, JsonConvert.SerializeObject(new { Id = typeId })) : Status(404);
                if (_Request.Method == "POST" && parts[0] == "objects" && parts.Length == 1)
                {
                    var o = JObject.Parse(_Request.Body);
                    long id = nextId++;
                    o["Id"] = id;
                    Objects[id] = o;
                    return Status(200, o.ToString(Formatting.None));
                }
                if (_Request.Method == "PUT" && parts[0] == "objects" && parts.Length == 2)
                {
                    if (!long.TryParse(parts[1], out long id) || !Objects.ContainsKey(id)) return Status(404);
                    var call = JObject.Parse(_Request.Body);
                    var stored = (JArray)Objects[id]["Attributes"];
                    foreach (string key in call["AttributeKeys"].Select(k => (string)k))
                    {
                        var sent = (call["Object"]["Attributes"] as JArray)?.FirstOrDefault(a => (string)a["Key"] == key);
                        if (sent == null) continue;
                        stored.Where(a => (string)a["Key"] == key).ToList().ForEach(a => a.Remove());
                        stored.Add(sent.DeepClone());
                    }
                    return Status(200, Objects[id].ToString(Formatting.None));
                }
                if (_Request.Method == "PUT" && parts[0] == "machines" && parts.Length == 3 && parts[2] == "products")
                {
                    Products[long.Parse(parts[1])] = JObject.Parse(_Request.Body);
                    return Status(200, "{}");
                }
            }
            return Status(404);
        }
    }
}
