/*
 * DCM context passed after a document is saved. It carries the Objektnummer, the Seriennummer and
 * the affected BelegPosition, all fixed at construction, plus a settable Error text.
 */
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegEngine;

namespace zenlera.Vending.RealTimeData.DcmContext.Automatenstamm
{
    public class DcmContextAutomatBelegAfterSave : DcmContextEngine2
    {
        /// <summary>
        /// Objektnummer des aktuellen Automaten
        /// </summary>
        public string Objektnummer { get; private set; }

        public string Seriennummer { get; private set; }

        /// <summary>
        /// Aktuelle Belegposition.
        /// </summary>
        public BelegPosition Position { get; private set; }

        /// <summary>
        /// The only member a handler can set; the others are read-only after construction.
        /// </summary>
        public string Error { get; set; }

        public DcmContextAutomatBelegAfterSave(string _Objektnummer, string _Seriennummer, BelegPosition _Position)
        {
            this.Objektnummer = _Objektnummer;
            this.Seriennummer = _Seriennummer;
            this.Position = _Position;
        }
    }
}
