// Stand-in for the ERP host's data access layer (Sagede.OfficeLine.Data): connection, commands, readers,
// lookups and row sets over a database stand-in that runs no SQL. A reader answers the rows that the
// caller registered for a fragment of the command text; every executed command is recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.LagerEngine;

namespace Sagede.OfficeLine.Data
{
    public enum GenericCommandType { None, Text, Sql, SqlString, SqlStringCommand }

    public enum GenericReaderBehaviour { SingleRow, SequentialAccess, ReadUncommittedData, ExecuteMultiple, DontCloseConnection }

    /// <summary>The database stand-in: registered rows, executed commands, saved documents and stock bookings.</summary>
    public class StandInDatabase
    {
        private class Registration
        {
            public string Fragment;
            public List<KeyValuePair<string, string>> Conditions;
            public List<string> Columns;
            public List<object[]> Rows;
        }

        private readonly List<Registration> registrations = new List<Registration>();
        private readonly List<StandInCommand> executed = new List<StandInCommand>();
        private readonly Dictionary<string, int> tans = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int nextHandle = 0;

        /// <summary>Every executed command in order.</summary>
        public IReadOnlyList<StandInCommand> Executed => executed;

        /// <summary>Documents saved through Beleg.Save.</summary>
        public List<Beleg> SavedBelege { get; } = new List<Beleg>();

        /// <summary>Stock bookings saved through LagerplatzBuchung.Save.</summary>
        public List<LagerplatzBuchung> SavedBuchungen { get; } = new List<LagerplatzBuchung>();

        /// <summary>Sales price table read by Preise.GetVKEinzelpreis/GetVKRabattsatz.</summary>
        public List<StandInVKPreis> VKPreise { get; } = new List<StandInVKPreis>();

