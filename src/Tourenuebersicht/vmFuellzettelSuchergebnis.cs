/*
 * Holds one row of a refill slip search as read-only values. These cover which slip it is, the
 * machine object and customer account it belongs to, where it is delivered, who fills it and
 * whether it has been billed. Every value is taken once from a database reader in the constructor
 * and never changed afterwards, so a hit reflects the database at the moment of the search. Unlike
 * vmFuellzettel, it carries no articles or rounds.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Text;
using System.Windows.Threading;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmFuellzettelSuchergebnis
    {
		/// <remarks>readonly</remarks>
		public int FuellzettelID { get; private set; }

		/// <remarks>readonly</remarks>
		public String Objektnummer { get; private set; }

        /// <summary>
        /// Unveränderbare Objektkennung aus OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Kennung { get; private set; }

        /// <summary>
        /// Unveränderbare Objektbezeichnung aus OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Bezeichnung { get; private set; }

        /// <summary>
        /// Unveränderbarere Hauptadresse-Nummer aus OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Kto { get; private set; }

        /// <summary>
        /// Nicht mehr anzuzeigener OL-Matchcode, enhält der OL-Datenbank auch hier veränderte Daten erfasst werden
        /// </summary>
        /// <remarks>readonly</remarks>
        public String KtoMatchcode { get; private set; }

        /// <summary>
        /// Unveränderbare Adresse-Nummer, Primary Key aus OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public int? Adresse { get; private set; }

        /// <summary>
        /// Unveränderbarer Lieferort aus dem OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public String LieferOrt { get; private set; }

        /// <remarks>readonly</remarks>
        public String LieferPLZ { get; private set; }

        /// <summary>
        /// Unveränderbare Strasse aus dem OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public String LieferStrasse { get; private set; }

        /// <summary>
        /// OL-Matchcode, enhält der Vendon-Datenbank auch hier veränderte Daten erfasst werden können
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Standort { get; private set; }

        /// <summary>
        /// Befüller; Benutzer-Kurzbezeichnung (Geteilt mit WebAnwendung):
        /// Der Benutzer-Kurzbezeichnung wird verwendet, weil meistens mehrere Menschen logisch den Benutzer in der Vending-Datenbank und im OL nutzen ("VEN")
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Befueller { get; private set; }

		/// <remarks>readonly</remarks>
		public bool IstAbgerechnet { get; private set; }

		/// <summary>
		/// Leaves all properties at their defaults, so string properties stay null and
		/// IstAbgerechnet is false.
		/// </summary>
		public vmFuellzettelSuchergebnis()
		{
		}

		/// <summary>
		/// Reads one search row. The slip id, object number and account use the plain getters, and
		/// the remaining text columns use the nullable string getter.
		/// </summary>
		public vmFuellzettelSuchergebnis(Dispatcher _Dispatcher, IGenericReader _Reader)
		{
			this.FuellzettelID = _Reader.GetInt32("FuellzettelID");
			this.Objektnummer = _Reader.GetString("Objektnummer");
			this.Kennung= _Reader.GetNullableString("Kennung");
			this.Bezeichnung= _Reader.GetNullableString("Bezeichnung");
			this.Kto = _Reader.GetString("Kto");
            this.KtoMatchcode = _Reader.GetNullableString("KtoMatchcode");
            this.Adresse = _Reader.GetNullableInt32("Adresse");
            this.LieferOrt = _Reader.GetNullableString("LieferOrt");
            this.LieferPLZ = _Reader.GetNullableString("LieferPLZ");
            this.LieferStrasse = _Reader.GetNullableString("LieferStrasse");
			this.Standort = _Reader.GetNullableString("Standort");

            // The filler is taken from the column BefuellerMatchcode, not Befueller.
            this.Befueller = _Reader.GetNullableString("BefuellerMatchcode");
            // The billed state comes directly from the row here, whereas vmFuellzettel derives it
            // from a positive BelID.
            this.IstAbgerechnet = _Reader.GetBoolean("IstAbgerechnet");
		}
	}
}
