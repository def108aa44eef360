/*
 * Holds an employee's id and name as read from a database row, together with a display text and a
 * tour list that starts empty.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Text;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmMitarbeiter
    {
		/// <remarks>readonly</remarks>
		public String IdMitarbeiter { get; private set; }

        /// <remarks>readonly</remarks>
        public String NameMitarbeiter { get; private set; }

        /// <summary>
        /// Eine durch Filterung dynamisch Liste von Tourenbezeichnungen.
        /// Wird erst bei gesetzter Einstellung FilterKuerzelMitarbeiterMitToure im Tourenuebersicht benutzt, 
        /// wenn Radiobutton Touren ausgewählt ist.
        /// </summary>
        public List<String> TourenListe { get; private set; }

        /// <summary>
        /// Joins id and name; for AlleMitarbeiter this gives " - --- Alle Mitarbeiter ---".
        /// </summary>
        public String DisplayText => IdMitarbeiter + " - " + NameMitarbeiter;
        public vmMitarbeiter()
		{
		}

		public vmMitarbeiter(IGenericReader _Reader)
		{
			this.IdMitarbeiter = _Reader.GetString("idMitarbeiter");
            this.NameMitarbeiter = _Reader.GetString("nameMitarbeiter");
            this.TourenListe = new List<String>();
        }

        /// <summary>
        /// One shared instance with an empty id stands for all employees. Its TourenListe stays
        /// null because only the reader constructor creates the list.
        /// </summary>
        public static vmMitarbeiter AlleMitarbeiter = new vmMitarbeiter() {
			IdMitarbeiter = "",
			NameMitarbeiter = "--- Alle Mitarbeiter ---"
		};
	}
}
