/*
 * Models a container as a filling article with its own label, stored capacity and container type.
 * The base constructor reads all article columns and loads the selections and consumption before
 * the container columns are read here.
 */
using System.Runtime.InteropServices;
using System.Text;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Automatenstamm.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Behaelter :    Fuellartikel, 
                                zenlera.Vending.Automatenstamm.Interfaces.IBehaelter
    {
        public string BehaelterBezeichnung { get; private set; }
        /// <summary>
        /// Uses the container's stored Kapazitaet rather than the summed selections. These members
        /// hide the base members rather than override them, so a Behaelter typed as Fuellartikel
        /// reports the base values.
        /// </summary>
        public decimal LeerNachTage
        {
            get
            {
                return this.Kapazitaet / (this.VerbrauchProTag == 0 ? 1 : this.VerbrauchProTag);
            }
        }

        public decimal Kapazitaet { get; private set; }
        public int BehaelterTyp { get; private set; }



        #region Constructors

        public Behaelter() { }

        public Behaelter(IGenericReader _Reader, Automat _Parent = null) : base(_Reader, _Parent)
        {
            this.BehaelterBezeichnung = _Reader.GetString("Behaelter");
            this.Kapazitaet = _Reader.GetDecimal("Kapazitaet");
            this.BehaelterTyp = _Reader.GetInt32("BehaelterTyp");
        }
        #endregion
    }
}
