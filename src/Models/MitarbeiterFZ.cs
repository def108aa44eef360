/*
 * Pairs an employee number and match code with a list of tours. Every constructor chains to the
 * parameterless one, so Touren is never null after construction.
 */
using System.Collections.Generic;
using System.Text;

using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine.Interop;

namespace zenlera.Vending.Models
{
    public class MitarbeiterFZ
    {
        public string Nummer { get; private set; }
        public string Matchcode { get; private set; }

        public List<Tour> Touren { get; private set; }

        public MitarbeiterFZ()
        {
            Touren = new List<Tour>();
        }

        public MitarbeiterFZ(string _Id, string _Name) : this()
        {
            Nummer = _Id;
            Matchcode = _Name;
        }

        public MitarbeiterFZ(IGenericReader _Reader) : this()
        {
            Nummer = _Reader.GetString("Nummer");
            Matchcode = _Reader.GetString("Matchcode");
        }

        /// <summary>
        /// This is a single shared entry with an empty Nummer and a display label; because it is
        /// static, its Touren list is shared by every user of it.
        /// </summary>
        public static MitarbeiterFZ AlleMitarbeiter = new MitarbeiterFZ() { Nummer = "", Matchcode = "--- Alle Mitarbeiter ---" };
    }
}
