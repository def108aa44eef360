/*
 * Holds one machine meter for display: its id, label and meter version, plus the last recorded
 * reading with its date and version. The reader constructor fills every value from one data row.
 * The three-argument constructor leaves the reading, its date and the decimal places unset. The
 * decimal places in NKS decide how the reading is rendered as text.
 */
using Newtonsoft.Json;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Compatibility;
using Sagede.OfficeLine.Data;
using System;
using System.Data;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmObjektZaehler : ViewModelBase
	{
		#region Properties
		public int? ZaehlerID { get; }
		public string Bezeichnung { get; }
		public int ZaehlerVersion { get; }
		/// <summary>
		/// Assignments through this setter are ignored, so only the reader constructor can change
		/// the decimal places.
		/// </summary>
		public int NKS { get => _nks; set { } }

		public decimal? LZSStand { get; }
		/// <summary>
		/// The N format uses the current culture's group separators, so NKS 2 and a reading of
		/// 1234.5 give "1,234.50" under an English culture.
		/// </summary>
		public string LZSStandString => LZSStand.HasValue ? LZSStand.Value.ToString($"N{NKS}") : null;
		public DateTime? LZSDatum { get; }
		public int? LZSZaehlerVersion { get; }
		#endregion

		#region Felder
		private int _nks = 0;
		#endregion

		#region Konstruktor
		public vmObjektZaehler()
		{
		}
		public vmObjektZaehler(int? _ZaehlerID, string _Bezeichnung, int _ZaehlerVersion)
		{
			ZaehlerID =  _ZaehlerID;
			Bezeichnung =  _Bezeichnung;
			ZaehlerVersion =  _ZaehlerVersion;
		}
		public vmObjektZaehler(IGenericReader _Reader)
		{
			ZaehlerID = _Reader.GetInt32("ZaehlerID");
			Bezeichnung = _Reader.GetNullableString("Bezeichnung1");
			ZaehlerVersion = _Reader.GetInt32("ZaehlerVersion");
			// The column is read as a 16-bit value and widened into the int field.
			_nks = _Reader.GetInt16("NKS");
			LZSStand = _Reader.GetNullableDecimal("LZSStand");
			LZSDatum = _Reader.GetNullableDateTime("LZSDatum");
			LZSZaehlerVersion = _Reader.GetNullableInt32("LZSZaehlerVersion");
		}
		#endregion
	}
}
