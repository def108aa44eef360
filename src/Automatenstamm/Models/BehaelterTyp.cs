/*
 * Describes a container type read from a reader row, with its capacity taken from the Groesse
 * column. The reader constructor always fills all three values; only the parameterless constructor
 * leaves them null.
 */
using System.Text;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Automatenstamm.Models
{
    public class BehaelterTyp
    {
        public int? ID { get; private set; }
        public string Bezeichnung { get; private set; }
        public decimal? Kapazitaet { get; private set; }


        #region Constructors

        public BehaelterTyp() { }

        public BehaelterTyp(IGenericReader _Reader)
        {
            this.ID = _Reader.GetInt32("ID");
            this.Bezeichnung = _Reader.GetString("Bezeichnung");
            this.Kapazitaet = _Reader.GetDecimal("Groesse");
        }
        #endregion
    }
}
