/*
 * Declares the checklist contract and its collection. A checklist carries two names, a validity
 * window through GueltigVon_OL and GueltigBis_OL, an IstGueltig test that takes a date, and its
 * positions as a ChecklistePositionCollection. The collection works on the concrete Checkliste
 * class, reached by index or by Kuerzel.
 */
namespace zenlera.Vending.Servicemanagement.Interfaces
{
    using Models;
    using Sagede.OfficeLine.Interop90;
    using System;

    public interface ICheckliste
    {
        //
        // Eigenschaften
        //
        DateTime AngelegtAm_OL { get; }
        string Bezeichnung1 { get; set; }
        string Bezeichnung2 { get; set; }
        string Druckbeleg { get; }
        DateTime GueltigBis_OL { get; set; }
        DateTime GueltigVon_OL { get; set; }
        int ID_OL { get; }
        string Kuerzel { get; }
        ChecklistePositionCollection Positionen { get; }

        //
        // Methoden
        //
        void Init_OL(
            Mandant _Mandant
        );
        bool IstGueltig(
            DateTime _Datum
        );
        void LoadKuerzel_OL(
            string _Kuerzel
        );
    }

    public interface IChecklisteCollection
    {
        //
        // Eigenschaften
        //
        int Count { get; }

        //
        // Methoden
        //
        void Add(Checkliste _Checkliste);
        /// <summary>
        /// AddNew takes only a Kuerzel and returns a Checkliste, whereas Add takes an existing
        /// instance.
        /// </summary>
        Checkliste AddNew(
            string _Kuerzel
        );
        void Clear();
        bool Contains(Checkliste _Checkliste);
        bool ContainsKuerzel(
            string _Kuerzel
        );
        Checkliste GetCheckliste(
            int _Index
        );
        void Remove(Checkliste _Checkliste);
        void RemoveAt(
            int _Index
        );
    }
}
