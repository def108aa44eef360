/*
 * Declares the COM-visible contract for one tour entry. An entry is started through Create from an
 * account, date, Vertreter and new-entry flag, or read through Load by its BesuchsID, and is then
 * written with SaveTourEintrag, which returns a bool. Report text, date and user come in pairs,
 * one plain and one with a PDA suffix.
 */
using System;
using Sagede.OfficeLine.Interop90;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Kundentourenplanung.Models
{
    /// <summary>
    /// ComVisible(true) exposes the interface to COM clients, so renaming or reordering members
    /// changes what those clients bind to.
    /// </summary>
    [ComVisible(true)]
    public interface IToureneintrag
    {
        string BerichtKurztext { get; }
        string BerichtKurztextPDA { get; }
        string BerichtLangtext { get; }
        string BerichtLangtextPDA { get; }
        int BesuchsID { get; }

        void Create(
            string _Kto,
            DateTime _Datum,
            string _Vertreter,
            bool _IstNeu
        );

        DateTime Datum { get; set; }
        DateTime DatumBericht { get; }
        DateTime DatumBerichtPDA { get; }

        int Herkunft { get; }

        void InitOL(
            Mandant _Mandant
        );

        string Konto { get; }
        void Load(
            int _BesuchsID
        );

        int MobileBelID { get; }
        int OLBelID { get; }
        int Reihenfolge { get; set; }

        bool SaveTourEintrag(
            bool _Eintragen
        );
        int StatusOL { get; }
        int StatusPDA { get; }
        int StatusUebertragung { get; }
        string Tour { get; set; }
        string USERBericht { get; }
        string USERBerichtPDA { get; }
        string Vertreter { get; }
    }
}
