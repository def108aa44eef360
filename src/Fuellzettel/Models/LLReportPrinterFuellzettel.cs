/*
 * Prints and designs the Füllzettel documents with List & Label through the base class's Print and
 * Design. Each method fetches the data for its document category from AppCore.DBLayerFZ. It hands
 * that data over with the add-in name, the category constant and the label name. Print calls also
 * pass printer, preview flag, optional report variables and copy count. One set of methods serves
 * the print dialog and takes Druckbeleg and TagestourEintrag objects. The COM set takes plain
 * names and IDs. Design calls pass true as the last argument to the data layer; print calls leave
 * it out.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Fuellzettel.Models
{
    /// <summary>
    /// Druck und Gestaltung der Füllzettel-Belege (Tagesübersicht, Deckblatt, Ladevorschlagsliste, Rücknahmezettel, Füllzettel, Kontrollzettel) mit List &amp; Label.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class LLReportPrinterFuellzettel : LLReportPrintBase, ILLReportPrinterFuellzettel
    {
        /// <summary>
        /// Add-in name passed with every Print and Design call; together with the category it
        /// selects the label.
        /// </summary>
        public const string AddIn = "zenlera.Vending.Fuellzettel";
        // Kategorien (netEtikett.Kategorie) der Belege
        public const string KategorieTagesuebersicht = "Tagesuebersicht";
        public const string KategorieDeckblatt = "Deckblatt";
        public const string KategorieLadevorschlagsliste = "Ladevorschlagsliste";
        public const string KategorieRuecknahmezettel = "Ruecknahmezettel";
        public const string KategorieFuellzettel = "Fuellzettel";
        public const string KategorieKontrollzettel = "Kontrollzettel";

        public LLReportPrinterFuellzettel() { }

        /// <summary>
        /// Hands the engine Mandant to the base class.
        /// </summary>
        public LLReportPrinterFuellzettel(Sagede.OfficeLine.Engine.Mandant _Mandant) : base(_Mandant) { }

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            // Sets AppCore.Mandant, which every data layer call here relies on, from the COM
            // Mandant.
            OLStartBase.InitCoreMandant(_Mandant);
        }

        #region Druck aus dem Druckdialog

        /// <summary>
        /// Mitarbeiter pairs a number (Item1) with a name (Item2). Only the number filters the
        /// data, and both become report variables together with the date.
        /// </summary>
        public void PrintTagesuebersicht(Druckbeleg _Beleg, Tuple<string, string> _Mitarbeiter, DateTime _Datum, bool _Preview, string[] _Touren)
        {
            var vars = new Dictionary<string, object>() { { "Mitarbeiter", _Mitarbeiter.Item1 }, { "MitarbeiterName", _Mitarbeiter.Item2 }, { "Datum", _Datum } };
            // A Druckbeleg without a printer passes null as the printer name.
            Print(AddIn, KategorieTagesuebersicht, _Beleg.Beleg, _Beleg.Drucker?.Name, AppCore.DBLayerFZ.GetDatatableTagesuebersicht(_Mitarbeiter.Item1, _Datum, _Touren), _Preview, vars);
        }

        public void PrintDeckblatt(Druckbeleg _Beleg, string _Befueller, DateTime _Datum, string[] _Touren, bool _Preview)
        {
            Print(AddIn, KategorieDeckblatt, _Beleg.Beleg, _Beleg.Drucker?.Name, AppCore.DBLayerFZ.GetDataSetDeckblatt(_Befueller, _Datum, _Touren), _Preview);
        }

        public void PrintLadevorschlagsliste(Druckbeleg _Beleg, Tuple<string, string> _Mitarbeiter, DateTime _Datum, bool _Preview, string[] _Touren, vmFuellzetteldruckFilterLadevorschlagsliste _Filter)
        {
            // The DBKey of each selected Artikelgruppe must be a three-string tuple, otherwise the
            // cast throws.
            Tuple<string, string, string>[] artikelgruppen = _Filter.SelectedArtikelgruppe.Select(x => (Tuple<string, string, string>)x.DBKey).ToArray();
            string[] kunden = _Filter.SelectedKunde.Select(x => x.Key).ToArray();

            // Empty selections are passed as null rather than as empty arrays.
            DataSet ds = AppCore.DBLayerFZ.GetDataSetLadevorschlagsliste(_Mitarbeiter.Item1, _Datum, _Filter.DatumVon, _Filter.DatumBis, _Touren,
                artikelgruppen.Length > 0 ? artikelgruppen : null, kunden.Length > 0 ? kunden : null);

            Print(AddIn, KategorieLadevorschlagsliste, _Beleg.Beleg, _Beleg.Drucker?.Name, ds, _Preview);
        }

        public void PrintRuecknahmezettel(Druckbeleg _Beleg, string _Befueller, bool _Preview)
        {
            Print(AddIn, KategorieRuecknahmezettel, _Beleg.Beleg, _Beleg.Drucker?.Name, AppCore.DBLayerFZ.GetDataSetRuecknahmezettel(_Befueller), _Preview);
        }

        public void PrintFuellzettel(Druckbeleg _Beleg, TagestourEintrag _Eintrag, string _Hinweis, string _Periode, DateTime _Datum, bool _Preview)
        {
            // For the FuellzettelAusAutomat choice, the label configured for the tour entry is
            // used; any other choice is itself the label name. An empty result prints nothing.
            string label = _Beleg.Beleg == vmFuellzetteldruck.FuellzettelAusAutomat ? _Eintrag.FuellzettelReport : _Beleg.Beleg;
            if (string.IsNullOrWhiteSpace(label))
                return;

            // FuellzettelID must have a value, otherwise Value throws. Copies default to 1 when
            // AnzahlFuellzettel is null or not positive: null or 0 gives 1, 3 gives 3.
            Print(AddIn, KategorieFuellzettel, label, GetDrucker(_Beleg, _Eintrag.DruckerFuellzettel), AppCore.DBLayerFZ.GetDataSetFuellzettel(_Eintrag.FuellzettelID.Value), _Preview,
                GetFuellzettelVariablen(_Hinweis, _Periode, _Datum, _Eintrag.Tour), null, _Eintrag.AnzahlFuellzettel > 0 ? _Eintrag.AnzahlFuellzettel.Value : 1);
        }

        public void PrintKontrollzettel(Druckbeleg _Beleg, TagestourEintrag _Eintrag, string _Objektnummer, bool _Preview)
        {
            // Printed only for entries with Bargeldabrechnung and a positive count. That count
            // becomes the number of copies; a null count prints nothing.
            if (!_Eintrag.Bargeldabrechnung || !(_Eintrag.AnzahlKontrollzettel > 0))
                return;

            Print(AddIn, KategorieKontrollzettel, _Beleg.Beleg, GetDrucker(_Beleg, _Eintrag.DruckerKontrollzettelKasse), AppCore.DBLayerFZ.GetDataSetKontrollzettel(_Objektnummer), _Preview,
                null, null, _Eintrag.AnzahlKontrollzettel.Value);
        }

        /// <summary>
        /// Drucker des Belegs; "Aus Druckerkonfiguration" nimmt den Drucker des Automaten, ohne diesen den Standarddrucker.
        /// </summary>
        private static string GetDrucker(Druckbeleg _Beleg, string _DruckerKonfig)
        {
            // With AusDruckerkonfig and an empty configured printer, the default printer's name is
            // used. Any other selection yields its own name, or null when the Druckbeleg has no
            // printer.
            if (Drucker.AusDruckerkonfig.Equals(_Beleg.Drucker))
                return string.IsNullOrWhiteSpace(_DruckerKonfig) ? Drucker.Standarddrucker.Name : _DruckerKonfig;

            return _Beleg.Drucker?.Name;
        }

        private static Dictionary<string, object> GetFuellzettelVariablen(string _Hinweis, string _Periode, DateTime _Datum, string _Tour)
        {
            // Null arguments still become entries, so the label always receives all four
            // variables.
            return new Dictionary<string, object>() { { "Hinweis", _Hinweis }, { "Periode", _Periode }, { "Datum", _Datum }, { "Tour", _Tour } };
        }

        #endregion

        #region COM

        public void DesignDeckblatt(string _LabelName, string _Befueller, string _Fuellzettel)
        {
            Design(AddIn, KategorieDeckblatt, _LabelName, AppCore.DBLayerFZ.GetDataSetDeckblatt(_Befueller, _Fuellzettel, true));
        }

        public void DesignFuellzettel(string _LabelName, int _FuellzettelID, Dictionary<string, object> _Params)
        {
            // Design variant that takes ready-made variables; the overload below builds them from
            // the four values.
            Design(AddIn, KategorieFuellzettel, _LabelName, AppCore.DBLayerFZ.GetDataSetFuellzettel(_FuellzettelID, true), _Params);
        }

        public void DesignFuellzettel(string _LabelName, int _FuellzettelID, string _Hinweis, string _Periode, DateTime _Datum, string _Tour)
        {
            DesignFuellzettel(_LabelName, _FuellzettelID, GetFuellzettelVariablen(_Hinweis, _Periode, _Datum, _Tour));
        }

        public void DesignKontrollzettel(string _LabelName, string _Objektnummer)
        {
            Design(AddIn, KategorieKontrollzettel, _LabelName, AppCore.DBLayerFZ.GetDataSetKontrollzettel(_Objektnummer, true));
        }

        public void DesignLadevorschlagsliste(string _LabelName, string _Befueller, DateTime _Datum)
        {
            // Null Touren means no tour selection is passed to the data layer.
            DesignLadevorschlagsliste(_LabelName, _Befueller, _Datum, null);
        }

        public void DesignLadevorschlagsliste(string _LabelName, string _Befueller, DateTime _Datum, string[] _Touren)
        {
            // Verbrauchszeitraum wie im Filter des Druckdialogs: BerechnungPicklisteMonate (Standard 3) Monate bis zum Stichtag
            int monate = AppCore.DBLayerG.GetNetGrundlagenWert(AddIn, "BerechnungPicklisteMonate").ToInt().GetValueOrDefault(3);
            // The period ends at midnight of the given day and starts that many months earlier,
            // e.g. 3 gives the three months up to the Stichtag. The two nulls leave Artikelgruppe
            // and Kunde unfiltered.
            Design(AddIn, KategorieLadevorschlagsliste, _LabelName, AppCore.DBLayerFZ.GetDataSetLadevorschlagsliste(_Befueller, _Datum, _Datum.Date.AddMonths(monate * -1), _Datum.Date, _Touren, null, null, true));
        }

        public void DesignRuecknahmezettel(string _LabelName, string _Befueller)
        {
            Design(AddIn, KategorieRuecknahmezettel, _LabelName, AppCore.DBLayerFZ.GetDataSetRuecknahmezettel(_Befueller, true));
        }

        public void PrintDeckblatt(string _LabelName, string _Printer, string _Befueller, string _Fuellzettel, bool _Preview)
        {
            Print(AddIn, KategorieDeckblatt, _LabelName, _Printer, AppCore.DBLayerFZ.GetDataSetDeckblatt(_Befueller, _Fuellzettel), _Preview);
        }

        public void PrintFuellzettel(string _LabelName, string _Printer, int _FuellzettelID, string _Hinweis, string _Periode, DateTime _Datum, short _Kopien, bool _Preview)
        {
            // Tour is passed as null here, whereas the dialog version takes it from the tour
            // entry. The copy count comes straight from _Kopien.
            Print(AddIn, KategorieFuellzettel, _LabelName, _Printer, AppCore.DBLayerFZ.GetDataSetFuellzettel(_FuellzettelID), _Preview,
                GetFuellzettelVariablen(_Hinweis, _Periode, _Datum, null), null, _Kopien);
        }

        public void PrintKontrollzettel(string _LabelName, string _Printer, string _Objektnummer, int _Anzahl, bool _Preview)
        {
            // _Anzahl is the copy count; there is no Bargeldabrechnung or positive-count check as
            // in the dialog version.
            Print(AddIn, KategorieKontrollzettel, _LabelName, _Printer, AppCore.DBLayerFZ.GetDataSetKontrollzettel(_Objektnummer), _Preview, null, null, _Anzahl);
        }

        public void PrintRuecknahmezettel(string _LabelName, string _Printer, string _Befueller, bool _Preview)
        {
            // The printer name is used as given, without resolving a printer configuration.
            Print(AddIn, KategorieRuecknahmezettel, _LabelName, _Printer, AppCore.DBLayerFZ.GetDataSetRuecknahmezettel(_Befueller), _Preview);
        }

        #endregion
    }
}
