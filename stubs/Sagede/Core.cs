// Stand-in for the ERP host's core library: the data container and bag of the real-time data
// (Sagede.Core.Data) and logging (Sagede.Core.Logging, written to System.Diagnostics.Trace).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Sagede.Core.Data
{
    /// <summary>Named values; an unknown name gives null.</summary>
    public class DataContainer
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get => values.TryGetValue(name, out var v) ? v : null;
            set => values[name] = value;
        }

        /// <summary>The value converted to T; null or a missing name gives default(T).</summary>
        public T GetValue<T>(string name) => (T)GetValue(name, typeof(T));

        internal object GetValue(string name, Type type)
        {
            var v = this[name];
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (v == null || v is DBNull || (v is string s && s.Length == 0 && target != typeof(string)))
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(v)) return v;
            if (target.IsEnum) return v is string e ? Enum.Parse(target, e) : Enum.ToObject(target, v);
            if (target == typeof(DateTime) && v is string d) return DateTime.Parse(d, CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, target, CultureInfo.InvariantCulture);
        }

        internal bool Contains(string name) => values.ContainsKey(name);
        public IEnumerable<string> Names => values.Keys;
    }

    public class Bag
    {
        public IDictionary<string, short> ShortValues { get; } = new Dictionary<string, short>(StringComparer.OrdinalIgnoreCase);
        public IDictionary<string, string> StringValues { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}

namespace Sagede.Core.Logging
{
    public interface ILogger
    {
        void LogError(Exception e, string message);
        void LogWarning(string message);
    }

    public static class LogManager
    {
        public static ILogger GetLogger(string a, string b) => new TraceLogger(a + "." + b);

        private class TraceLogger : ILogger
        {
            private readonly string name;
            public TraceLogger(string name) { this.name = name; }
            public void LogError(Exception e, string message) => Trace.TraceError("{0}: {1} {2}", name, message, e);
            public void LogWarning(string message) => Trace.TraceWarning("{0}: {1}", name, message);
        }
    }
}
