/*
 * Describes one machine slot or container together with the article stocked in it, including
 * price, stock unit, decimal places and capacity. It supplies the key under which the refill slip
 * stores it and the name of its column in the slip's table. It also carries a running total that
 * the slip's table builder resets and fills. Two text properties accept typed quantities, round
 * them to the article's decimal places and give them back formatted.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Text;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmArtikel
    {
		/// <summary>
		/// Reihenfolge der Behälter = Primary Key
		/// </summary>
		/// <remarks>readonly</remarks>
		public int Reihenfolge { get; private set; }

		/// <remarks>readonly</remarks>
		public String AnwahlBehaelter { get; private set; }

		/// <summary>
		/// "Vaterartikel" des Behälters
		/// </summary>
		/// <remarks>readonly</remarks>
		public String ArtikelnummerElement { get; private set; }

		/// <remarks>readonly</remarks>
		public Boolean IstBehaelter { get; private set; }

        /// <summary>
        /// Artikel Bezeichnung
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Bezeichnung { get; private set; }

        /// <summary>
        /// Artikel VK-Preis in Landeswährung
        /// </summary>
        /// <remarks>readonly</remarks>
        public decimal? Einzelpreis { get; private set; }

        /// <summary>
        /// Lagermengeneinheit (z.B. Stk, Liter, Kg osw.)
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Lagermengeneinheit { get; private set; }

        /// <summary>
        /// Anzahl Dezimalstellen fuer die Basismengeneinheit
        /// </summary>
        /// <remarks>readonly</remarks>
        public short? DezimalstellenBasis { get; private set; }

        /// <summary>
        /// Gibt einen String für die Formatierung der Menge zurück
        /// </summary>
        public String StringFormat => "F" + DezimalstellenBasis.GetValueOrDefault().ToString();

        /// <summary>
        /// Kapazität des Behälters
        /// </summary>
        /// <remarks>readonly</remarks>
        public decimal? Kapazitaet { get; private set; }

        /// <summary>
        /// Enthält den Key <see cref="vmFuellzettel.AnwahlBehaelterKey" /> des Artikels
        /// </summary>
        public vmFuellzettel.AnwahlBehaelterKey AnwahlBehaelterKey
		{
			// A fresh key is built on every read. Because keys compare by Reihenfolge alone, it
			// still finds the entry stored under an earlier instance.
			get => new vmFuellzettel.AnwahlBehaelterKey(this.Reihenfolge, this.ArtikelnummerElement, this.AnwahlBehaelter, IstBehaelter, UmrechnungsfaktorVK);
		}

        /// <summary>
        /// Gibt den DataTable-Spaltenname zurück
        /// </summary>
		public String ColumnName
		{
			// The column name is the slot's Reihenfolge as text, so slot 7 gets column "7". It is
			// unique per slip because the slip's keys are unique by Reihenfolge.
			get => Reihenfolge.ToString();
		}

		/// <summary>
		/// Set to zero and then accumulated by vmFuellzettel.GetDataTable, so it holds the sum of
		/// outbound quantities of the rounds in the table built last.
		/// </summary>
		public decimal Summe { get; set; }

		private decimal? Befuellung = null;
		public String BefuellungText
		{
			set
			{
				// Parses with the current culture, and empty or unparsable text clears the value.
				// The number is rounded away from zero to DezimalstellenBasis places, or to zero
				// places when that is null, so with 2 places 2.345 is stored as 2.35.
				if (!String.IsNullOrEmpty(value) && Decimal.TryParse(value, out var dec))
				{
					dec = Decimal.Round(dec, (int)DezimalstellenBasis.GetValueOrDefault(), MidpointRounding.AwayFromZero);
                    Befuellung = dec;
				}
				else
                    Befuellung = null;
            }

			get
			{
				// Formats with "N" and the decimal places, which adds group separators; a null
				// value gives null.
				return Befuellung.HasValue ? Befuellung.Value.ToString("N" + DezimalstellenBasis.ToString()) : null;
			}
		}


        private decimal? Entnahme = null;
        public String EntnahmeText
        {
            set
            {
                // Follows the same parsing and rounding rules as BefuellungText.
                if (!String.IsNullOrEmpty(value) && Decimal.TryParse(value, out var dec))
                {
                    dec = Decimal.Round(dec, (int)DezimalstellenBasis.GetValueOrDefault(), MidpointRounding.AwayFromZero);
                    Entnahme = dec;
                }
                else
                    Entnahme = null;
            }

            get
            {
                return Entnahme.HasValue ? Entnahme.Value.ToString("N" + DezimalstellenBasis.ToString()) : null;
            }
        }

		/// <summary>
		/// Umrechnungsfaktor des Artikels
		/// </summary>
		/// <remarks>readonly</remarks>
		public decimal UmrechnungsfaktorVK { get; private set; }

		public vmArtikel()
		{
        }

		public vmArtikel(IGenericReader _Reader)
		{
			this.Reihenfolge = _Reader.GetInt32("Reihenfolge");
			this.AnwahlBehaelter = _Reader.GetString("AnwahlBehaelter");
			this.ArtikelnummerElement= _Reader.GetString("ArtikelnummerElement");
			this.IstBehaelter = _Reader.GetBoolean("IstBehaelter");
            this.Bezeichnung = _Reader.GetString("Bezeichnung");
            this.Einzelpreis = _Reader.GetNullableDecimal("Einzelpreis");
            this.Lagermengeneinheit = _Reader.GetString("Lagermengeneinheit");
            this.DezimalstellenBasis = _Reader.GetInt16("DezimalstellenBasis");
            this.Kapazitaet = _Reader.GetNullableDecimal("Kapazitaet");
            this.UmrechnungsfaktorVK = _Reader.GetDecimal("UmrechnungsfaktorVK");
        }
	}
}
