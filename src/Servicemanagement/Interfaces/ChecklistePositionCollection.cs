/*
 * Declares the checklist position contract and an ordered collection of positions. A position
 * describes one field: its type through the Datentyp enum from Enum.cs, NKS_OL, Pflichtfeld_OL, a
 * unit ME, and a Sollwert next to the recorded Wert.
 */
using zenlera.Vending.Servicemanagement.Models;
using Sagede.OfficeLine.Interop90;
using System;
using System.Collections.Generic;

namespace zenlera.Vending.Servicemanagement.Interfaces
{
    public interface IChecklistePosition
    {
        //
        // Eigenschaften
        //
        DateTime AngelegtAm_OL { get; }
        string Bezeichnung1 { get; set; }
        string Bezeichnung2 { get; set; }
        string Datenherkunft { get; set; }
        /// <summary>
        /// Datentyp_OL is typed by the Datentyp enum, while Sollwert and Wert stay strings whatever
        /// type is chosen.
        /// </summary>
        Datentyp Datentyp_OL { get; set; }
        string Gruppe { get; set; }
        int ID_OL { get; }
        string Kuerzel { get; }
        string ME { get; set; }
        short NKS_OL { get; set; }
        bool Pflichtfeld_OL { get; set; }
        string Sollwert { get; set; }
        string Text { get; set; }
        string Wert { get; set; }

        //
        // Methoden
        //
        void Init_OL(
            Mandant _Mandant
        );
        void LoadKuerzel_OL(
            string _Kuerzel
        );
    }

    public interface IChecklistePositionCollection
    {
        //
        // Eigenschaften
        //
        int Count { get; }

        //
        // Methoden
        //
        void Add(ChecklistePosition _Position);
        ChecklistePosition AddNew(
            string _Kuerzel
        );
        void AddRange(
            IEnumerable<ChecklistePosition> _Positionen
        );
        void Clear();
        bool Contains(ChecklistePosition _Position);
        bool ContainsKuerzel(
            string _Kuerzel
        );
        ChecklistePosition GetPosition(
            int _Index
        );
        /// <summary>
        /// Move takes source and target indices, so callers can rearrange the position order; the
        /// checklist collection offers no such member.
        /// </summary>
        void Move(
            int _IndexFrom
            , int _IndexTo
        );
        void Remove(ChecklistePosition _Position);
        void RemoveAt(
            int _Index
        );
    }
}
