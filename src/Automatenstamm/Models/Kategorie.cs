/*
 * Holds a machine category read from a reader row. Its Gruppe comes from the Objektgruppe column,
 * the same column Automat reads into Kategorie.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Automatenstamm.Models
{
    public class Kategorie
    {
        public string Gruppe { get; private set; }
        public string Bezeichnung { get; private set; }
        public string Kuerzel { get; private set; }


        #region Constructors

        public Kategorie() { }

        public Kategorie(IGenericReader _Reader)
        {
            this.Gruppe = _Reader.GetString("Objektgruppe");
            this.Bezeichnung = _Reader.GetString("Bezeichnung");
            this.Kuerzel = _Reader.GetString("Kuerzel");
        }
        #endregion
    }
}
