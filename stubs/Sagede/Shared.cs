// Stand-in for the ERP host's shared layer: quantity conversion (Sagede.OfficeLine.Shared), DCM
// customizing (Shared.Customizing), the macro and business-process base classes with their host
// drivers (Shared.RealTimeData.*) and the named parameters of the real-time data (Sagede.Shared.RealTimeData.Common).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared.Customizing;
using Sagede.Shared.RealTimeData.Common;

namespace Sagede.OfficeLine.Shared
{
    public static class ArtikelMengen
    {
        /// <summary>toBasis: menge * faktor, else menge / faktor (a factor of 0 counts as 1); rounded to nks places.</summary>
        public static decimal Transform(decimal menge, decimal faktor, bool toBasis, short nks)
        {
            if (faktor == 0) faktor = 1;
            return Math.Round(toBasis ? menge * faktor : menge / faktor, nks, MidpointRounding.AwayFromZero);
        }
    }
}

namespace Sagede.OfficeLine.Shared.Customizing
{
    public interface IDcmContext
    {
        DcmDefinitionManager.DcmListId ListId { get; }
        string Listname { get; }
    }

    public interface IDcmCallback
    {
        bool Entry(IDcmContext context);
    }

    public static class DcmDefinitionManager
    {
        public enum DcmListId { VarDcmUserDefined, BelegLesenDatenbeschaffung, BelegNachBerechnungenSchreiben, EKBelegLesenDatenbeschaffungEnde, LagerplatzbuchungSpeichernEnde, ReportingRenderBericht }
    }

    /// <summary>DCM context after a report was rendered (ReportingRenderBericht).</summary>
    public class DcmContextReportAfterRender : IDcmContext
    {
        public DcmContextReportAfterRender(Mandant mandant, string reportKey, NamedParameters parameters)
        {
            Mandant = mandant; ReportKey = reportKey; Parameters = parameters;
        }
        public DcmDefinitionManager.DcmListId ListId => DcmDefinitionManager.DcmListId.ReportingRenderBericht;
        public string Listname => ListId.ToString();
        public Mandant Mandant { get; }
        public string ReportKey { get; }
        public NamedParameters Parameters { get; }
    }
}

namespace Sagede.OfficeLine.Shared.RealTimeData.MacroProcess
{
    /// <summary>Base of the macros: the host provides Mandant and the record values, then calls Prepare and Execute.</summary>
    public abstract class MacroProcessBase
    {
        private IDictionary<string, object> newValues, oldValues, parentValues;

        protected Mandant Mandant { get; private set; }
        protected abstract string Name { get; }
        protected abstract void Prepare();
        protected abstract NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage);
        protected bool IsUpdateRecord { get; private set; }

        private static bool TryGet(IDictionary<string, object> values, string name, out object value)
        {
            value = null;
            if (values == null) return false;
            var key = values.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            if (key == null) return false;
            value = values[key];
            return true;
        }

        /// <summary>The field's new value, else its old value; a field the record does not have throws.</summary>
        protected object GetNewOrOldValue(string name)
        {
            if (TryGet(newValues, name, out var v) || TryGet(oldValues, name, out v)) return v;
            throw new KeyNotFoundException("Feld \"" + name + "\" ist im Datensatz nicht vorhanden.");
        }

        /// <summary>The parent record's field; a field the parent does not have throws.</summary>
        protected object GetNewOrOldValueFromParent(string name)
        {
            if (TryGet(parentValues, name, out var v)) return v;
            throw new KeyNotFoundException("Feld \"" + name + "\" ist im übergeordneten Datensatz nicht vorhanden.");
        }

        /// <summary>The field's new value, or null.</summary>
        protected object TryGetNewValue(string name) => TryGet(newValues, name, out var v) ? v : null;

        /// <summary>Driver for the example and tests: sets what the host provides.</summary>
        public void HostInit(Mandant m, IDictionary<string, object> newValues = null, IDictionary<string, object> oldValues = null,
            IDictionary<string, object> parentValues = null, bool isUpdateRecord = false)
        {
            Mandant = m;
            this.newValues = newValues;
            this.oldValues = oldValues;
            this.parentValues = parentValues;
            IsUpdateRecord = isUpdateRecord;
        }

        /// <summary>Driver for the example and tests: Prepare, then Execute.</summary>
        public NamedParameters HostRun(NamedParameters parameters, out bool cancel, out string cancelMessage)
        {
            cancel = false;
            cancelMessage = null;
            Prepare();
            return Execute(parameters, ref cancel, ref cancelMessage);
        }
    }
}

