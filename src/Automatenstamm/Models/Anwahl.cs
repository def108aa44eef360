/*
 * Holds one selection slot of a filling article, read from a data reader row: its label, telemetry
 * reference, remark, capacity and container type. The reader constructor sets every value. The
 * parameterless constructor leaves them all at their defaults.
 */
using System.Runtime.InteropServices;
using System.Text;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Automatenstamm.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Anwahl :   zenlera.Vending.Core.vmBase, 
                            zenlera.Vending.Automatenstamm.Interfaces.IAnwahl
    {
        public string AnwahlBezeichnung { get; private set; }
        public string ReferenzTelemetrie { get; private set; }
        public string Bemerkung { get; private set; }
        public decimal Kapazitaet { get; private set; }
        public int BehaelterTyp { get; private set; }


        #region Constructors


        public Anwahl() { }

        /// <summary>
        /// Fuellartikel.Kapazitaet is the sum of the Kapazitaet read here over all of an article's
        /// selections.
        /// </summary>
        public Anwahl(IGenericReader _Reader)
        {
            this.AnwahlBezeichnung = _Reader.GetString("Anwahl");
            this.ReferenzTelemetrie = _Reader.GetString("ReferenzTelemetrie");
            this.Bemerkung = _Reader.GetString("Bemerkung");
            this.Kapazitaet = _Reader.GetDecimal("Kapazitaet");
            this.BehaelterTyp = _Reader.GetInt32("BehaelterTyp");
        }
        #endregion
    }
}
