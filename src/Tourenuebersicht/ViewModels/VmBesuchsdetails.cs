/*
 * Collects the visit details shown for one tour entry: billing route, total weight, count, filling
 * rhythm, last visit, visit duration and checklists. The reader constructor fills these from one
 * data row, and the other constructor leaves them null. Both constructors load the checklists from
 * the data layer. Both leave Automatenartikel null for a caller to fill.
 */
using Newtonsoft.Json;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Compatibility;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmBesuchsdetails
	{
		#region Properties
		public vmToureintrag Toureintrag { get; private set; }
		public List<vmAutomatenartikel> Automatenartikel { get; set; }
		/// <summary>
		/// The machine identifier comes from Objektkennung first and from Objektnummer second. A
		/// value that is empty or only whitespace counts as missing, and the placeholder text is
		/// returned when both are missing or there is no entry.
		/// </summary>
		public String ObjektID {
			get
			{
				if (Toureintrag != null)
				{
					if (!String.IsNullOrWhiteSpace(Toureintrag.Objektkennung)) return Toureintrag.Objektkennung;
					if (!String.IsNullOrWhiteSpace(Toureintrag.Objektnummer)) return Toureintrag.Objektnummer;
				}
				return "<< Ungültige Kennung >>";
			}
			}
		/// <summary>
		/// No code shown here sets this to anything but 0.
		/// </summary>
		public double Fuellgrad { get; private set; }
		public String AbrechnungUeber { get; private set; }
		public String Gesamtgewicht { get; private set; }
		public Int32? Anzahl { get; private set; }
		public Int16? FuellrhythmusAlleWochen { get; private set; }
		public Int16? FuellrhythmusJeTage { get; private set; }
		/// <summary>
		/// With 2 and 1 this gives "alle 2 Wochen, je 1 Tag". With 1 and 3 it gives "alle 1 Woche,
		/// je 3 Tage". A null or zero in either value yields null, and the null suffixes
		/// interpolate as empty text.
		/// </summary>
		public String FuellrhythmusString => FuellrhythmusAlleWochen.GetValueOrDefault(0) > 0 && FuellrhythmusJeTage.GetValueOrDefault(0) > 0 ? $"alle {FuellrhythmusAlleWochen} Woche{(FuellrhythmusAlleWochen.GetValueOrDefault(0)>1? "n":null)}, je {FuellrhythmusJeTage} Tag{(FuellrhythmusJeTage.GetValueOrDefault(0)>1? "e": null)}" : null;
		public DateTime? LetzterBesuch { get; private set; }
		public Int32? BesuchsdauerMin { get; private set; }
		public List<Tuple<String, String>> Checklisten { get; private set; }
		#endregion Properties

		public vmBesuchsdetails(vmToureintrag _Toureintrag)
		{
			this.Toureintrag = _Toureintrag;
			this.Automatenartikel = null;

			this.AbrechnungUeber = null;
			this.Gesamtgewicht = null;
			this.Anzahl = null;
			this.FuellrhythmusAlleWochen = null;
			this.FuellrhythmusJeTage = null;
			this.LetzterBesuch = null;
			this.BesuchsdauerMin = null;
			// The checklists are fetched from the data layer for each new instance.
			Checklisten = AppCore.DBLayer.GetChecklistenTuple();

		}
		public vmBesuchsdetails(vmToureintrag _Toureintrag, IGenericReader _Reader)
		{
			this.Toureintrag = _Toureintrag;
			this.Automatenartikel = null;

			this.Fuellgrad = 0.0;
			this.AbrechnungUeber = _Reader.GetNullableString("AbrechnungUeber");
			this.Gesamtgewicht = _Reader.GetNullableString("GesamtGewicht");
			this.Anzahl = _Reader.GetNullableInt32("Anzahl");
			this.FuellrhythmusAlleWochen = _Reader.GetNullableInt16("FuellrhythmusAlleWochen");
			this.FuellrhythmusJeTage = _Reader.GetNullableInt16("FuellrhythmusJeTage");
			this.LetzterBesuch = _Reader.GetNullableDateTime("LetzterBesuch");
			BesuchsdauerMin = _Reader.GetNullableInt32("Besuchsdauer");
			Checklisten = AppCore.DBLayer.GetChecklistenTuple();
		}
	}
}