namespace Sagede.OfficeLine.Shared.RealTimeData.BusinessProcesses
{
    public abstract class BusinessProcessBase
    {
        protected BusinessProcessParameters Parameters { get; private set; }
        protected abstract string Name { get; }
        protected abstract RowSet GetData(RowSet rows);
        protected abstract Row GetTotalLine(RowSet originalData, RowSet handledData, RowSet totalLineData);
        protected abstract void Prepare();
        protected abstract void ValidateResult(BusinessProcessResult result);

        /// <summary>Driver for the example and tests: sets the parameters, then Prepare, GetData and ValidateResult.</summary>
        public RowSet HostRun(Mandant m, IDictionary<string, object> parameters, RowSet rows = null)
        {
            Parameters = new BusinessProcessParameters(parameters);
            Prepare();
            var result = GetData(rows ?? new RowSet());
            ValidateResult(new BusinessProcessResult());
            return result;
        }
    }

    public class BusinessProcessParameters
    {
        private readonly Dictionary<string, BusinessProcessParameter> items = new Dictionary<string, BusinessProcessParameter>(StringComparer.OrdinalIgnoreCase);

        internal BusinessProcessParameters(IDictionary<string, object> values)
        {
            if (values != null) foreach (var kv in values) items[kv.Key] = new BusinessProcessParameter(kv.Value);
        }

        /// <summary>The parameter, or null.</summary>
        public BusinessProcessParameter TryGetItem(string name) => items.TryGetValue(name, out var p) ? p : null;
    }

    public class BusinessProcessParameter
    {
        internal BusinessProcessParameter(object value) { Value = value; }
        public object Value { get; }
    }

    public class BusinessProcessResult { }

    public class RowSet : IEnumerable<Row>
    {
        private readonly List<Row> rows = new List<Row>();
        public void Add(Row row) => rows.Add(row);
        public int Count => rows.Count;
        public Row this[int i] => rows[i];
        public IEnumerator<Row> GetEnumerator() => rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => rows.GetEnumerator();
    }

    public class Row
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The column's value; null for a column not set.</summary>
        public object this[string column]
        {
            get => values.TryGetValue(column, out var v) ? v : null;
            set => values[column] = value;
        }
        public IEnumerable<string> Columns => values.Keys;
    }
}

namespace Sagede.Shared.RealTimeData.Common
{
    /// <summary>Named parameters of a macro; values are strings (invariant culture).</summary>
    public class NamedParameters : IEnumerable<NamedParameter>
    {
        private readonly List<NamedParameter> items = new List<NamedParameter>();

        /// <summary>Adds a parameter; the value is kept as invariant text (dates as yyyy-MM-ddTHH:mm:ss).</summary>
        public NamedParameter Add(string name, object value)
        {
            var p = new NamedParameter(name) { Value = NamedParameter.ToText(value) };
            items.Add(p);
            return p;
        }

        /// <summary>The parameter, or null.</summary>
        public NamedParameter TryGetItem(string name) => items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<NamedParameter> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class NamedParameter
    {
        public NamedParameter(string name) { Name = name; }

        public string Name { get; }
        public string Value { get; set; }

        internal static string ToText(object value)
        {
            switch (value)
            {
                case null: return null;
                case DateTime d: return d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static string Zahl(string s) => s.Contains(",") && !s.Contains(".") ? s.Replace(',', '.') : s;

        public bool GetBoolean()
        {
            if (bool.TryParse(Value, out var b)) return b;
            return decimal.Parse(Zahl(Value), CultureInfo.InvariantCulture) != 0;
        }
        public DateTime GetDateTime() => DateTime.Parse(Value, CultureInfo.InvariantCulture);
        public DateTime? GetNullableDateTime() => string.IsNullOrWhiteSpace(Value) ? (DateTime?)null : GetDateTime();
        public decimal GetDecimal() => decimal.Parse(Zahl(Value), NumberStyles.Number, CultureInfo.InvariantCulture);
        public decimal? GetNullableDecimal() => string.IsNullOrWhiteSpace(Value) ? (decimal?)null : GetDecimal();
        public int GetInt32() => int.Parse(Value, CultureInfo.InvariantCulture);
        public int? GetNullableInt32() => string.IsNullOrWhiteSpace(Value) ? (int?)null : GetInt32();
        public void SetDateTime(DateTime value) => Value = ToText(value);
        public void SetDecimal(decimal value) => Value = ToText(value);
        public void SetInt32(int value) => Value = ToText(value);
        public void SetBoolean(bool value) => Value = ToText(value);
        public override string ToString() => Value;
    }
}