        /// <summary>Per-user preference store (user, app, module, resource, property) → value.</summary>
        public Dictionary<string, string> Preferences { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Registers rows for every command whose text contains the fragment (case-insensitive, white space folded).
        /// "fragment | Name=Value | ..." answers only commands whose parameters have those values, and wins over a
        /// registration without conditions. A row is an anonymous object or an IDictionary&lt;string, object&gt;; null is DB NULL.
        /// </summary>
        public void AddRows(string fragment, params object[] rows)
        {
            var columns = new List<string>();
            var dicts = new List<IDictionary<string, object>>();
            foreach (var row in rows ?? new object[0])
            {
                var d = ToDictionary(row);
                dicts.Add(d);
                foreach (var k in d.Keys)
                    if (!columns.Contains(k, StringComparer.OrdinalIgnoreCase)) columns.Add(k);
            }
            var values = dicts.Select(d => columns.Select(c =>
            {
                var key = d.Keys.FirstOrDefault(k => string.Equals(k, c, StringComparison.OrdinalIgnoreCase));
                return key == null ? null : d[key];
            }).ToArray()).ToList();
            var parts = fragment.Split('|');
            var conditions = parts.Skip(1).Select(c => c.Split(new[] { '=' }, 2)).Select(c => new KeyValuePair<string, string>(c[0].Trim().TrimStart('@'), c[1].Trim())).ToList();
            registrations.Add(new Registration { Fragment = Fold(parts[0]), Conditions = conditions, Columns = columns, Rows = values });
        }

        private static IDictionary<string, object> ToDictionary(object row)
        {
            if (row is IDictionary<string, object> d) return d;
            if (row == null) return new Dictionary<string, object>();
            var result = new Dictionary<string, object>();
            foreach (var p in row.GetType().GetProperties()) result[p.Name] = p.GetValue(row);
            return result;
        }

        internal static string Fold(string text) => Regex.Replace(text ?? "", @"\s+", " ").Trim().ToLowerInvariant();

        private Registration Match(string commandText, IDictionary<string, object> parameters)
        {
            var text = Fold(commandText);
            return registrations.Where(r => text.Contains(r.Fragment) && r.Conditions.All(c => parameters.TryGetValue(c.Key, out var v)
                    && string.Equals((string)StandInSqlCommand.Convert(typeof(string), v), c.Value, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(r => r.Conditions.Count > 0).ThenBy(r => r.Fragment.Length).LastOrDefault();
        }

        internal StandInCommand Record(string text, IDictionary<string, object> parameters, bool isQuery)
        {
            var c = new StandInCommand(text, new Dictionary<string, object>(parameters, StringComparer.OrdinalIgnoreCase), isQuery);
            executed.Add(c);
            return c;
        }

        internal StandInReader Query(string text, IDictionary<string, object> parameters)
        {
            var r = Match(text, parameters);
            return r == null ? new StandInReader(new List<string>(), new List<object[]>()) : new StandInReader(r.Columns, r.Rows);
        }

        internal int NonQueryCount(string text, IDictionary<string, object> parameters) => Match(text, parameters)?.Rows.Count ?? 1;

        internal int NextTan(string table)
        {
            tans.TryGetValue(table ?? "", out var n);
            tans[table ?? ""] = ++n;
            return n;
        }

        internal int NextHandle() => ++nextHandle;
    }

    /// <summary>One executed command as recorded by the stand-in.</summary>
    public class StandInCommand
    {
        internal StandInCommand(string text, IReadOnlyDictionary<string, object> parameters, bool isQuery)
        {
            Text = text;
            Parameters = parameters;
            IsQuery = isQuery;
        }

        public string Text { get; }
        /// <summary>Parameter values after conversion to the declared type, names without @; DB NULL is null.</summary>
        public IReadOnlyDictionary<string, object> Parameters { get; }
        public bool IsQuery { get; }
        /// <summary>True when the command ran inside a transaction that was rolled back.</summary>
        public bool RolledBack { get; internal set; }
        public override string ToString() => Text;
    }

    /// <summary>A row of the sales price table (stand-in for the host's price lists).</summary>
    public class StandInVKPreis
    {
        public string Artikelnummer { get; set; }
        /// <summary>Customer account, or null for every customer (a customer's own row wins).</summary>
        public string Konto { get; set; }
        public decimal AbMenge { get; set; }
        public decimal Einzelpreis { get; set; }
        public int Dezimalstellen { get; set; } = 2;
        public string Steuerschluessel { get; set; }
        public bool BesondereBesteuerung { get; set; }
        public short TaxId { get; set; }
        public decimal Rabatt { get; set; }
        public bool IstAktion { get; set; }
    }

    public interface IGenericCommand
    {
        string CommandText { get; set; }
        void AppendInParameter(string name, Type type, object value);
        void ClearParameters();
        int ExecuteNonQuery();
        IGenericReader ExecuteReader();
        IGenericReader ExecuteReader(GenericReaderBehaviour behaviour);
    }

    public interface IGenericConnection
    {
        IGenericCommand CreateCommand();
        IGenericCommand CreateCommand(GenericCommandType type);
        IGenericCommand CreateCommand(GenericCommandType type, string commandText);
        IGenericCommand CreateCommand(GenericCommandType type, string commandText, bool enhancedTimeout);
        IGenericCommand CreateSqlStringCommand();
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        GenericLookup Lookup { get; }
    }

    public interface IGenericReader : IDisposable
    {
        bool Read();
        bool HasRows { get; }
        int FieldCount { get; }
        object this[int i] { get; }
        string GetName(int i);
        int GetOrdinal(string name);
        bool IsDBNull(int i);
        bool Contains(string name);
        object GetValue(int i);
        object GetValue(string name);
        string GetString(int i);
        string GetString(string name);
        int GetInt32(int i);
        int GetInt32(string name);
        short GetInt16(string name);
        decimal GetDecimal(string name);
        double GetDouble(string name);
        bool GetBoolean(string name);
        DateTime GetDateTime(int i);
        DateTime GetDateTime(string name);
        byte[] GetBytes(string name);
        string GetNullableString(string name);
        int? GetNullableInt32(string name);
        short? GetNullableInt16(string name);
        decimal? GetNullableDecimal(string name);
        DateTime? GetNullableDateTime(string name);
        bool? GetNullableBoolean(string name);
        bool? GetNullableDBBoolean(string name);
    }

    /// <summary>The connection of a Mandant: commands join the open transaction when they execute.</summary>
    internal class StandInConnection : IGenericConnection
    {
        internal readonly StandInDatabase Db;
        private List<StandInCommand> transaction;

        internal StandInConnection(StandInDatabase db)
        {
            Db = db;
            Lookup = new GenericLookup(this);
        }

        public GenericLookup Lookup { get; }

        public IGenericCommand CreateCommand() => new StandInSqlCommand(this, null);
        public IGenericCommand CreateCommand(GenericCommandType type) => new StandInSqlCommand(this, null);
        public IGenericCommand CreateCommand(GenericCommandType type, string commandText) => new StandInSqlCommand(this, commandText);
        public IGenericCommand CreateCommand(GenericCommandType type, string commandText, bool enhancedTimeout) => new StandInSqlCommand(this, commandText);
        public IGenericCommand CreateSqlStringCommand() => new StandInSqlCommand(this, null);

        public void BeginTransaction()
        {
            if (transaction != null) throw new InvalidOperationException("Es ist bereits eine Transaktion offen.");
            transaction = new List<StandInCommand>();
        }

        public void CommitTransaction()
        {
            if (transaction == null) throw new InvalidOperationException("Es ist keine Transaktion offen.");
            transaction = null;
        }

        public void RollbackTransaction()
        {
            if (transaction == null) throw new InvalidOperationException("Es ist keine Transaktion offen.");
            // Nothing is undone here: the commands stay in Executed and are only flagged as rolled
            // back, whereas a rollback on a real database discards the changes those commands
            // made.
            foreach (var c in transaction) c.RolledBack = true;
            transaction = null;
        }

        internal void Executed(StandInCommand c) => transaction?.Add(c);
    }

    internal class StandInSqlCommand : IGenericCommand
    {
        private readonly StandInConnection connection;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal StandInSqlCommand(StandInConnection connection, string text)
        {
            this.connection = connection;
            CommandText = text;
        }

        public string CommandText { get; set; }

        public void AppendInParameter(string name, Type type, object value)
        {
            parameters[name.TrimStart('@')] = Convert(type, value);
        }

        internal static object Convert(Type type, object value)
        {
            if (value == null || value is DBNull) return null;
            if (value.GetType().IsEnum) value = System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object) || type.IsInstanceOfType(value)) return value;
            if (type == typeof(bool) && !(value is string)) return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
            if (type == typeof(string) && value is DateTime dt) return dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public void ClearParameters() => parameters.Clear();

        public int ExecuteNonQuery()
        {
            var c = connection.Db.Record(CommandText, parameters, false);
            connection.Executed(c);
            // The count comes from the registered rows of the best match, or 1 when nothing
            // matches, and not from the rows a statement actually changed in a database.
            return connection.Db.NonQueryCount(CommandText, parameters);
        }

        public IGenericReader ExecuteReader() => ExecuteReader(GenericReaderBehaviour.SingleRow);

        public IGenericReader ExecuteReader(GenericReaderBehaviour behaviour)
        {
            var c = connection.Db.Record(CommandText, parameters, true);
            connection.Executed(c);
            // No SQL runs and the behaviour argument is ignored: the rows come from the most
            // specific registration whose fragment occurs in the text, and unknown or invalid SQL
            // gives an empty reader instead of a database error.
            return connection.Db.Query(CommandText, parameters);
        }
    }

    /// <summary>Reader over registered rows. GetString gives null for NULL, non-nullable getters the default;
    /// an unknown column name throws.</summary>
    internal class StandInReader : IGenericReader
    {
        private readonly List<string> columns;
        private readonly List<object[]> rows;
        private int position = -1;

        internal StandInReader(List<string> columns, List<object[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public bool Read() => ++position < rows.Count;
        public bool HasRows => rows.Count > 0;
        public int FieldCount => columns.Count;
        public object this[int i] => GetValue(i);
        public string GetName(int i) => columns[i];

        public int GetOrdinal(string name)
        {
            int i = columns.FindIndex(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        public bool Contains(string name) => columns.Any(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));

        private object Raw(int i)
        {
            if (position < 0 || position >= rows.Count) throw new InvalidOperationException("Ungültiger Leseversuch, wenn keine Daten vorhanden sind.");
            if (i < 0 || i >= columns.Count) throw new IndexOutOfRangeException(i.ToString());
            var v = rows[position][i];
            if (v is DBNull) return null;
            if (v != null && v.GetType().IsEnum) return System.Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()), CultureInfo.InvariantCulture);
            return v;
        }

        private object Raw(string name) => Raw(GetOrdinal(name));

        public bool IsDBNull(int i) => Raw(i) == null;
        public object GetValue(int i) => Raw(i);
        public object GetValue(string name) => Raw(name);

        private static string ToText(object v) => v == null ? null : v as string ?? System.Convert.ToString(v, CultureInfo.InvariantCulture);
        private static T To<T>(object v) => v == null ? default(T) : (T)System.Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        private static bool? ToBool(object v)
        {
            if (v == null) return null;
            if (v is bool b) return b;
            if (v is string s && bool.TryParse(s, out b)) return b;
            return System.Convert.ToDecimal(v, CultureInfo.InvariantCulture) != 0;
        }
        private static DateTime? ToDate(object v)
        {
            if (v == null) return null;
            if (v is DateTime d) return d;
            return DateTime.Parse(ToText(v), CultureInfo.InvariantCulture);
        }

        public string GetString(int i) => ToText(Raw(i));
        public string GetString(string name) => ToText(Raw(name));
        public int GetInt32(int i) => To<int>(Raw(i));
        public int GetInt32(string name) => To<int>(Raw(name));
        public short GetInt16(string name) => To<short>(Raw(name));
        public decimal GetDecimal(string name) => To<decimal>(Raw(name));
        public double GetDouble(string name) => To<double>(Raw(name));
        public bool GetBoolean(string name) => ToBool(Raw(name)) ?? false;
        public DateTime GetDateTime(int i) => ToDate(Raw(i)) ?? default(DateTime);
        public DateTime GetDateTime(string name) => ToDate(Raw(name)) ?? default(DateTime);
        public byte[] GetBytes(string name) => (byte[])Raw(name);
        public string GetNullableString(string name) => ToText(Raw(name));
        public int? GetNullableInt32(string name) => Raw(name) == null ? (int?)null : To<int>(Raw(name));
        public short? GetNullableInt16(string name) => Raw(name) == null ? (short?)null : To<short>(Raw(name));
        public decimal? GetNullableDecimal(string name) => Raw(name) == null ? (decimal?)null : To<decimal>(Raw(name));
        public DateTime? GetNullableDateTime(string name) => ToDate(Raw(name));
        public bool? GetNullableBoolean(string name) => ToBool(Raw(name));
        public bool? GetNullableDBBoolean(string name) => ToBool(Raw(name));

        public void Dispose() { }
    }

    /// <summary>Single-value lookups: the first value of SELECT field FROM table WHERE where, else the default.</summary>
    public class GenericLookup
    {
        private readonly IGenericConnection connection;

        internal GenericLookup(IGenericConnection connection) { this.connection = connection; }

        private object First(string field, string table, string where)
        {
            var cmd = connection.CreateCommand(GenericCommandType.None, "SELECT " + field + " FROM " + table + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where));
            using (var r = cmd.ExecuteReader())
            {
                if (!r.Read()) return null;
                return r.Contains(field) ? r.GetValue(field) : r.GetValue(0);
            }
        }

        public string GetString(string field, string table, string where) => GetString(field, table, where, null);

        public string GetString(string field, string table, string where, string defaultValue)
        {
            var v = First(field, table, where);
            return v == null ? defaultValue : System.Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public bool GetBoolean(string field, string table, string where, bool defaultValue)
        {
            var v = First(field, table, where);
            if (v == null) return defaultValue;
            if (v is bool b) return b;
            return System.Convert.ToDecimal(v, CultureInfo.InvariantCulture) != 0;
        }
    }

    /// <summary>The main device of a Mandant: its connection, lookups, user and key numbers (TANs).</summary>
    public class GenericDevice
    {
        private readonly StandInConnection connection;

        internal GenericDevice(StandInDatabase db, string userName)
        {
            connection = new StandInConnection(db);
            UserName = userName;
        }

        public IGenericConnection GenericConnection => connection;
        public GenericLookup Lookup => connection.Lookup;
        public string UserName { get; }

        /// <summary>A new key for the table, increasing per table (1, 2, 3, ...).</summary>
        public int GetTan(string table, short mandant) => connection.Db.NextTan(table);

        internal StandInDatabase Database => connection.Db;
    }

    public class GenericColumn
    {
        internal GenericColumn(string name, Type dataType) { Name = name; DataType = dataType; }
        public string Name { get; }
        public Type DataType { get; }
    }

    public class GenericColumns : List<GenericColumn>
    {
        public bool Contains(string name) => this.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class GenericRow
    {
        private readonly object[] values;
        internal GenericRow(object[] values) { this.values = values; }
        /// <summary>The column's value, DBNull.Value for NULL.</summary>
        public object this[int i] => values[i];
    }

    public class GenericRowSet
    {
        public GenericColumns Columns { get; } = new GenericColumns();
        public List<GenericRow> Rows { get; } = new List<GenericRow>();
    }

    public class GenericRowSetAdapter
    {
        public GenericRowSetAdapter(GenericDevice device) { }

        public IGenericCommand SelectCommand { get; set; }

        public void Fill(GenericRowSet rowSet)
        {
            using (var r = SelectCommand.ExecuteReader())
            {
                var values = new List<object[]>();
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = r.GetValue(i) ?? DBNull.Value;
                    values.Add(row);
                }
                for (int i = 0; i < r.FieldCount; i++)
                    rowSet.Columns.Add(new GenericColumn(r.GetName(i), values.Select(v => v[i]).FirstOrDefault(v => !(v is DBNull))?.GetType() ?? typeof(object)));
                foreach (var row in values) rowSet.Rows.Add(new GenericRow(row));
            }
        }
    }
}
