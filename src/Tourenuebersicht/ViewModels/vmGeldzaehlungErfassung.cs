/*
 * Edit model for entering a new money count at a vending machine object or reopening a stored one.
 * A new count starts from constructor defaults: token values from configuration and the client's
 * own currency. SetGeldzaehlung loads a stored vmGeldzaehlung by first calling SetObjekt and then
 * copying every field. Totals, the accounting period and the displayed exchange rate are derived
 * on each read from the current date, currency and amounts. Changing the object clears the
 * selected counter and notifies the token values, and changing date or currency notifies the rate
 * text.
 */
using zenlera.Vending.Core;

using Sagede.OfficeLine.Engine;

using System;
using System.Collections.Generic;
using System.Linq;

using Waehrung = Sagede.OfficeLine.Engine.Waehrung;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmGeldzaehlungErfassung : ViewModelBase
	{
		#region Properties
		/// <summary>
		/// Comes from the loaded source count, so it stays null for a new count; Statustext and the
		/// enabled states below depend on it.
		/// </summary>
		public int? ID => SourceGeldzaehlung?.ID;


		public Dictionary<string, string> ListWaehrung { get; set; } = new Dictionary<string, string>();

		private vmObjekt objekt = null;
		[DependentProperties(nameof(Jeton01Wert), nameof(Jeton02Wert))]
		public vmObjekt Objekt
		{
			get => objekt;
			set
			{
				SetCalcProperty(ref objekt, value);
				// Clearing the counter here keeps a previous object's counter from staying
				// selected; SetObjekt picks the new object's first counter afterwards.
				SelectedObjektZaehler = null;
			}
		}

		public List<vmMitarbeiter> ListBefueller { get; set; }


		public string Statustext => ID.HasValue ? $"Zählung Nr. {ID}" : "[ Neu ]";

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private decimal? jeton01StandardWert = null;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private decimal? jeton02StandardWert = null;
		public decimal? Jeton01StandardWert 
		{ 
			get => jeton01StandardWert;
			set => jeton01StandardWert = value;
		}
		public decimal? Jeton02StandardWert
		{
			get => jeton02StandardWert;
			set => jeton02StandardWert = value;
		}

		private string befueller = null;
		public string Befueller 
		{
			get => befueller;
			set => SetProperty(ref befueller, value);
		}

		private int zaehlerID = 0;
		public int ZaehlerID 
		{
			get => zaehlerID;
			set => SetProperty(ref zaehlerID, value); 
		}

		private vmObjektZaehler selectedObjektZaehler = null;
		public vmObjektZaehler SelectedObjektZaehler
		{
			get => selectedObjektZaehler;
			set => SetProperty(ref selectedObjektZaehler, value);
		}

		private decimal? zaehlerstand = null;
		public decimal? Zaehlerstand 
		{ 
			get => zaehlerstand;
			set => SetProperty(ref zaehlerstand, value);
		}

		private DateTime datum = DateTime.Now.Date;
		[DependentProperties(nameof(Periodenkurs))]
		public DateTime Datum 
		{ 
			get => datum; 
			set
			{
				// Any value after today's midnight, including a later time today, becomes today's
				// date; earlier values are kept as given.
				if (value <= DateTime.Now.Date)
					SetCalcProperty(ref datum, value);
				else
					SetCalcProperty(ref datum, DateTime.Now.Date);
			} 
		}

		private decimal summeMuenzen = 0;
		public decimal SummeMuenzen 
		{
			get => summeMuenzen; 
			set => SetProperty(ref summeMuenzen, value);
		}

		private int summeScheine = 0;
		public int SummeScheine 
		{ 
			get => summeScheine;
			set => SetProperty(ref summeScheine, value);
		}

		private decimal summeBargeldlos = 0;
		public decimal SummeBargeldlos 
		{ 
			get => summeBargeldlos;
			set => SetProperty(ref summeBargeldlos, value);
		}

		private decimal summeRechnung = 0;
		public decimal SummeRechnung 
		{ 
			get => summeRechnung;
			set => SetProperty(ref summeRechnung, value);
		}

		private decimal summeZuschuss = 0;
		public decimal SummeZuschuss 
		{
			get => summeZuschuss; 
			set => SetProperty(ref summeZuschuss, value);
		}

		private decimal summeRueckverguetung = 0;
		public decimal SummeRueckverguetung 
		{
			get => summeRueckverguetung; 
			set => SetProperty(ref summeRueckverguetung, value);
		}

		public decimal? Jeton01Wert
		{
			get 
			{
				// Priorität: 1. Automat, 2. Netgrundlage, 3. 0
				return Objekt?.Jeton01Wert ?? Jeton01StandardWert; 
			}
		}
		public decimal? Jeton02Wert
		{
			get
			{
				return Objekt?.Jeton02Wert ?? Jeton02StandardWert;
			}
		}

		private int jeton01Anzahl = 0;
		public int Jeton01Anzahl 
		{ 
			get => jeton01Anzahl;
			set => SetProperty(ref jeton01Anzahl, value);
		}
		private int jeton02Anzahl = 0;
		public int Jeton02Anzahl 
		{ 
			get => jeton02Anzahl; 
			set => SetProperty(ref jeton02Anzahl, value);
		}

		/// <summary>
		/// True only for a new count that has no closing date yet.
		/// </summary>
		public bool IsNotUpdateAndNotAbgeschlossen => !ID.HasValue && !AbgeschlossenAm.HasValue;
		public bool IsAbgeschlossen => AbgeschlossenAm.HasValue;
		public DateTime? AbgeschlossenAm { get; set; }

		/// <summary>
		/// Coins can be edited only on a new, unclosed count.
		/// </summary>
		public bool SummeMuenzenEnabled => !IsAbgeschlossen && !ID.HasValue;

		/// <summary>
		/// Coin sum in whole cents, e.g. 12.34 gives 1234; Math.Round on a decimal rounds a half to
		/// even.
		/// </summary>
		public int Cent01 => (int)Math.Round(SummeMuenzen * 100, 0);

		/// <summary>
		/// Each token count is multiplied by its per-token value, with an unknown value counted as
		/// 0, e.g. 3 × 0.50 + 2 × 1.00 = 3.50.
		/// </summary>
		public decimal SummeJetons => jeton01Anzahl * Jeton01Wert.GetValueOrDefault() + jeton02Anzahl * Jeton02Wert.GetValueOrDefault(); 

		/// <summary>
		/// Tokens are not part of this total; the refund sum is subtracted and every other sum
		/// added.
		/// </summary>
		public decimal SummeGesamt => SummeMuenzen + SummeScheine + SummeRechnung + SummeBargeldlos + SummeZuschuss - SummeRueckverguetung;

		private string kontrollzettelnummer = null;
		public string Kontrollzettelnummer 
		{ 
			get => kontrollzettelnummer;
			set => SetProperty(ref kontrollzettelnummer, value);
		}

		private decimal? testportionen = null;
		public decimal? AnzahlTest
		{
			get => testportionen;
			set => SetProperty(ref testportionen, value);
		}

		[DependentProperties(nameof(Periodenkurs))]
		public string WKz 
		{
			get => wkz;
			set => SetCalcProperty(ref wkz, value);
		}

		/// <summary>
		/// Maps Datum to the client's accounting period, which Umrechnungskurs uses to pick the
		/// rate.
		/// </summary>
		public int Periode => AppCore.DBLayer.Mandant.PeriodenManager.Perioden.Date2Periode(Datum).Value;

		public Waehrung Waehrung => string.IsNullOrWhiteSpace(WKz) ? null : AppCore.DBLayer.Mandant.WaehrungsManager.Waehrungen[WKz];

		public double? Umrechnungskurs
		{
			get
			{ 
				// No rate is looked up when no currency is set or the currency is not foreign to
				// the client.
				if(string.IsNullOrWhiteSpace(WKz) || !AppCore.DBLayer.Mandant.WaehrungsManager.IsFremdwaehrung(WKz, -1))
					return null;
				else
				{
					try
					{
						// Ignoriere jede Exception beim Abfragen des Umrechnungskurses und gebe einfach nichts zurück.
						return Waehrung?.GetRate(AppCore.DBLayer.Mandant.Id, Periode);
					}
					catch
					{
						return null;
					}
				}
			}
		}

		public string Periodenkurs
		{
			get
			{
				// Wenn der Umrechnungskurs NULL ist, dann ist scheinbar ein Problem bei den Perioden aufgetreten
				// Jetzt wird der Umrechnungskurs nicht mehr einfach auf "1" hochgesetzt, sondern es wird nichts angezeigt.

				var kurs = Umrechnungskurs;
				// A null or zero rate yields no text, so an unusable rate is never shown as 1 and
				// never divided by.
				if (kurs.GetValueOrDefault() == default(double))
					return null;//denn es nichts bringt "| Umrechnungskurs 1,000000 " fehlinformationen
				else
				{
					// Umrechnungskurs ist nicht null, wir können DIV rechnen ohne abzustürzen
					double umrechungkurs = 1;
					// The displayed value is the inverse of the stored rate, e.g. a rate of 0.8
					// shows as 1.250000 with six decimals.
					kurs = umrechungkurs / kurs;
					return $"| Umrechnungskurs {kurs:N6}";
				}
			}
		}

		/// <summary>
		/// Set only through SetGeldzaehlung; stays null for a new count.
		/// </summary>
		public vmGeldzaehlung SourceGeldzaehlung = null;

		private string wkz = null;
		#endregion

		#region Collections

		#endregion
		#region Public Methods


		#endregion

		#region Constructors
		public vmGeldzaehlungErfassung()
		{
			// Standard token values become 0 when configuration has none; Jeton01Wert and
			// Jeton02Wert use them for objects without their own values.
			Jeton01StandardWert = Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "Jeton01Wert").ToDecimal() ?? 0;
			Jeton02StandardWert = Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "Jeton02Wert").ToDecimal() ?? 0;

			ListBefueller = AppCore.DBLayer.GetMitarbeiter();
			ListWaehrung = AppCore.DBLayer.GetWaehrung();

			// A new count starts in the client's own currency; the WKz setter also refreshes
			// Periodenkurs.
			WKz = AppCore.DBLayer.Mandant.WaehrungsManager.WaehrungMandant.Wkz;
		}
		#endregion
		public void SetObjekt(string _Objektnummer)
		{
			// Throws when no object is found. Befueller is copied from the object only if none is
			// set yet and the count is not closed.
			Objekt = AppCore.DBLayer.GetObjekt(_Objektnummer, true);
			if (objekt == null)
				throw new Exception("Automat konnte nicht geladen werden: Kein Kunde und keine Lieferadresse hinterlegt.");
			if (Befueller == null && !IsAbgeschlossen && !string.IsNullOrWhiteSpace(objekt.Befueller))
				Befueller = objekt.Befueller;
			SelectedObjektZaehler = Objekt.Zaehler?.FirstOrDefault();
		}

		public void SetGeldzaehlung (vmGeldzaehlung _Geldzaehlung)
		{
			SourceGeldzaehlung = _Geldzaehlung;

			if (SourceGeldzaehlung == null)
				return;

			// SetObjekt must run first: it resets and picks a counter and may set Befueller, and
			// the lines below then overwrite both with the stored values.
			SetObjekt(_Geldzaehlung.Objektnummer);

			// A count without a counter ID looks for ID 0, and no match leaves the selection null.
			SelectedObjektZaehler = Objekt.Zaehler?.FirstOrDefault(x => x.ZaehlerID == _Geldzaehlung.ZaehlerID.GetValueOrDefault());
			// Datum goes through its setter, so a stored future date is clamped to today.
			if(_Geldzaehlung.Erfassung.HasValue) Datum = _Geldzaehlung.Erfassung.Value;
			Zaehlerstand = _Geldzaehlung.Zaehlerstand;
			SummeMuenzen = _Geldzaehlung.SummeMuenzen;
			SummeScheine = _Geldzaehlung.SummeScheine;
			Befueller = _Geldzaehlung.Befueller;
			Jeton01Anzahl = _Geldzaehlung.Jeton1;
			Jeton02Anzahl = _Geldzaehlung.Jeton2;
			AbgeschlossenAm = _Geldzaehlung.AbgeschlossenAm;
			SummeBargeldlos = _Geldzaehlung.SummeBargeldlos;
			SummeRechnung = _Geldzaehlung.SummeRechnung;
			SummeZuschuss = _Geldzaehlung.SummeZuschuss;
			SummeRueckverguetung = _Geldzaehlung.SummeRueckverguetung;
			WKz = _Geldzaehlung.WKz;
			Kontrollzettelnummer = _Geldzaehlung.Kontrollzettelnummer;
			AnzahlTest = _Geldzaehlung.AnzahlTest;
		}
	}
}
