/*
 * Wraps one selection row of a filling slip and exposes its values for editing. Every property
 * reads or writes the wrapped row directly, so edits land in that object. The two text properties
 * format the quantities out and back with the row's decimal places and parse typed input into
 * numbers. They raise OnValueChanged only when the parsed number differs, and the capture view
 * model relies on that event to mark its entry dirty.
 */
using Sagede.OfficeLine.Compatibility;
using Sagede.OfficeLine.Data;
using System;
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Models;


namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    public class vmAnwahlFaecherErfassung : ViewModelBase
    {
        /// <summary>
        /// Only the two text setters raise this event. Setting MengeHin or MengeZurueck directly
        /// raises nothing.
        /// </summary>
        public event Action OnValueChanged = null;
        #region Properties
        public FuellzettelErfassungAnwahl Anwahl => anwahl;
		public int Reihenfolge => anwahl.Reihenfolge;
		public string AnwahlBehaelter { get=>anwahl.AnwahlBehaelter; set=>anwahl.AnwahlBehaelter= value; }
		public string ArtikelnummerElement => anwahl.Artikelnummer;
		public bool? IstBehaelter => anwahl.IstBehaelter;
		public string Bezeichnung => anwahl.Bezeichnung1;
		public decimal? Einzelpreis => anwahl.Einzelpreis;
		public decimal? Kapazitaet => anwahl.Kapazitaet;
		/// <summary>
		/// Capacity is formatted with the base-unit decimal places, while the quantities below use
		/// NKS.
		/// </summary>
		public string KapazitaetText => Kapazitaet != null ? Kapazitaet.Value.ToString($"N{anwahl.DezimalstellenBasis}"): null;
		public decimal? MengeHin { get => anwahl.MengeHin; set=>anwahl.MengeHin=value; }
		public string MengeHinText {
			get
            {
				return this.MengeHin.HasValue ? this.MengeHin.Value.ToString($"N{anwahl.NKS}") : null;
            }
			set
            {
				var _value = value.ToDecimal();
                // The comparison is between nullable decimals, so 5 against 5.00 counts as equal
                // and raises no event, while null against 0 counts as a change.
                if (this.MengeHin != _value)
                {
					this.MengeHin = _value;
					OnValueChanged?.Invoke();
                }
			}
		}
		public decimal? MengeZurueck { get => anwahl.MengeZurueck; set=>anwahl.MengeZurueck=value; }
		public string MengeZurueckText {
			get
            {
				return this.MengeZurueck.HasValue ? this.MengeZurueck.Value.ToString($"N{anwahl.NKS}") : null;
			}
			set
			{
				var _value = value.ToDecimal();
				if (this.MengeZurueck != _value)
				{
					this.MengeZurueck = _value;
					OnValueChanged?.Invoke();
				}
			}
		}
        #endregion Properties

        #region Felder
        /// <summary>
        /// Only the reader constructor assigns this field.
        /// </summary>
        private FuellzettelErfassungAnwahl anwahl = null;
        #endregion Felder

		#region Konstruktoren
		public vmAnwahlFaecherErfassung()
        {
        }
		public vmAnwahlFaecherErfassung(IGenericReader _Reader)
		{
			anwahl = new FuellzettelErfassungAnwahl(_Reader);
		}
		#endregion Konstruktoren
	}
}
