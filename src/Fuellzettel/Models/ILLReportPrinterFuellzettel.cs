/*
 * Report layouts for fill slips. Each Design method opens a label for editing. The matching Print
 * method also takes a printer name and a preview flag. Every report has both forms except the
 * loading proposal list, which can only be designed. Printing a fill slip takes a copy count but
 * no tour.
 */
using Sagede.OfficeLine.Interop90;
using System;
using System.Collections.Generic;

namespace zenlera.Vending.Fuellzettel.Models
{
    public interface ILLReportPrinterFuellzettel
    {
        void DesignDeckblatt(string _LabelName, string _Befueller, string _Fuellzettel);
        /// <summary>
        /// This overload takes free-form report parameters as a dictionary. The next one takes
        /// hint, period, date and tour explicitly.
        /// </summary>
        void DesignFuellzettel(string _LabelName, int _FuellzettelID, Dictionary<string, object> _Params);
        void DesignFuellzettel(string _LabelName, int _FuellzettelID, string _Hinweis, string _Periode, DateTime _Datum, string _Tour);
        void DesignKontrollzettel(string _LabelName, string _Objektnummer);
        void DesignLadevorschlagsliste(string _LabelName, string _Befueller, DateTime _Datum);
        /// <summary>
        /// Same as the overload above, but limited to the listed tours.
        /// </summary>
        void DesignLadevorschlagsliste(string _LabelName, string _Befueller, DateTime _Datum, string[] _Touren);
        void DesignRuecknahmezettel(string _LabelName, string _Befueller);
        void InitOL(Mandant _Mandant);
        void PrintDeckblatt(string _LabelName, string _Printer, string _Befueller, string _Fuellzettel, bool _Preview);
        void PrintFuellzettel(string _LabelName, string _Printer, int _FuellzettelID, string _Hinweis, string _Periode, DateTime _Datum, short _Kopien, bool _Preview);
        void PrintKontrollzettel(string _LabelName, string _Printer, string _Objektnummer, int _Anzahl, bool _Preview);
        void PrintRuecknahmezettel(string _LabelName, string _Printer, string _Befueller, bool _Preview);
    }
}
