// Stand-in for combit List & Label (combit.Reporting): renders nothing, keeps what each print or design was given.
using System;
using System.Collections.Generic;
using System.IO;

namespace combit.Reporting
{
    public enum LlDebug { Disabled, Enabled }

    public enum LlPrintMode { Normal, Export, Preview }

    public enum LlAutoMasterMode { None, AsFields, AsVariables }

    public enum LlProject { List = 1, Label = 2, Card = 3 }

    public class ProjectParameter
    {
        public string Value { get; set; }
    }

    public class ProjectParameterCollection
    {
        private readonly Dictionary<string, ProjectParameter> parameters = new Dictionary<string, ProjectParameter>();

        public ProjectParameter this[string name]
        {
            get
            {
                if (!parameters.TryGetValue(name, out ProjectParameter p)) parameters.Add(name, p = new ProjectParameter());
                return p;
            }
        }
    }

    /// <summary>The variables handed to the report, kept as name → value.</summary>
    public class VariableCollection : Dictionary<string, object>
    {
        public void AddFromDictionary(IDictionary<string, object> d)
        {
            foreach (var kv in d) this[kv.Key] = kv.Value;
        }
    }

    public class ListLabelException : Exception { }

    public class LL_User_Aborted_Exception : ListLabelException { }

    public class ListLabel : IDisposable
    {
        /// <summary>Every instance that printed or designed, in order.</summary>
        public static List<ListLabel> Recorded { get; } = new List<ListLabel>();

        public LlDebug Debug { get; set; }
        public string LicensingInfo { get; set; }
        public bool AutoShowPrintOptions { get; set; }
        public bool AutoShowSelectFile { get; set; }
        public LlPrintMode AutoDestination { get; set; }
        public ProjectParameterCollection ProjectParameters { get; } = new ProjectParameterCollection();
        public object DataSource { get; set; }
        public VariableCollection Variables { get; } = new VariableCollection();
        public string DataMember { get; set; }
        public LlAutoMasterMode AutoMasterMode { get; set; }
        public LlProject AutoProjectType { get; set; }
        public Stream AutoProjectStream { get; set; }

        /// <summary>"Print" or "Design".</summary>
        public string Action { get; private set; }
        public string PrinterName { get; private set; }
        public LlProject ProjectType { get; private set; }
        public byte[] ProjectStream { get; private set; }

        /// <summary>
        /// Only the call is recorded here. AutoDestination and the AutoShow options are not read,
        /// while List &amp; Label uses them to choose between printing, exporting and previewing.
        /// </summary>
        public void Print(string printerName)
        {
            Record("Print", AutoProjectType, AutoProjectStream, printerName);
        }

        public void Design(LlProject type, Stream project, Stream printer)
        {
            Record("Design", type, project, null);
        }

        /// <summary>
        /// This is empty here, whereas ListLabel's Dispose releases the resources it holds.
        /// </summary>
        public void Dispose() { }

        private void Record(string action, LlProject type, Stream project, string printerName)
        {
            Action = action;
            ProjectType = type;
            PrinterName = printerName;
            if (project != null)
            {
                long position = project.CanSeek ? project.Position : 0;
                var copy = new MemoryStream();
                project.CopyTo(copy);
                if (project.CanSeek) project.Position = position;
                ProjectStream = copy.ToArray();
            }
            lock (Recorded) Recorded.Add(this);
        }
    }
}
