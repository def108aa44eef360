/*
 * Declares an employee contract and a keyed employee collection. An employee exposes read-only
 * master data, Gebiete_OL and Qualifikationen_OL as VBCollection values with string and lookup
 * forms, and figures for orders and working time over a date range. The collection is keyed by
 * strings listed in Keys, and HasValuesAdded and HasValuesRemoved report whether entries were
 * added or removed.
 */
using zenlera.Vending.Core;
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Servicemanagement.Interfaces
{
    using Models;

    public interface IMitarbeiter
    {
        //
        // Eigenschaften
        //
        bool Aktiv { get; }
        int ExterneNummer_OL { get; }
        string Fahrzeug { get; }
        VBCollection Gebiete_OL { get; }
        string Gruppe { get; }
        string Matchcode { get; }
        string Nummer { get; }
        string OLUser { get; }
        int PlatzID_OL { get; }
        VBCollection Qualifikationen_OL { get; }

        //
        // Methoden
        //
        int GetAnzahlAuftraege(
            System.DateTime _DatumVon
            , System.DateTime _DatumBis
            , bool _Erledigte
        );
        decimal GetArbeitszeit(
            System.DateTime _DatumVon
            , System.DateTime _DatumBis
        );
        string GetGebieteString();
        string GetQualifikationenString();
        bool HatGebiet(
            string _Gebiet
        );
        bool HatQualifikation(
            string _Qualifikation
        );

        /// <summary>
        /// An employee is bound to a Mandant and its number in one call, while the collection's
        /// Init_OL takes only the Mandant.
        /// </summary>
        void Init_OL(
            Mandant _Mandant
            , string _MitarbeiterNummer
        );
    }

    public interface IMitarbeiterCollection
    {
        //
        // Eigenschaften
        //
        int Count { get; }
        bool HasValuesAdded { get; }
        bool HasValuesRemoved { get; }
        string[] Keys { get; }

        //
        // Methoden
        //
        void Add(
            Mitarbeiter _Mitarbeiter
        );
        Mitarbeiter AddNew(
            string _MitarbeiterNummer
        );
        void AddRange(MitarbeiterCollection _Mitarbeiter);
        void Clear();
        bool ContainsKey(
            string _Key
        );
        bool ContainsValue(
            Mitarbeiter _Mitarbeiter
        );

        void Init_OL(
            Mandant _Mandant
        );

        Mitarbeiter Element(
            string _Key
        );
        Mitarbeiter ElementAt(
            int _Index
        );
        void Remove(
            Mitarbeiter _Mitarbeiter
        );
        void RemoveKey(
            string _Key
        );
    }
}
