/*
 * Holds one cancellation reason built from the current row of a data reader. Key comes from the
 * Gruppe column and Bezeichnung from the Bezeichnung column.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Vertragsverwaltung.Models
{
    public class Kuendigungsgrund
    {
        public string Key { get; }
        public string Bezeichnung { get; }

        public Kuendigungsgrund(IGenericReader _Reader)
        {
            Key = _Reader.GetNullableString("Gruppe");
            Bezeichnung = _Reader.GetNullableString("Bezeichnung");
        }
    }
}
