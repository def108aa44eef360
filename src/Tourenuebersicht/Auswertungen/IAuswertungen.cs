/*
 * Declares a report contract in which InitOL receives the Mandant. Each of the ten report methods
 * takes its filters, ends with a _Design flag and returns void. Filters come mostly as Von/Bis
 * pairs for objects, customers, groups, periods, dates or tour groups.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Tourenuebersicht.Auswertungen
{
    public interface IAuswertungen
    {
        void InitOL(
            Mandant _Mandant
        );

        /// <summary>
        /// _Aktiv is an int rather than a bool, here and in Objektliste, Objektstammblatt and
        /// Umsatzauswertung, so it can carry more than two states.
        /// </summary>
        void Bargeldentnahmen(
            string _ObjektVon
            , string _ObjektBis
            , string _KundeVon
            , string _KundeBis
            , string _GruppeVon
            , string _GruppeBis
            , int _PeriodeVon
            , int _PeriodeBis
            , int _Aktiv
            , bool _Design
        );

        void Objektliste(
            string _ObjektVon
            , string _ObjektBis
            , string _KundeVon
            , string _KundeBis
            , string _GruppeVon
            , string _GruppeBis
            , int _Aktiv
            , bool _Design
        );

        /// <summary>
        /// Objektstammblatt is the only report with _MitFuellartikel, which comes before _Aktiv.
        /// </summary>
        void Objektstammblatt(
            string _ObjektVon
            , string _ObjektBis
            , string _KundeVon
            , string _KundeBis
            , string _GruppeVon
            , string _GruppeBis
            , bool _MitFuellartikel
            , int _Aktiv
            , bool _Design
        );

        /// <summary>
        /// PicklisteAutomat and Tagesuebersicht share one signature: a single _Mitarbeiter string
        /// and a single _Datum.
        /// </summary>
        void PicklisteAutomat(
            string _Mitarbeiter
            , System.DateTime _Datum
            , bool _Design
        );

        void Tagesuebersicht(
            string _Mitarbeiter
            , System.DateTime _Datum
            , bool _Design
        );

        void Tourenuebersicht(
            System.DateTime _DatumVon
            , System.DateTime _DatumBis
            , string _TourGruppeVon
            , string _TourGruppeBis
            , string _Mitarbeiter
            , bool _Design
        );

        void Umsatzauswertung(
            string _ObjektVon
            , string _ObjektBis
            , string _KundeVon
            , string _KundeBis
            , string _GruppeVon
            , string _GruppeBis
            , int _PeriodeVon
            , int _PeriodeBis
            , int _Aktiv
            , bool _Design
        );

        void UmsatzAutomat(
            System.DateTime _DatumVon
            , System.DateTime _DatumBis
            , string _KundeVon
            , string _KundeBis
            , int _Erfuellt
            , bool _Design
        );

        void UmsatzVendon(
            System.DateTime _DatumVon
            , System.DateTime _DatumBis
            , bool _Design
        );

        /// <summary>
        /// Wochenuebersicht_OL is bounded by the ints _JahrWocheVon and _JahrWocheBis and by
        /// Mitarbeiter from/to strings, unlike Tourenuebersicht, which takes one _Mitarbeiter.
        /// </summary>
        void Wochenuebersicht_OL(
            int _JahrWocheVon
            , int _JahrWocheBis
            , string _MitarbeiterVon
            , string _MitarbeiterBis
            , bool _Design
        );
    }
}
