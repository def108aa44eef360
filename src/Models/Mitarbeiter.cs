/*
 * Holds an employee row read through IGenericReader. The reader constructor delegates to Load,
 * which code in the same assembly can call to refill an existing instance.
 */
using System.Text;

using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Models
{
    public class Mitarbeiter
    {
        public string Nummer { get; private set; }
        public string Matchcode { get; private set; }
        public string Vorname { get; private set; }
        public string Nachname { get; private set; }
        public string UserName { get; private set; }
        public string Gruppe { get; private set; }
        public string OLUser { get; private set; }
        public int? ExterneNummer { get; private set; }
        public bool Aktiv { get; private set; }

        public Mitarbeiter()
        {
        }

        public Mitarbeiter(IGenericReader _Reader)
        {
            Load(_Reader);
        }

        internal void Load(IGenericReader _Reader)
        {
            Nummer = _Reader.GetString("Nummer");
            Matchcode = _Reader.GetString("Matchcode");
            Gruppe = _Reader.GetString("Gruppe");
            // OLUser is filled from the UserName column; the UserName property itself is not set
            // here.
            OLUser = _Reader.GetString("UserName");
            ExterneNummer = _Reader.GetNullableInt32("ExterneNummer");
            // Aktiv is false whenever ToBool yields null for the Int16 column.
            Aktiv = _Reader.GetInt16("Aktiv").ToBool()?? false;
        }
    }
}
