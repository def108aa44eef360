/*
 * Holds one day of the company calendar as read from netBetriebskalender: its date, its calendar
 * week and whether it is a working day.
 */
using System;

namespace zenlera.Tourenplanung.ClassBase
{
    /// <summary>
    /// Ein Tag des Betriebskalenders (netBetriebskalender: Arbeitstag -1 = Arbeitstag, 0 = kein Arbeitstag)
    /// </summary>
    class CArbeitstag
    {
        public DateTime Datum { get; private set; }
        public int Kalenderwoche { get; private set; }
        public bool IstArbeitstag { get; private set; }

        public CArbeitstag(DateTime _Datum, int _Kalenderwoche, short _Arbeitstag)
        {
            Datum = _Datum;
            Kalenderwoche = _Kalenderwoche;
            // Any non-zero code, such as -1, counts as a working day.
            IstArbeitstag = _Arbeitstag != 0;
        }
    }
}
