/*
 * The start: does the ERP host's part and no more. It creates the stand-in Mandant over the data
 * stand-in, registers the rows of the input file, calls the one entry point the input names the way
 * the host does, and prints what came back and the statements that were executed.
 *   mono Example.exe input.json        (entry: macro | function | process | dcm | com)
 *   mono Example.exe --evadts audit.txt
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using combit.Reporting;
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
            foreach (var price in (input["vkPreise"] as JArray) ?? new JArray()) db.VKPreise.Add(price.ToObject<StandInVKPreis>());
            var mandant = new Mandant((short)(input.Value<int?>("mandant") ?? 1), db);
            zenlera.Vending.Core.AppCore.Mandant = mandant;
            if (input["vensoft"] is JObject vensoft) StartVensoft(vensoft);
            // the TomTom service: its stand-in server on 127.0.0.1 at the port of the input (setting zenlera.Vending.Schnittstelle.TomTom/BaseAddress)
            var tomtom = input["tomtom"] is JObject tt ? new StandIns.TomTom.TomTomStandInServer((string)tt["account"], (string)tt["username"], (string)tt["password"], (string)tt["apikey"], (int)tt["port"]) : null;

            Type type = FindType((string)input["class"]);
            switch ((string)input["entry"])
            {
                case "macro":
                    {
                        var macro = (MacroProcessBase)Activator.CreateInstance(type);
                        macro.HostInit(mandant, Values(input["values"]), Values(input["oldValues"]), Values(input["parentValues"]), input.Value<bool?>("isUpdate") ?? false);
                        var parameters = (NamedParameters)Arg(typeof(NamedParameters), input["parameters"] ?? new JObject(), mandant);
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
                        object instance = type.GetMethods().Any(m => m.Name == (string)input["method"] && m.IsStatic) ? null : Activator.CreateInstance(type);
                        // "init": the method the host calls with the Mandant before the entry point (Init, InitOL)
                        if (input["init"] != null) type.GetMethod((string)input["init"]).Invoke(instance, new object[] { mandant });
                        Console.WriteLine("Returned: " + Show(Call(instance, type, (string)input["method"], input["args"], mandant)));
                        // "then": further calls on the same instance (the class for static methods), e.g. Save after Create_OL, or property getters (get_Betreff),
                        // or on what a property path leads to (Objekte.AddNew)
                        foreach (JObject call in (input["then"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                        {
                            string[] path = ((string)call["method"]).Split('.');
                            object target = path.Take(path.Length - 1).Aggregate(instance, (o, name) => o.GetType().GetProperty(name).GetValue(o));
                            Console.WriteLine($"{call["method"]}: " + Show(Call(target, path.Length > 1 ? target.GetType() : type, path.Last(), call["args"], mandant)));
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
            foreach (var ll in ListLabel.Recorded)
            {
                Console.WriteLine($"List & Label: {ll.Action}, label {ll.ProjectType} ({ll.ProjectStream?.Length ?? 0} bytes), printer {ll.PrinterName ?? "NULL"}, "
                    + $"copies {ll.ProjectParameters["LL.IssueCount"].Value ?? "NULL"}, preview {ll.AutoDestination == LlPrintMode.Preview}");
                foreach (DataTable table in (IEnumerable)(ll.DataSource as DataSet)?.Tables ?? new DataTable[0]) Console.WriteLine($"  {table.TableName}: {table.Rows.Count} rows");
            }
            foreach (var b in db.SavedBuchungen)
                Console.WriteLine($"Stock booking: {b.Artikelnummer}, {b.Von?.PlatzID.ToString() ?? "-"} -> {b.Nach?.PlatzID.ToString() ?? "-"}, {b.MengeBasis} ({b.Bewegungsart})");
            foreach (var b in db.SavedBelege)
            {
                Console.WriteLine($"Document: {b.Kennzeichen}, {b.A0Konto}");
                foreach (var p in b.Positionen) Console.WriteLine($"  {p.Positionsnummer} {p.Positionstyp} {p.Artikelnummer} {p.Menge} x {p.Einzelpreis}");
            }
            tomtom?.Dispose();
            return 0;
        }

        // A returned value as text; an object that refers to itself (a machine through Parent) prints without the loop
        private static string Show(object value) => value is string || value == null ? (string)value ?? "NULL"
            : JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });

        // The method of that name whose parameters take the JSON values (a string only for a string or value parameter),
        // with the Mandant where it takes one
        private static object Call(object target, Type type, string name, JToken args, Mandant mandant)
        {
            var values = (args as JArray)?.ToList() ?? new List<JToken>();
            var method = type.GetMethods().First(m => m.Name == name && Takes(m, values));
            int next = 0;
            return method.Invoke(target, method.GetParameters().Select(p => IsMandant(p.ParameterType) ? mandant : Arg(p.ParameterType, values[next++], mandant)).ToArray());
        }

        private static bool Takes(MethodInfo m, List<JToken> values)
        {
            var parameters = m.GetParameters().Where(p => !IsMandant(p.ParameterType)).ToList();
            return parameters.Count == values.Count
                && parameters.Zip(values, (p, v) => v.Type != JTokenType.String || p.ParameterType == typeof(string) || p.ParameterType.IsValueType).All(x => x);
        }

        // An argument or property value: a JSON object for a host type that takes the Mandant (for an interface such as
        // the COM document AbfBeleg, the stand-in class behind it) becomes that object built from it.
        private static object Arg(Type t, JToken value, Mandant mandant)
        {
            if (t == typeof(NamedParameters) && value is JObject named)
            {
                var parameters = new NamedParameters();
                foreach (var p in named.Properties()) parameters.Add(p.Name, p.Value.ToObject<object>());
                return parameters;
            }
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

        // A context or a value held by it: created with the Mandant (and the object that holds it, a position's document)
        // where it takes them, then filled from the input.
        private static object Build(Type type, JObject values, Mandant mandant, object owner = null)
        {
            Func<ParameterInfo, object> given = p => IsMandant(p.ParameterType) ? mandant : p.ParameterType.IsInstanceOfType(owner) ? owner : null;
            // the constructor taking only those, else one whose other parameters are all named in the input
            var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().All(p => given(p) != null))
                ?? type.GetConstructors().First(c => c.GetParameters().All(p => given(p) != null || values?.GetValue(p.Name, StringComparison.OrdinalIgnoreCase) != null));
            var args = ctor.GetParameters().Where(p => given(p) == null).Select(p => p.Name).ToList();
            object o = ctor.Invoke(ctor.GetParameters().Select(p => given(p) ?? Arg(p.ParameterType, values.GetValue(p.Name, StringComparison.OrdinalIgnoreCase), mandant)).ToArray());
            foreach (var v in values?.Properties().Where(v => !args.Contains(v.Name, StringComparer.OrdinalIgnoreCase)) ?? Enumerable.Empty<JProperty>())
            {
                var prop = type.GetProperty(v.Name);
                if (prop.CanWrite) prop.SetValue(o, Arg(prop.PropertyType, v.Value, mandant));
                // a read-only list (Beleg.Positionen, SerienNummernCollection): each item goes into the list the object holds
                else if (prop.GetValue(o) is IList list)
                {
                    Type itemType = list.GetType().GetGenericArguments()[0];
                    foreach (var item in v.Value) list.Add(item is JObject jo ? Build(itemType, jo, mandant, o) : item.ToObject(itemType));
                }
                // user properties: through the setter the host uses
                else foreach (var u in ((JObject)v.Value).Properties()) type.GetMethod("set_UserProperty").Invoke(o, new[] { u.Name, u.Value.ToObject<object>() });
            }
            var mandantProp = type.GetProperty("Mandant");
            if (mandantProp?.CanWrite == true && values?["Mandant"] == null) mandantProp.SetValue(o, mandant);
            return o;
        }
    }
}
