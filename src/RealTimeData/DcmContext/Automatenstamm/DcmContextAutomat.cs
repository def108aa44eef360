/*
 * DCM context that carries one machine's Objektnummer, which is fixed at construction, and a
 * settable Error text.
 */
using Sagede.OfficeLine.Engine;

namespace zenlera.Vending.RealTimeData.DcmContext.Automatenstamm
{
    public class DcmContextAutomat : DcmContextEngine2
    {
        /// <summary>
        /// Objektnummer des aktuellen Automaten
        /// </summary>
        public string Objektnummer { get; private set; }

        public string Error { get; set; }

        public DcmContextAutomat(string _Objektnummer)
        {
            this.Objektnummer = _Objektnummer;
        }
    }
}
