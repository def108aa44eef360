/*
 * A base for classes that print or design List & Label reports stored in the database. Both
 * methods load the report record by add-in, category and label name. They then set up a ListLabel
 * instance with the licence, data and variables. Print sends the report to a printer or a preview;
 * Design opens the designer and saves the record back. The Mandant constructor sets
 * AppCore.Mandant, which the other helpers read.
 */
using combit.Reporting;
using static zenlera.Vending.Fuellzettel.Models.Drucker;
using zenlera.Vending.Properties;
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Core
{
    // Baseklasse LL-Bericht (für VBScript COM)
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.None)]
    public abstract class LLReportPrintBase
    {
        // Variables
        private string LL_Lizenz = Resources.LL26_LicensingInfo;

        // Constructor
        public LLReportPrintBase()
        {

        }

        // Constructor
        public LLReportPrintBase(Mandant _Mandant)
        {
            // Replaces AppCore.Mandant, which DbLookup and the command helpers also read.
            AppCore.Mandant = _Mandant;
        }

        // Print
        internal void Print(string _AddIn, string _Kategorie, string _LabelName, string _Printer, DataSet _DataSet, bool _Preview, Dictionary<string, object> _Variables = null, string _Datamember = null, int _IssueCount = 1)
        {
            using (ListLabel LL = new ListLabel())
            {
                using (LLLabelPrinter ll = AppCore.DBLayerG.GetLabelPrinter(_AddIn, _Kategorie, _LabelName))
                {

                    if (ll == null) throw new Exception("Bericht konnte nicht geladen werden (netEtikett)");

                    LL.Debug = LlDebug.Enabled;
                    LL.LicensingInfo = LL_Lizenz;
                    LL.AutoShowPrintOptions = false;
                    LL.AutoShowSelectFile = false;
                    LL.AutoDestination = (_Preview ? LlPrintMode.Preview : LlPrintMode.Normal);
                    // The copy count is passed as text, with one copy by default.
                    LL.ProjectParameters["LL.IssueCount"].Value = _IssueCount.ToString();


                    // A null data set returns quietly after the report is loaded, so nothing
                    // prints and no error is raised.
                    if (_DataSet == null) return;
                    LL.DataSource = _DataSet;

                    if (_Variables != null) LL.Variables.AddFromDictionary(_Variables);

                    if (!string.IsNullOrWhiteSpace(_Datamember))
                    {
                        LL.DataMember = _Datamember;
                        LL.AutoMasterMode = LlAutoMasterMode.AsFields;
                    }

                    LL.AutoProjectType = ll.ProjectType;
                    // The stored label's project type and stream define what is printed, and no
                    // file selection dialog is shown.
                    LL.AutoProjectStream = ll.Label;

                    string printerName = _Printer;
                    // A name that matches Standarddrucker.Name, ignoring case and surrounding
                    // spaces, is replaced by the system default printer's name. A null printer
                    // name passes through unchanged.
                    if (printerName?.Trim().ToUpperInvariant() == Standarddrucker.Name.ToUpperInvariant()) printerName = new PrinterSettings().PrinterName;

                    LL.Print(printerName);
                }
            }
        }

        // Desingn
        internal void Design(string _AddIn, string _Kategorie, string _LabelName, DataSet _DataSet, Dictionary<string, object> _Variables = null, string _Datamember = null)
        {
            using (ListLabel LL = new ListLabel())
            {
                using (LLLabelPrinter ll = AppCore.DBLayerG.GetLabelPrinter(_AddIn, _Kategorie, _LabelName))
                {

                    if (ll == null) throw new Exception("Bericht konnte nicht geladen werden (netEtikett)");

                    LL.LicensingInfo = LL_Lizenz;
                    LL.AutoShowSelectFile = false;

                    // A null data set returns before the designer opens, so nothing is saved.
                    if (_DataSet == null) return;

                    if (!string.IsNullOrWhiteSpace(_Datamember))
                    {
                        LL.DataMember = _Datamember;
                        LL.AutoMasterMode = LlAutoMasterMode.AsFields;
                    }

                    LL.DataSource = _DataSet;

                    if (_Variables != null) LL.Variables.AddFromDictionary(_Variables);

                    LL.Design(ll.ProjectType, ll.Label, ll.Printer);

                    // Saves the loaded record back once the designer returns.
                    AppCore.DBLayerG.SaveLabelPrinter(ll);
                }
            }
        }
    }
}
