/*
 * Holds one slot's quantities within a single refill round: the quantity filled on the way out,
 * the quantity checked on the way back, and each of them converted to the base unit with the
 * article's factor. Instances are built either from explicit values, where the base quantities are
 * computed, or from a database reader row, where they are taken as stored. All properties are set
 * only by the constructors.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Text;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmErfassungAnwahl
    {
		/// <summary>
		/// Reihenfolge der Behälter = Primary Key
		/// </summary>
		/// <remarks>readonly</remarks>
		public int Reihenfolge { get; private set; }

        /// <summary>
        /// "Vaterartikel" des Behälters
        /// </summary>
        /// <remarks>readonly</remarks>
        public String ArtikelnummerElement { get; private set; }

		/// <remarks>readonly</remarks>
		public String AnwahlBehaelter { get; private set; }

		/// <remarks>readonly</remarks>
		public Boolean IstBehaelter { get; private set; }

		/// <summary>
		/// Menge beim Befüllen (Hinfahrt)
		/// </summary>
		/// <remarks>readonly</remarks>
		public decimal? MengeHin { get; private set; }

        /// <summary>
        /// Basismenge beim Befüllen (Hinfahrt)
        /// </summary>
        /// <remarks>readonly</remarks>
        public decimal? MengeBasisHin { get; private set; }

        /// <summary>
        /// Menge bei der Kontolle (Rückfahrt)
        /// </summary>
        /// <remarks>readonly</remarks>
        public decimal? MengeRueck { get; private set; }

        /// <summary>
        /// Basismenge bei der Kontolle (Rückfahrt)
        /// </summary>
        /// <remarks>readonly</remarks>
        public decimal? MengeBasisRueck { get; private set; }

        /// <summary>
        /// Umrechnungsfaktor des Artikels
		/// </summary>
		/// <remarks>readonly</remarks>
		public decimal UmrechnungsfaktorVK { get; private set; }

		public vmErfassungAnwahl()	
		{
        }

		public vmErfassungAnwahl(int _Reihenfolge, String _ArtikelnummerElement, String _AnwahlBehaelter, Boolean _IstBehaelter, decimal? _MengeHin, decimal? _MengeRueck, decimal _UmrechnungsfaktorVK)
		{
			this.Reihenfolge = _Reihenfolge;
			this.ArtikelnummerElement= _ArtikelnummerElement;
			this.AnwahlBehaelter = _AnwahlBehaelter;
			this.IstBehaelter = _IstBehaelter;
			this.MengeHin = _MengeHin;
			this.MengeRueck = _MengeRueck;
            this.UmrechnungsfaktorVK = _UmrechnungsfaktorVK;
            // Base quantity is quantity times factor, and a null quantity stays null because the
            // nullable multiplication is lifted. Example: MengeHin 3 with factor 12 gives
            // MengeBasisHin 36.
            MengeBasisHin = _MengeHin * _UmrechnungsfaktorVK;
            MengeBasisRueck = _MengeRueck * _UmrechnungsfaktorVK;
        }

		/// <summary>
		/// Reads one row. The base quantities come from the MengeBasis and MengeBasisRueck columns
		/// and are not recomputed from the factor, so they hold whatever the query delivered.
		/// </summary>
		public vmErfassungAnwahl(IGenericReader _Reader)
		{
			this.Reihenfolge = _Reader.GetInt32("Reihenfolge");
			this.ArtikelnummerElement= _Reader.GetString("ArtikelnummerElement");
			this.AnwahlBehaelter = _Reader.GetString("AnwahlBehaelter");
			this.IstBehaelter = _Reader.GetBoolean("IstBehaelter");
            // The outbound quantity is read from the column named Menge, not MengeHin.
            MengeHin = _Reader.GetNullableDecimal("Menge");
            MengeBasisHin = _Reader.GetNullableDecimal("MengeBasis");
            MengeRueck = _Reader.GetNullableDecimal("MengeRueck");
			MengeBasisRueck = _Reader.GetNullableDecimal("MengeBasisRueck");
            UmrechnungsfaktorVK = _Reader.GetDecimal("UmrechnungsfaktorVK");
		}
	}
}
