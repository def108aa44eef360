/*
 * The start: does the ERP host's part and no more. It creates the stand-in Mandant over the data
 * stand-in, registers the rows of the input file, calls the one entry point the input names the way
 * the host does, and prints what came back and the statements that were executed.
 *   mono Example.exe input.json        (entry: macro | function | process | dcm | com)
 *   mono Example.exe --evadts audit.txt
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared.Customizing;
using Sagede.OfficeLine.Shared.RealTimeData.BusinessProcesses;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;

namespace zenlera.Vending.Example
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Example.exe input.json | --evadts audit.txt");
                return 2;
            }
            if (args[0] == "--evadts") return EvaDts.Show(args[1]);

            var input = JObject.Parse(File.ReadAllText(args[0]));
            var db = new StandInDatabase();
            foreach (var fragment in (input["rows"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                db.AddRows(fragment.Name, fragment.Value.Select(r => (object)r.ToObject<Dictionary<string, object>>()).ToArray());
            var mandant = new Mandant((short)(input.Value<int?>("mandant") ?? 1), db);
            zenlera.Vending.Core.AppCore.Mandant = mandant;
            if (input["vensoft"] is JObject vensoft) StartVensoft(vensoft);

            Type type = FindType((string)input["class"]);
            switch ((string)input["entry"])
            {
                case "macro":
                    {
                        var macro = (MacroProcessBase)Activator.CreateInstance(type);
                        macro.HostInit(mandant, Values(input["values"]), Values(input["oldValues"]), Values(input["parentValues"]), input.Value<bool?>("isUpdate") ?? false);
                        var parameters = new NamedParameters();
                        foreach (var p in Values(input["parameters"]) ?? new Dictionary<string, object>()) parameters.Add(p.Key, p.Value?.ToString());
                        var result = macro.HostRun(parameters, out bool cancel, out string cancelMessage);
                        Console.WriteLine("Parameters:");
                        foreach (NamedParameter p in result ?? parameters) Console.WriteLine($"  {p.Name} = {p.Value}");
                        Console.WriteLine($"Cancel: {cancel}{(string.IsNullOrEmpty(cancelMessage) ? "" : " (" + cancelMessage + ")")}");
                        break;
                    }
                case "function":
                    {
                        var function = (AppLibraryExecuteBase)Activator.CreateInstance(type);
                        var data = new DataContainer();
                        foreach (var p in Values(input["data"]) ?? new Dictionary<string, object>()) data[p.Key] = p.Value;
                        string returned = function.HostRun(mandant, (string)input["function"], data);
                        Console.WriteLine("Returned: " + returned);
                        Console.WriteLine("Data:");
                        foreach (string name in function.HostData.Names) Console.WriteLine($"  {name} = {Show(function.HostData[name])}");
                        break;
                    }
                case "process":
                    {
                        var process = (BusinessProcessBase)Activator.CreateInstance(type);
                        var rows = process.HostRun(mandant, Values(input["parameters"]));
                        Console.WriteLine("Rows:");
                        foreach (var row in rows) Console.WriteLine("  " + string.Join(", ", row.Columns.Select(c => $"{c}={Show(row[c])}")));
                        break;
                    }
                case "dcm":
                    {
                        var context = (IDcmContext)Build(type, input["context"] as JObject, mandant);
                        bool ok = new DCMListener().Entry(context);
                        Console.WriteLine("Entry: " + ok);
                        break;
                    }
                case "com":
                    {
                        var argsIn = (input["args"] as JArray)?.ToList() ?? new List<JToken>();
                        var method = type.GetMethods().First(m => m.Name == (string)input["method"]
                            && m.GetParameters().Count(p => !IsMandant(p.ParameterType)) == argsIn.Count);
                        int next = 0;
                        var values = method.GetParameters().Select(p => IsMandant(p.ParameterType) ? mandant : Arg(p.ParameterType, argsIn[next++], mandant)).ToArray();
                        object instance = method.IsStatic ? null : Activator.CreateInstance(type);
                        // "init": the method the host calls with the Mandant before the entry point (Init, InitOL)
                        if (input["init"] != null) type.GetMethod((string)input["init"]).Invoke(instance, new object[] { mandant });
                        object returned = method.Invoke(instance, values);
                        Console.WriteLine("Returned: " + (returned is string s ? s : JsonConvert.SerializeObject(returned)));
                        // "then": further calls on the same instance, e.g. Save after Create_OL, or property getters (get_Betreff)
                        foreach (JObject call in (input["then"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                        {
                            var callArgs = (call["args"] as JArray)?.ToList() ?? new List<JToken>();
                            var m = type.GetMethods().First(x => x.Name == (string)call["method"] && x.GetParameters().Length == callArgs.Count);
                            object r = m.Invoke(instance, m.GetParameters().Select((p, i) => Arg(p.ParameterType, callArgs[i], mandant)).ToArray());
                            Console.WriteLine($"{call["method"]}: " + (r is string rs ? rs : JsonConvert.SerializeObject(r)));
                        }
                        break;
                    }
                default:
                    throw new ArgumentException("entry must be macro, function, process, dcm or com");
            }

            Console.WriteLine("Executed:");
            foreach (var command in db.Executed)
                Console.WriteLine($"  {string.Join(" ", command.Text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))}"
                    + (command.Parameters.Count > 0 ? "  [" + string.Join(", ", command.Parameters.Select(p => $"{p.Key}={p.Value ?? "NULL"}")) + "]" : "")
                    + (command.RolledBack ? "  (rolled back)" : ""));
            return 0;
        }

        private static string Show(object value) => value is string || value == null ? (string)value ?? "NULL" : JsonConvert.SerializeObject(value);

        // An argument or property value: a JSON object for a host type that takes the Mandant (for an interface such as
        // the COM document AbfBeleg, the stand-in class behind it) becomes that object built from it.
        private static object Arg(Type t, JToken value, Mandant mandant)
        {
            if (t.IsInterface && value is JObject)
                t = LoadableTypes(t.Assembly).First(x => x.Namespace?.StartsWith("Sagede") == true && x.IsClass && t.IsAssignableFrom(x));
            return value is JObject jo && t.GetConstructors().Any(c => c.GetParameters().Any(p => IsMandant(p.ParameterType)))
                ? Build(t, jo, mandant) : value.ToObject(t);
        }

        // The stand-in assembly also holds WPF types, which Mono cannot load (hence also the host namespace filter above).
        private static IEnumerable<Type> LoadableTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); }
        }

        // The Vensoft service the entry talks to: its stand-in server on 127.0.0.1 at the port of the input
        // (the setting zenlera.Vending.Schnittstelle.Vensoft/BaseAddress in the rows points there); stops with the program.
        private static void StartVensoft(JObject v)
        {
            var server = new StandIns.Vensoft.VensoftStandIn((string)v["user"], (string)v["password"]);
            foreach (var t in (v["machineTypes"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()) server.MachineTypes[t.Name] = (long)t.Value;
            server.Start((int)v["port"]);
        }

        private static bool IsMandant(Type t) => t == typeof(Mandant) || t == typeof(Sagede.OfficeLine.Interop90.Mandant);

        private static Dictionary<string, object> Values(JToken token) => (token as JObject)?.ToObject<Dictionary<string, object>>();

        private static Type FindType(string name) =>
            new[] { typeof(DCMListener).Assembly, typeof(Mandant).Assembly }.Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new ArgumentException("unknown class " + name);

        // A context or a value held by it: created with the Mandant where it takes one, then filled from the input.
        private static object Build(Type type, JObject values, Mandant mandant)
        {
            // the constructor taking only the Mandant, else one whose other parameters are all named in the input
            var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().All(p => IsMandant(p.ParameterType)))
                ?? type.GetConstructors().First(c => c.GetParameters().All(p => IsMandant(p.ParameterType) || values?.GetValue(p.Name, StringComparison.OrdinalIgnoreCase) != null));
            var args = ctor.GetParameters().Where(p => !IsMandant(p.ParameterType)).Select(p => p.Name).ToList();
            object o = ctor.Invoke(ctor.GetParameters().Select(p => IsMandant(p.ParameterType) ? mandant : Arg(p.ParameterType, values.GetValue(p.Name, StringComparison.OrdinalIgnoreCase), mandant)).ToArray());
            foreach (var v in values?.Properties().Where(v => !args.Contains(v.Name, StringComparer.OrdinalIgnoreCase)) ?? Enumerable.Empty<JProperty>())
            {
                var prop = type.GetProperty(v.Name);
                prop.SetValue(o, Arg(prop.PropertyType, v.Value, mandant));
            }
            var mandantProp = type.GetProperty("Mandant");
            if (mandantProp?.CanWrite == true && values?["Mandant"] == null) mandantProp.SetValue(o, mandant);
            return o;
        }
    }
}
