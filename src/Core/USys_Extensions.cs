/*
 * Shared helpers: a lazily created logger, a start-of-week date calculation, a holder for stored
 * label and printer data read from a reader, and a window position type stored as compact JSON.
 */
using System;
using System.IO;
using System.CodeDom.Compiler;
using Sagede.OfficeLine.Engine;
using zenlera.Vending.Datensatzsuche.Models;
using Newtonsoft.Json;
using Sagede.OfficeLine.Data;
using combit.Reporting;
using System.Windows;
using Sagede.Core.Logging;

namespace zenlera.Vending.Core
{
    internal static class TraceFrogger
    {
        private static ILogger _logger;
        private static readonly object LockObject = new object();

        internal static ILogger Logger
        {
            get
            {
                // The lock ensures that concurrent first calls create the logger only once; later
                // calls return the cached instance.
                lock (LockObject)
                {
                    return _logger ?? (_logger = LogManager.GetLogger("zenlera.Vending", "Vending"));
                }
            }
        }

        internal static void LogError(Exception ex, string memberName = null)
        {
            Logger.LogError(ex, memberName);
        }
        internal static void LogWarning(string message)
        {
            Logger.LogWarning(message);
        }
    }

    /// <summary>
    /// Static container for extension methods. Must be static class.
    /// </summary>
    public static class ExtensionDateTime
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // DayOfWeek runs from 0 for Sunday to 6 for Saturday, so the raw difference lies in
            // -6..6, and adding 7 before the modulo keeps it non-negative. Example: a Sunday with
            // Monday as start gives (7 + (0 - 1)) % 7 = 6, so the result is the Monday six days
            // earlier, at midnight.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }
    }

    public class LLLabelPrinter : IDisposable
    {
        public string AddIn { get; }
        public string Category { get; }
        public string Name { get; }
        public MemoryStream Label { get; private set; }
        public MemoryStream Printer { get; private set; }
        public LlProject ProjectType { get; }

        public LLLabelPrinter(string _AddIn, string _Category, string _Name, IGenericReader _Reader)
        {
            AddIn = _AddIn;
            Category = _Category;
            Name = _Name;

            // A null column leaves the matching stream empty; both streams are rewound to position
            // 0 so readers start at the first byte.
            byte[] etikett = _Reader.GetBytes("Etikett");
            byte[] drucker = _Reader.GetBytes("Drucker");
            this.Label = new MemoryStream();
            if (etikett != null)
                this.Label.Write(etikett, 0, etikett.Length);
            this.Label.Seek(0L, SeekOrigin.Begin);
            this.Printer = new MemoryStream();
            if (drucker != null)
                this.Printer.Write(drucker, 0, drucker.Length);
            this.Printer.Seek(0L, SeekOrigin.Begin);

            ProjectType = (LlProject)_Reader.GetInt32("ProjektTyp");
        }

        // Mit using automatische Speicherbereinigung
        public void Dispose()
        {
            // After disposal both properties are null, so later access to Label or Printer gets
            // null rather than a closed stream; a second Dispose does nothing because of the null
            // checks.
            this.Label?.Dispose();
            this.Label = null;
            this.Printer?.Dispose();
            this.Printer = null;
        }
    }

    public class LocationSize
    {
        /// <summary>
        /// The short JSON names keep the stored text small: an 800 by 600 window at 100,50
        /// serializes to {"x":100.0,"y":50.0,"w":800.0,"h":600.0}.
        /// </summary>
        [JsonProperty("x")]
        public double Left { get; set; }
        [JsonProperty("y")]
        public double Top { get; set; }
        [JsonProperty("w")]
        public double Width { get; set; }
        [JsonProperty("h")]
        public double Height { get; set; }

        public LocationSize()
        { }
        public LocationSize(Window _Window)
        {
            Left = _Window.Left;
            Top = _Window.Top;
            Width = _Window.Width;
            Height = _Window.Height;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
