/*
 * Describes one article in a machine, with its suggested fill quantity and its available stock,
 * filled from one data row. Both quantities are rendered as fixed-point text with the article's
 * base-unit decimal places. AnwahlenBehaelter is not read from the row and stays null until a
 * caller sets it.
 */
using Newtonsoft.Json;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Compatibility;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Data;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmAutomatenartikel
	{
		#region Properties
		public String ArtikelnummerElement { get; set; }
		public String Bezeichnung { get; set; }
		public String AnwahlenBehaelter { get; set; }
		public Boolean IstBehaelter { get; set; }
		public decimal? Kapazitaet { get; set; }
		public decimal? VorschlagMenge { get; set; }
		/// <summary>
		/// The F format writes no group separators, so DezimalstellenBasis 3 and 12.5 give
		/// "12.500", with the decimal sign taken from the current culture.
		/// </summary>
		public string VorschlagMengeFormatiert => VorschlagMenge != null ? VorschlagMenge.Value.ToString("F"+DezimalstellenBasis.ToString()) : null;
		public decimal? LagerbestandVerfuegbar { get; set; }
		/// <summary>
		/// This is formatted the same way as the suggested quantity, so both columns show matching
		/// decimal places.
		/// </summary>
		public string LagerbestandVerfuegbarFormatiert => LagerbestandVerfuegbar != null ? LagerbestandVerfuegbar.Value.ToString("F" + DezimalstellenBasis.ToString()) : null;
		public String Basismengeneinheit { get; set; }
		public short DezimalstellenBasis { get; set; }
		#endregion Properties

		#region Konstruktoren
		public vmAutomatenartikel()
        {
        }
		public vmAutomatenartikel(IGenericReader _Reader)
		{
			this.ArtikelnummerElement = _Reader.GetNullableString("ArtikelnummerElement");
			this.Bezeichnung = _Reader.GetNullableString("Bezeichnung");
			// This value has no column in the row and must be set afterwards.
			this.AnwahlenBehaelter = null;
			this.IstBehaelter = _Reader.GetBoolean("IstBehaelter");
			this.Kapazitaet = _Reader.GetNullableDecimal("Kapazitaet");
			this.VorschlagMenge = _Reader.GetNullableDecimal("VorschlagMenge");
			this.Basismengeneinheit = _Reader.GetNullableString("Basismengeneinheit");
            // A null column means 0 decimal places, so 12.4 is shown as "12".
            this.DezimalstellenBasis = _Reader.GetNullableInt16("DezimalstellenBasis").GetValueOrDefault(0);
            this.LagerbestandVerfuegbar = _Reader.GetNullableDecimal("LagerbestandVerfuegbar");
		}
		#endregion Konstruktoren
	}
}
