/*
 * Designs and prints checklist reports through the List & Label base class, in two report
 * categories: the checklist templates, keyed by Kuerzel, and the checklists of one order, keyed by
 * BelID. Each call fetches a fresh data table from DBLayerSM and passes it, with a header table
 * name, to Design or Print. InitOL hands the client's Mandant to the core.
 */
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Servicemanagement.Functions
{
    /// <summary>
    /// Entwurf und Druck der Checklisten-Vorlagen und der Checklisten eines Auftrags (List &amp; Label, Berichte aus netEtikett)
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class LLServiceReportPrinter : LLReportPrintBase, ILLServiceReportPrinter
    {
        /// <summary>
        /// These add-in and category names are passed to every Design and Print call to select the
        /// report set of each category.
        /// </summary>
        private const string AddIn = "zenlera.Vending.Service";
        private const string KategorieCheckliste = "Checkliste";
        private const string KategorieChecklisteAuftrag = "ChecklisteAuftrag";

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            OLStartBase.InitCoreMandant(_Mandant);
        }

        public void DesignCheckliste(string _Kuerzel, string _LabelName)
        {
            Design(AddIn, KategorieCheckliste, _LabelName, AppCore.DBLayerSM.GetDataTableCheckliste(_Kuerzel), null, "ChecklisteKopf");
        }

        public void PrintCheckliste(string _Kuerzel, string _LabelName, string _Printer, bool _Preview, int _Anzahl)
        {
            Print(AddIn, KategorieCheckliste, _LabelName, _Printer, AppCore.DBLayerSM.GetDataTableCheckliste(_Kuerzel), _Preview, null, "ChecklisteKopf", _Anzahl);
        }

        public void DesignChecklisteAuftrag(int _BelID, string _LabelName)
        {
            Design(AddIn, KategorieChecklisteAuftrag, _LabelName, AppCore.DBLayerSM.GetDataTableChecklisteAuftrag(_BelID), null, "ChecklisteAuftragKopf");
        }

        /// <summary> Nach dem Druck (nicht in der Vorschau) werden die Checklisten des Auftrags als gedruckt gekennzeichnet </summary>
        public void PrintChecklisteAuftrag(int _BelID, string _LabelName, string _Printer, bool _Preview, int _Anzahl)
        {
            Print(AddIn, KategorieChecklisteAuftrag, _LabelName, _Printer, AppCore.DBLayerSM.GetDataTableChecklisteAuftrag(_BelID), _Preview, null, "ChecklisteAuftragKopf", _Anzahl);
            // Marking happens only after Print returns without throwing, and it is skipped for a
            // preview.
            if (!_Preview) AppCore.DBLayerSM.SetBelegChecklistenDruckdatum(_BelID);
        }
    }
}
