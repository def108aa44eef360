/*
 * Holds one article row from the selection area of fill-slip entry, loaded from a reader, with the
 * quantity out, the quantity back, and the unit data used to convert and round them. Unit,
 * conversion factor, decimal places and quantity type come from the row when it has them. When it
 * does not, they fall back according to the static FuellartikelErfassungME setting: sales-unit
 * values when it is Verkauf, base-unit values otherwise. The quantity setters round to NKS, and
 * the base quantities multiply by the factor and round to the base decimal places.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using Sagede.OfficeLine.Engine;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using zenlera.Vending.Models;

namespace zenlera.Vending.Fuellzettel.Models
{
    /// <summary>
    /// Artikel im Anwahl-Bereich der Erfassung von Füllzetteln.
    /// </summary>
    public class FuellzettelErfassungAnwahl : Artikel
    {
        #region Fields
        private decimal? kapazitaet = null;
        private decimal? mengeHin = null;
        private decimal? mengeZurueck = null;
        private string mengeneinheit = null;
        private decimal? umrechnungsfaktor = null;
        private short? nks = null;
        private ArtikelMengenart? mengenart = null;
        #endregion

        #region Ctor

        public FuellzettelErfassungAnwahl() : base() { }

        public FuellzettelErfassungAnwahl(IGenericReader _Reader) 
          : base(_Reader)
        {
            this.kapazitaet = null;
            this.mengeHin = null;
            this.mengeZurueck = null;
            this.mengeneinheit = null;
            this.umrechnungsfaktor = null;
            this.nks = null;
            this.mengenart = null;

            this.Reihenfolge = _Reader.GetInt32("Reihenfolge");
            this.AnwahlBehaelter = _Reader.GetNullableString("AnwahlBehaelter");
            this.IstBehaelter = _Reader.GetNullableBoolean("IstBehaelter");
            this.Einzelpreis = _Reader.GetNullableDecimal("Einzelpreis");
            this.kapazitaet = _Reader.GetNullableDecimal("Kapazitaet");
            // NKS has to be read before Menge and MengeRueck, because their setters round with
            // NKS. If the order were swapped, they would round with the fallback decimal places.
            this.nks = _Reader.GetNullableInt16("NKS");
            this.MengeHin = _Reader.GetNullableDecimal("Menge");
            this.MengeZurueck = _Reader.GetNullableDecimal("MengeRueck");
            this.mengeneinheit = _Reader.GetNullableString("Mengeneinheit");
            this.umrechnungsfaktor = _Reader.GetNullableDecimal("Umrechnungsfaktor");
            
            short? mengenart = _Reader.GetNullableInt16("Mengenart");
            // The stored short is cast through int to the enum. A null column keeps the fallback
            // in Mengenart active.
            this.mengenart = mengenart != null ? (ArtikelMengenart)(int)mengenart : (ArtikelMengenart?)null;
        }
        #endregion

        #region public Properties  
        public string AnwahlBehaelter { get; set; }
        public int Reihenfolge { get; }
        public bool? IstBehaelter { get; }
        public decimal? Einzelpreis { get; }
        public decimal? Kapazitaet
        {
            // Divides the raw capacity by the factor and rounds it to NKS, half away from zero.
            // For example, 27 with factor 6 and NKS 0 gives 4.5, which becomes 5. The result is
            // null when the capacity is missing or the factor is null or not positive.
            get => this.kapazitaet.HasValue && this.Umrechnungsfaktor > 0m ?
                   Math.Round((decimal)this.kapazitaet / (decimal)this.Umrechnungsfaktor, this.NKS.GetValueOrDefault(), MidpointRounding.AwayFromZero) :
                   (decimal?)null;
        }


        public decimal? MengeHin
        { 
            get => this.mengeHin;
            // A null NKS means zero places, so 2.5 becomes 3.
            set => this.mengeHin = value == null ? value : Math.Round((decimal)value, this.NKS.GetValueOrDefault(), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Multiplies by the factor and rounds to DezimalstellenBasis, so 3 with factor 6 gives 18.
        /// The result is null when either value is null.
        /// </summary>
        public decimal? MengeBasisHin => 
            this.MengeHin != null && this.Umrechnungsfaktor != null ?
            Math.Round((decimal)this.MengeHin * (decimal)this.Umrechnungsfaktor, this.DezimalstellenBasis.GetValueOrDefault(), MidpointRounding.AwayFromZero) :
            (decimal?)null;

        public decimal? MengeZurueck 
        { 
            get => this.mengeZurueck;
            set => this.mengeZurueck = value == null ? value : Math.Round((decimal)value, this.NKS.GetValueOrDefault(), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Same conversion as MengeBasisHin, applied to the quantity back.
        /// </summary>
        public decimal? MengeBasisZurueck => 
            this.MengeZurueck != null && this.Umrechnungsfaktor != null ?
            Math.Round((decimal)this.MengeZurueck * (decimal)this.Umrechnungsfaktor, this.DezimalstellenBasis.GetValueOrDefault(), MidpointRounding.AwayFromZero) :
            (decimal?)null;

        public string Mengeneinheit 
        {
            get { 
                // A blank or whitespace unit from the row counts as missing.
                if (!string.IsNullOrWhiteSpace(this.mengeneinheit)) return this.mengeneinheit;
                return vmFuellzettelErfassungV.FuellartikelErfassungME == ArtikelMengenart.Verkauf ? this.Verkaufsmengeneinheit : this.Basismengeneinheit;
            }
        }
        /// <summary>
        /// In the base-unit case with no factor on the row, the factor is 1, so the base quantities
        /// equal the entered quantities apart from rounding.
        /// </summary>
        public decimal? Umrechnungsfaktor 
          { get => this.umrechnungsfaktor != null ? this.umrechnungsfaktor : vmFuellzettelErfassungV.FuellartikelErfassungME == ArtikelMengenart.Verkauf ? this.UmrechnungsfaktorVK : (decimal?)1; }
        public short? NKS 
          { get => this.nks != null ? this.nks : vmFuellzettelErfassungV.FuellartikelErfassungME == ArtikelMengenart.Verkauf ? this.DezimalstellenVK : this.DezimalstellenBasis; }

        /// <summary>
        /// Each fallback reads the static setting on every access, so changing that setting after
        /// loading changes these values.
        /// </summary>
        public ArtikelMengenart? Mengenart => this.mengenart != null ? this.mengenart : vmFuellzettelErfassungV.FuellartikelErfassungME;
        #endregion
    }
}
