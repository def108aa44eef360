/*
 * Declares a checklist printing contract with Design and Print variants, each addressed either by
 * a checklist Kuerzel or by an order's _BelID together with a _LabelName. The Print variants add a
 * printer name, a preview flag and an _Anzahl count, and InitOL supplies the Mandant.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Servicemanagement.Functions
{
    public interface ILLServiceReportPrinter
    {
        //
        // Methoden
        //
        void DesignCheckliste(
            string _Kuerzel
            , string _LabelName
        );
        void DesignChecklisteAuftrag(
            int _BelID
            , string _LabelName
        );

        void InitOL(
            Mandant _Mandant
        );

        void PrintCheckliste(
            string _Kuerzel
            , string _LabelName
            , string _Printer
            , bool _Preview
            , int _Anzahl
        );
        void PrintChecklisteAuftrag(
            int _BelID
            , string _LabelName
            , string _Printer
            , bool _Preview
            , int _Anzahl
        );
    }
}
