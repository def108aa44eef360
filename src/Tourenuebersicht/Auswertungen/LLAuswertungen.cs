/*
 * The List & Label reports of the tour planning, called by the ERP through IAuswertungen. Each
 * report fills its data set (tables named like the report, from DBLayer) and hands it to List &
 * Label: the designer when _Design is set (with the first row only), else the default printer
 * with preview. The filter values travel along as report variables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using zenlera.Vending.Fuellzettel.Models;

namespace zenlera.Vending.Tourenuebersicht.Auswertungen
{
    /// <summary>
    /// With no class interface generated, COM callers reach these reports only through
    /// IAuswertungen.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class LLAuswertungen : Core.LLReportPrintBase, IAuswertungen
    {
        /// <summary>
        /// AddIn and Kategorie are handed, together with the method name as label name, to every
        /// Design and Print call.
        /// </summary>
        private const string AddIn = "zenlera.Vending.Tourenuebersicht";
        private const string Kategorie = "Auswertungen";

        public LLAuswertungen()
        {
        }

        /// <summary>
        /// Points the shared DBLayer at this Mandant, so the data queries below run against the
        /// same client as the report base.
        /// </summary>
        public LLAuswertungen(Sagede.OfficeLine.Engine.Mandant _Mandant) : base(_Mandant)
        {
            AppCore.DBLayer.Mandant = _Mandant;
        }

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            OLStart.PrepareMandant(_Mandant);
        }

        /// <summary>
        /// Printing always goes to the default printer. _Vorschau only matters when printing, and
        /// only Wochenuebersicht can pass false.
        /// </summary>
        private void Ausgeben(string _LabelName, DataSet _DataSet, Dictionary<string, object> _Variablen, bool _Design, bool _Vorschau = true)
        {
            if (_Design)
                Design(AddIn, Kategorie, _LabelName, _DataSet, _Variablen);
            else
                Print(AddIn, Kategorie, _LabelName, Drucker.Standarddrucker.Name, _DataSet, _Vorschau, _Variablen);
        }

        /// <summary>
        /// These are the filter variables shared by the object-based reports. Callers add their
        /// extra keys afterwards, so those keys must differ from these, or Dictionary.Add throws.
        /// </summary>
        private static Dictionary<string, object> ObjektVariablen(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, int _Aktiv)
        {
            return new Dictionary<string, object>
            {
                { "ObjektVon", _ObjektVon }, { "ObjektBis", _ObjektBis }, { "KundeVon", _KundeVon }, { "KundeBis", _KundeBis },
                { "GruppeVon", _GruppeVon }, { "GruppeBis", _GruppeBis }, { "Aktiv", _Aktiv }
            };
        }

        public void Bargeldentnahmen(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, int _PeriodeVon, int _PeriodeBis, int _Aktiv, bool _Design)
        {
            var vars = ObjektVariablen(_ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv);
            // The period range goes both to the query and to the report as variables.
            vars.Add("PeriodeVon", _PeriodeVon);
            vars.Add("PeriodeBis", _PeriodeBis);
            Ausgeben(nameof(Bargeldentnahmen), AppCore.DBLayer.GetAuswertungBargeldentnahmen(_ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _PeriodeVon, _PeriodeBis, _Aktiv, _Design), vars, _Design);
        }

        public void Objektliste(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, int _Aktiv, bool _Design)
        {
            Ausgeben(nameof(Objektliste), AppCore.DBLayer.GetAuswertungObjektliste(_ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv, _Design),
                ObjektVariablen(_ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv), _Design);
        }

        public void Objektstammblatt(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, bool _MitFuellartikel, int _Aktiv, bool _Design)
        {
            var vars = ObjektVariablen(_ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv);
            // MitFuellartikel controls the data query and is also available to the layout as a
            // variable.
            vars.Add("MitFuellartikel", _MitFuellartikel);
            Ausgeben(nameof(Objektstammblatt), AppCore.DBLayer.GetAuswertungObjektstammblatt(_ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _MitFuellartikel, _Aktiv, _Design), vars, _Design);
        }

        /// <summary>
        /// Ladevorschlag zum Stichtag _Datum aus dem Verbrauch der vier Wochen davor
        /// </summary>
        public void PicklisteAutomat(string _Mitarbeiter, DateTime _Datum, bool _Design)
        {
            // For a reference day D, the consumption window runs from D-28 to D-1, which is four
            // full weeks ending the day before. D itself is passed as the first date, and all
            // times are dropped.
            DataSet ds = Core.AppCore.DBLayerFZ.GetDataSetLadevorschlagsliste(_Mitarbeiter, _Datum.Date, _Datum.Date.AddDays(-28), _Datum.Date.AddDays(-1), null, null, null, _Design);
            Ausgeben(nameof(PicklisteAutomat), ds, new Dictionary<string, object> { { "Mitarbeiter", _Mitarbeiter }, { "Datum", _Datum.Date } }, _Design);
        }

        public void Tagesuebersicht(string _Mitarbeiter, DateTime _Datum, bool _Design)
        {
            DataSet ds = Core.AppCore.DBLayerFZ.GetDatatableTagesuebersicht(_Mitarbeiter, _Datum.Date, null, _Design);
            Ausgeben(nameof(Tagesuebersicht), ds, new Dictionary<string, object> { { "Mitarbeiter", _Mitarbeiter }, { "Datum", _Datum.Date } }, _Design);
        }

        public void Tourenuebersicht(DateTime _DatumVon, DateTime _DatumBis, string _TourGruppeVon, string _TourGruppeBis, string _Mitarbeiter, bool _Design)
        {
            // The report variables get the dates without time, while the query receives them
            // exactly as passed.
            Ausgeben(nameof(Tourenuebersicht), AppCore.DBLayer.GetAuswertungTourenuebersicht(_DatumVon, _DatumBis, _TourGruppeVon, _TourGruppeBis, _Mitarbeiter, _Design),
                new Dictionary<string, object> { { "DatumVon", _DatumVon.Date }, { "DatumBis", _DatumBis.Date }, { "TourGruppeVon", _TourGruppeVon }, { "TourGruppeBis", _TourGruppeBis }, { "Mitarbeiter", _Mitarbeiter } }, _Design);
        }

        public void Umsatzauswertung(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, int _PeriodeVon, int _PeriodeBis, int _Aktiv, bool _Design)
        {
            var vars = ObjektVariablen(_ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv);
            vars.Add("PeriodeVon", _PeriodeVon);
            vars.Add("PeriodeBis", _PeriodeBis);
            Ausgeben(nameof(Umsatzauswertung), AppCore.DBLayer.GetAuswertungUmsatzauswertung(_ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _PeriodeVon, _PeriodeBis, _Aktiv, _Design), vars, _Design);
        }

        public void UmsatzAutomat(DateTime _DatumVon, DateTime _DatumBis, string _KundeVon, string _KundeBis, int _Erfuellt, bool _Design)
        {
            Ausgeben(nameof(UmsatzAutomat), AppCore.DBLayer.GetAuswertungUmsatzAutomat(_DatumVon, _DatumBis, _KundeVon, _KundeBis, _Erfuellt, _Design),
                new Dictionary<string, object> { { "DatumVon", _DatumVon.Date }, { "DatumBis", _DatumBis.Date }, { "KundeVon", _KundeVon }, { "KundeBis", _KundeBis }, { "Erfuellt", _Erfuellt } }, _Design);
        }

        public void UmsatzVendon(DateTime _DatumVon, DateTime _DatumBis, bool _Design)
        {
            Ausgeben(nameof(UmsatzVendon), AppCore.DBLayer.GetAuswertungUmsatzVendon(_DatumVon, _DatumBis, _Design),
                new Dictionary<string, object> { { "DatumVon", _DatumVon.Date }, { "DatumBis", _DatumBis.Date } }, _Design);
        }

        public void Wochenuebersicht_OL(int _JahrWocheVon, int _JahrWocheBis, string _MitarbeiterVon, string _MitarbeiterBis, bool _Design)
        {
            // ERP entry point; it always prints with preview.
            Wochenuebersicht(_JahrWocheVon, _JahrWocheBis, _MitarbeiterVon, _MitarbeiterBis, _Design, true);
        }

        /// <summary>
        /// Wochenübersicht mit Wahl zwischen Vorschau und direktem Druck (vWochendruck)
        /// </summary>
        internal void Wochenuebersicht(int _JahrWocheVon, int _JahrWocheBis, string _MitarbeiterVon, string _MitarbeiterBis, bool _Design, bool _Vorschau)
        {
            // The range runs from the Monday of the first week to the Sunday of the last week,
            // which is that Monday plus six days.
            DateTime von = MontagDerWoche(_JahrWocheVon);
            DateTime bis = MontagDerWoche(_JahrWocheBis).AddDays(6);
            // Both entry points use the label name Wochenuebersicht_OL, so one layout serves both
            // of them.
            Ausgeben(nameof(Wochenuebersicht_OL), AppCore.DBLayer.GetAuswertungWochenuebersicht(von, bis, _MitarbeiterVon, _MitarbeiterBis, _Design),
                new Dictionary<string, object> { { "JahrWocheVon", _JahrWocheVon }, { "JahrWocheBis", _JahrWocheBis }, { "MitarbeiterVon", _MitarbeiterVon }, { "MitarbeiterBis", _MitarbeiterBis }, { "DatumVon", von }, { "DatumBis", bis } }, _Design, _Vorschau);
        }

        /// <summary>
        /// Montag der ISO-Woche yyyyww (Woche 1 enthält den 4. Januar)
        /// </summary>
        public static DateTime MontagDerWoche(int _JahrWoche)
        {
            // The year is the hundreds part and the week is the last two digits. A value below 100
            // gives year 0, and the DateTime constructor then throws.
            DateTime jan4 = new DateTime(_JahrWoche / 100, 1, 4);
            // (DayOfWeek+6)%7 counts the days since Monday. If January 4 is a Thursday this gives
            // (4+6)%7=3, and stepping back 3 days reaches the Monday of week 1; a Sunday gives 6.
            // Week 3 then adds (3-1)*7=14 days. Week digits are not checked, so 00 lands one week
            // before week 1.
            return jan4.AddDays(-(((int)jan4.DayOfWeek + 6) % 7)).AddDays((_JahrWoche % 100 - 1) * 7);
        }
    }
}
