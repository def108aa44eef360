/*
 * COM-visible contract for customer tour planning. Picking lists are created by name,
 * representative and delivery date, then rebooked by name and year.
 */
using Sagede.OfficeLine.Interop90;
using System;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Kundentourenplanung
{
    [ComVisible(true)]
    public interface IFunctions
    {
        void InitOL(Mandant _Mandant);

        void KommissionierungListeErstellen(string _Bezeichnung, string _Vertreter, DateTime _Lieferdatum);

        void KommissionierungUmbuchen(string _Bezeichnung, short _Jahr);

        /// <summary>
        /// Builds invoices for a representative over a date range, taking a document number range,
        /// a document year and a date, plus a VBIntegerList of document IDs; it returns a string.
        /// </summary>
        string RechnungenErstellen(
            string _Vertreter,
            DateTime _DatumVon,
            DateTime _DatumBis,
            string _Rechnungskreis,
            string _Belegkennzeichen,
            short _Belegjahr,
            DateTime _Belegdatum,
            VBIntegerList _colBelIDs);
    }
}
