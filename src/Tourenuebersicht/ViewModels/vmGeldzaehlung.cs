/*
 * Holds one stored money count as a record filled from a data reader row. It carries the counter
 * reading, note and coin sums, two token counts, the cashless, invoice, subsidy and refund sums,
 * the currency code and the closing date. vmGeldzaehlungErfassung.SetGeldzaehlung copies these
 * values into its editable fields.
 */
using System;
using System.Text;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmGeldzaehlung
	{
		#region Properties

		/// <summary>
		/// ID is the only settable property; everything else is fixed once the constructor has run.
		/// </summary>
		public int ID { get; set; }

		public string Objektnummer { get; }

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly int? zaehlerID = null;
		public int? ZaehlerID
		{
			get { return zaehlerID; }
		}
		public decimal? Zaehlerstand { get;  }

		public int? ZaehlerstandID { get;  }
		public int? ZaehlerVersion { get;  }

		public int SummeScheine { get; }
		public decimal SummeMuenzen { get; }

		public string Befueller { get; }

		public int Jeton1 { get; }
		public int Jeton2 { get; }
		public DateTime? Erfassung { get; }
		public DateTime? AbgeschlossenAm { get; }

		public string ObjektKunde { get; }

		public decimal SummeBargeldlos { get; }
		public decimal SummeRechnung { get; }
		public decimal SummeZuschuss { get; }
		public decimal SummeRueckverguetung { get; }

		public string WKz { get; }

		public string Kontrollzettelnummer { get; }

		public decimal? AnzahlTest { get; }
		#endregion

		#region Collections

		#endregion

		#region Constructors and Startup

		/// <summary>
		/// Leaves every value at its default.
		/// </summary>
		public vmGeldzaehlung()
		{
		}

		public vmGeldzaehlung(Sagede.OfficeLine.Data.IGenericReader _Reader)
		{
			// Some properties read columns of other names: Stand goes into Zaehlerstand, Kto into
			// ObjektKunde, and Jeton01 and Jeton02 into Jeton1 and Jeton2. Non-nullable getters
			// are used for ID, the sums and the token counts; nullable ones are used for the
			// counter fields, AbgeschlossenAm and AnzahlTest.
			ID = _Reader.GetInt32("ID");
			Objektnummer = _Reader.GetString("Objektnummer");
			zaehlerID = _Reader.GetNullableInt32("ZaehlerID");
			Zaehlerstand = _Reader.GetNullableDecimal("Stand");
			ZaehlerVersion = _Reader.GetNullableInt32("ZaehlerVersion");
			SummeScheine = _Reader.GetInt32("SummeScheine");
			SummeMuenzen = _Reader.GetDecimal("SummeMuenzen");

			Befueller = _Reader.GetString("Befueller");
			Jeton1 = _Reader.GetInt32("Jeton01");
			Jeton2 = _Reader.GetInt32("Jeton02");
			Erfassung = _Reader.GetDateTime("Erfassung");
			AbgeschlossenAm = _Reader.GetNullableDateTime("AbgeschlossenAm");

			ObjektKunde = _Reader.GetString("Kto");

			SummeBargeldlos = _Reader.GetDecimal("SummeBargeldlos");
			SummeRechnung = _Reader.GetDecimal("SummeRechnung");
			SummeZuschuss = _Reader.GetDecimal("SummeZuschuss");
			SummeRueckverguetung = _Reader.GetDecimal("SummeRueckverguetung");

			ZaehlerstandID = _Reader.GetNullableInt32("ZaehlerstandID");
			WKz = _Reader.GetString("WKz");
			Kontrollzettelnummer = _Reader.GetString("Kontrollzettelnummer");
			AnzahlTest = _Reader.GetNullableDecimal("AnzahlTest");
		}

		#endregion
	}
}
