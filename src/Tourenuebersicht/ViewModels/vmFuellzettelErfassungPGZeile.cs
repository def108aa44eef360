/*
 * One price-group row of the fill slip grid. It holds the articles sharing a price, takes the
 * quantity returned, and derives the difference to their combined capacity plus a colour for it.
 * Every change of MengeZurueck also calls the callback passed to the constructor;
 * vmFuellzettelErfassungPG passes a handler that refreshes its cash totals.
 */
using zenlera.Vending.Core;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmFuellzettelErfassungPGZeile : ViewModelBase
	{
		#region Properties

		public decimal Preis { get; set; }

		/// <summary>
		/// Liste mit Artikel-Stammdaten des Füllzettels
		/// </summary>
		[Display(AutoGenerateField = false)]
		public List<vmFuellzettelArtikel> FuellzettelArtikel { get; } = null;

		public event Action MengeZurueckChanged = null;

		private decimal? mengeZurueck = null;
		[DependentProperties(nameof(MengeDifferenz), nameof(MengeDifferenzColor))]
		public decimal? MengeZurueck
		{
			get { return mengeZurueck; }
			set
			{ 
				// The field is stored before the callback fires, so totals the callback recomputes
				// from MengeDifferenz see the new value.
				SetCalcProperty(ref mengeZurueck, value);
				MengeZurueckChanged?.Invoke();
			}
		}

		[Display(AutoGenerateField = false)]
		public SolidColorBrush MengeDifferenzColor
		{
			get
			{
				// Green when the difference equals the capacity, i.e. nothing came back; red when
				// more came back than the capacity; otherwise black. A null MengeDifferenz
				// compares false both ways and stays black.
				return MengeDifferenz == GesamtKapazitaet ? Brushes.DarkGreen : (MengeDifferenz < 0 ? Brushes.DarkRed : Brushes.Black);
			}
		}
		/// <summary>
		/// Differenz zwischen MengeZurueck und Gesamt-Kapazität
		/// </summary>
		public decimal? MengeDifferenz
		{
			// Example: capacities 10 and 6 with 4 returned give 16 − 4 = 12; with no entry the
			// result is null rather than a number.
			get { return MengeZurueck != null ? GesamtKapazitaet - (decimal)MengeZurueck : (decimal?)null; }
		}
		/// <summary>
		/// Gesamt-Kapazität aller Artikel in der Zeile
		/// </summary>
		public decimal GesamtKapazitaet
		{
			// An article without a capacity counts as 0.
			get { return FuellzettelArtikel.Sum(i => i.Kapazitaet.GetValueOrDefault()); }
		}
		/// <summary>
		/// Tooltip für Grid-Zeile. 
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string ToolTipText
		{
			get 
			{
				StringBuilder sb = new StringBuilder();
				foreach (var item in FuellzettelArtikel)
					sb.AppendLine(item.ArtikelnummerElement + " - " + item.Bezeichnung);
				return sb.ToString();
			}
		}
		#endregion

		#region Collections

		#endregion

		#region Constructors and Startup

		public vmFuellzettelErfassungPGZeile(decimal _Preis, List<vmFuellzettelArtikel> _FuellzettelArtikel, Action _MengeZurueckChanged)
		{
			Preis = _Preis;
			FuellzettelArtikel = _FuellzettelArtikel;
			MengeZurueckChanged = _MengeZurueckChanged;
		}

		#endregion
	}
}
