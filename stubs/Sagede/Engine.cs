// Stand-in for the ERP host's engine (Sagede.OfficeLine.Engine): the company object Mandant with its
// device, user, currencies and periods, the app-library base class and the DCM engine contexts;
// and for the COM side (Sagede.OfficeLine.Interop90).
using System;
using System.Collections.Generic;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared.Customizing;

namespace Sagede.OfficeLine.Interop90
{
    /// <summary>The company object as the COM front end hands it over.</summary>
    public interface Mandant { }
}

namespace Sagede.OfficeLine.Engine
{
    /// <summary>The company (Mandant) over a database stand-in. Implements the COM interface so that a cast converts.</summary>
    public class Mandant : Sagede.OfficeLine.Interop90.Mandant
    {
        private static int nextConnectionId = 0;

        public Mandant(short id, StandInDatabase db, string userName = "Tester")
        {
            Id = id;
            Database = db;
            MainDevice = new GenericDevice(db, userName);
            Benutzer = new Benutzer(db, userName);
            MultiUserServiceMain = new MultiUserService(++nextConnectionId);
        }

        public short Id { get; }
        /// <summary>The database stand-in this company works on.</summary>
        public StandInDatabase Database { get; }
        public GenericDevice MainDevice { get; }
        public Benutzer Benutzer { get; }
        public MultiUserService MultiUserServiceMain { get; }
        public WaehrungsManager WaehrungsManager { get; } = new WaehrungsManager();
        public PeriodenManager PeriodenManager { get; } = new PeriodenManager();

        /// <summary>DCM handlers of this company; ExecuteDCM2 calls them in order.</summary>
        public List<IDcmCallback> DcmCallbacks { get; } = new List<IDcmCallback>();

        /// <summary>Runs the user-defined DCM list <paramref name="name"/> with the context on every registered handler.</summary>
        public void ExecuteDCM2(string name, DcmContextEngine2 context)
        {
            context.ListId = DcmDefinitionManager.DcmListId.VarDcmUserDefined;
            context.Listname = name;
            context.Mandant = this;
            foreach (var callback in DcmCallbacks)
                if (!callback.Entry(context)) break;
        }
    }

    /// <summary>The logged-in user with a per-user preference store.</summary>
    public class Benutzer
    {
        private readonly StandInDatabase db;

        internal Benutzer(StandInDatabase db, string name) { this.db = db; Name = name; }

        public string Name { get; }

        private string Key(string app, string module, string resource, string property) => string.Join("/", Name, app, module, resource, property);

        public string GetPreference(string app, string module, string resource, string property, string defaultValue)
            => db.Preferences.TryGetValue(Key(app, module, resource, property), out var v) ? v : defaultValue;

        /// <summary>Stores the value; null removes the entry.</summary>
        public void SetPreference(string app, string module, string resource, string property, string value)
        {
            if (value == null) db.Preferences.Remove(Key(app, module, resource, property));
            else db.Preferences[Key(app, module, resource, property)] = value;
        }
    }

    public class MultiUserService
    {
        internal MultiUserService(int connectionId) { ConnectionId = connectionId; }
        public int ConnectionId { get; }
    }

    /// <summary>Currencies of the company; the company currency is EUR unless set otherwise.</summary>
    public class WaehrungsManager
    {
        private readonly Dictionary<string, Waehrung> waehrungen = new Dictionary<string, Waehrung>(StringComparer.OrdinalIgnoreCase);

        internal WaehrungsManager() { Add(WaehrungMandant = new Waehrung("EUR", 1)); }

        public IReadOnlyDictionary<string, Waehrung> Waehrungen => waehrungen;
        public Waehrung WaehrungMandant { get; set; }

        /// <summary>Adds (or replaces) a currency.</summary>
        public void Add(Waehrung waehrung) => waehrungen[waehrung.Wkz] = waehrung;

        public bool IsFremdwaehrung(string wkz, int periode) => !string.Equals(wkz, WaehrungMandant.Wkz, StringComparison.OrdinalIgnoreCase);

        public Waehrung GetWaehrung(string wkz) => wkz != null && waehrungen.TryGetValue(wkz, out var w) ? w : null;

        /// <summary>Rate = units of the foreign currency per unit of the company currency; result rounded to 2 places.</summary>
        public decimal ConvertToEigenwaehrung(decimal value, Waehrung waehrung, double kurs, int periode)
            => kurs == 0 ? value : Math.Round(value / (decimal)kurs, 2, MidpointRounding.AwayFromZero);
    }

    public class Waehrung
    {
        public Waehrung(string wkz, double? kurs = null) { Wkz = wkz; Kurs = kurs; }
        public string Wkz { get; }
        /// <summary>The rate GetRate gives for every period (null = no rate).</summary>
        public double? Kurs { get; set; }
        public double? GetRate(short mandant, int periode) => Kurs;
    }

    public class PeriodenManager
    {
        internal PeriodenManager() { }
        public Perioden Perioden { get; } = new Perioden();
    }

    /// <summary>Calendar-month periods: the number of a date is year * 100 + month (2024-03-15 → 202403).</summary>
    public class Perioden
    {
        internal Perioden() { }
        public int? Date2Periode(DateTime date) => date.Year * 100 + date.Month;
    }

    /// <summary>Base of the app-library functions the host calls with Mandant, function name and data.</summary>
    public abstract class AppLibraryExecuteBase
    {
        protected Mandant Mandant { get; private set; }
        protected string FunctionName { get; private set; }
        protected DataContainer Data { get; set; }
        protected abstract string Execute();

        /// <summary>Driver for the example and tests: does the host's part and calls Execute.</summary>
        public string HostRun(Mandant mandant, string functionName, DataContainer data)
        {
            Mandant = mandant;
            FunctionName = functionName;
            Data = data;
            return Execute();
        }

        /// <summary>Data after HostRun (the function may replace it).</summary>
        public DataContainer HostData => Data;
    }

    public enum ArtikelMengenart { Basismenge, Handelsmenge, Verpackungsmenge, Verkauf }

    /// <summary>DCM context of the engine with a parameter bag.</summary>
    public class DcmContextEngine : IDcmContext
    {
        public DcmContextEngine(Mandant mandant, string listname, Bag parameterBag = null)
        {
            Mandant = mandant;
            Listname = listname;
            ParameterBag = parameterBag ?? new Bag();
        }

        public DcmDefinitionManager.DcmListId ListId => DcmDefinitionManager.DcmListId.VarDcmUserDefined;
        public string Listname { get; }
        public Mandant Mandant { get; }
        public Bag ParameterBag { get; }
    }

    /// <summary>DCM context for user-defined lists run through Mandant.ExecuteDCM2 (which fills the members).</summary>
    public class DcmContextEngine2 : IDcmContext
    {
        public DcmContextEngine2() { }
        public DcmDefinitionManager.DcmListId ListId { get; internal set; }
        public string Listname { get; internal set; }
        public Mandant Mandant { get; internal set; }
    }
}
