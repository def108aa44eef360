/*
 * Holds one deposit article's totals for a document: its number, match code and base unit, the
 * summed base quantity going out (Hin) and coming back (Zurueck), and the first document position
 * seen in each direction. Both constructors set only the three identifying values, so quantities
 * start at 0 and position references at null until the collection fills them.
 */
using System.Diagnostics;
using Sagede.OfficeLine.Wawi.BelegEngine;

namespace zenlera.Vending.Pfanderfassung.Models
{
    public class PfandPosition
    {
        public string Artikelnummer { get; }
        public string Matchcode { get; }
        public string Basismengeneinheit { get; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal mengeBasisHin = 0;
        /// <summary>
        /// Total outgoing base quantity; callers add to it, and it is never recomputed from the
        /// positions.
        /// </summary>
        public decimal MengeBasisHin
        {
            get => mengeBasisHin;
            set { mengeBasisHin = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal mengeBasisZurueck = 0;
        public decimal MengeBasisZurueck
        {
            get => mengeBasisZurueck;
            set { mengeBasisZurueck = value; }
        }

        public BelegPosition BelegPositionHin { get; set; } = null;
        public BelegPosition BelegPositionZurueck { get; set; } = null;

        public PfandPosition(string _Artikelnummer, string _Matchcode, string _Basismengeneinheit)
        {
            Artikelnummer = _Artikelnummer;
            Matchcode = _Matchcode;
            Basismengeneinheit = _Basismengeneinheit;
        }

        public PfandPosition(BelegPosition _BelegPosition)
        {
            Artikelnummer = _BelegPosition.Artikelnummer;
            Matchcode = _BelegPosition.Matchcode;
            Basismengeneinheit = _BelegPosition.BasisMengeneinheit;
        }
    }
}
