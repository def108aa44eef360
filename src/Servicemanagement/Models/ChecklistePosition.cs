/*
 * One line of a checklist, read either from a template or from a stored checklist. Load fills the
 * fields from a reader and skips ID, Reihenfolge and Wert when the reader has no such column.
 * LoadKuerzel_OL fills the same object through DBLayerSM from a Kuerzel, and Update sets ID and
 * AngelegtAm. Several nullable fields have _OL counterparts that map null to a default value and
 * back.
 */
using System;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class ChecklistePosition : IChecklistePosition {

		#region Eigenschaften

		[CommandParameter]
		public int? ID { get; private set; }
		public int ID_OL => ID ?? 0;

		/// <summary> Wird beim Speichern von Hand übergeben </summary>
		public int? Reihenfolge { get; private set; }

		[CommandParameter]
		public string Kuerzel { get; private set; }
		[CommandParameter]
		public string Bezeichnung1 { get; set; }
		[CommandParameter]
		public string Bezeichnung2 { get; set; }
		[CommandParameter]
		public string Text { get; set; }
		[CommandParameter]
		public string Gruppe { get; set; }

		[CommandParameter]
		public Datentyp? Datentyp { get; set; }
		/// <summary>
		/// Reading null gives default(Datentyp), and writing default(Datentyp) stores null.
		/// </summary>
		public Datentyp Datentyp_OL { get { return Datentyp ?? default(Datentyp); } set { Datentyp = value == default(Datentyp) ? (Datentyp?)null : value; } }

		/// <summary>
		/// The attribute names Nachkommastellen, which is the same column Load reads into NKS.
		/// </summary>
		[CommandParameter("Nachkommastellen")]
		public short? NKS { get; set; }
		/// <summary>
		/// Writing 0 stores null, so zero decimal places and no value read back the same.
		/// </summary>
		public short NKS_OL { get { return NKS ?? 0; } set { NKS = value == 0 ? (short?)null : value; } }

		[CommandParameter]
		public string ME { get; set; }
		[CommandParameter]
		public string Sollwert { get; set; }

		[CommandParameter]
		public bool? Pflichtfeld { get; set; }
		/// <summary>
		/// Writing false stores null, so false and unset cannot be told apart.
		/// </summary>
		public bool Pflichtfeld_OL { get { return Pflichtfeld ?? false; } set { Pflichtfeld = value ? true : (bool?)null; } }

		[CommandParameter]
		public string Datenherkunft { get; set; }
		[CommandParameter]
		public string Wert { get; set; }

		public DateTime? AngelegtAm { get; private set; }
		public DateTime AngelegtAm_OL => AngelegtAm ?? default(DateTime);

		#endregion Eigenschaften

		#region Initialisierung

		public ChecklistePosition() {
		}

		public ChecklistePosition(IGenericReader _Reader) {
			Load(_Reader);
		}

		public void Init_OL(Sagede.OfficeLine.Interop90.Mandant _Mandant) {
			OLStartBase.InitCoreMandant(_Mandant);
		}

		#endregion Initialisierung

		#region Methoden

		/// <summary> Liest eine Position; die Vorlage liefert weder ID noch Reihenfolge noch Wert </summary>
		internal void Load(IGenericReader _Reader) {
			if (_Reader.Contains("ID")) ID = _Reader.GetInt32("ID");
			if (_Reader.Contains("Reihenfolge")) Reihenfolge = _Reader.GetNullableInt32("Reihenfolge");
			Kuerzel = _Reader.GetString("Kuerzel");
			Bezeichnung1 = _Reader.GetString("Bezeichnung1");
			Bezeichnung2 = _Reader.GetString("Bezeichnung2");
			Text = _Reader.GetString("Text");
			Gruppe = _Reader.GetString("Gruppe");
			// The column is read as a short and cast to the enum, so stored numbers map directly
			// to Datentyp members.
			Datentyp = (Datentyp?)(short?)_Reader.GetValue("Datentyp").ToShort();
			NKS = (short?)_Reader.GetValue("Nachkommastellen").ToShort();
			ME = _Reader.GetString("ME");
			// Read through GetValue and ToString, so a non-text column still arrives as text;
			// Datenherkunft below works the same way.
			Sollwert = _Reader.GetValue("Sollwert")?.ToString();
			Pflichtfeld = _Reader.GetNullableBoolean("Pflichtfeld");
			Datenherkunft = _Reader.GetValue("Datenherkunft")?.ToString();
			if (_Reader.Contains("Wert")) Wert = _Reader.GetValue("Wert")?.ToString();
		}

		public void LoadKuerzel_OL(string _Kuerzel) {
			AppCore.DBLayerSM.LoadChecklistePosition(this, _Kuerzel);
		}

		public void Update(int _ID, DateTime _AngelegtAm) {
			ID = _ID;
			AngelegtAm = _AngelegtAm;
		}

		#endregion Methoden
	}
}
