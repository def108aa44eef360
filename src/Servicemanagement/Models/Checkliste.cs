/*
 * A checklist as held by a service order object, and also its template, which has no ID. Load
 * fills the header fields from a reader. LoadPositionen adds the stored positions of a saved
 * checklist, while LoadKuerzel_OL loads a template and adds its positions as new items. Update
 * sets ID and AngelegtAm, and the _OL properties give non-nullable views of the nullable fields.
 */
using System;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class Checkliste : ICheckliste {

		#region Eigenschaften

		[CommandParameter]
		public int? ID { get; private set; }
		/// <summary>
		/// A null ID reads as 0, so an unsaved checklist or a template shows ID 0.
		/// </summary>
		public int ID_OL => ID ?? 0;

		[CommandParameter]
		public string Kuerzel { get; private set; }
		[CommandParameter]
		public string Bezeichnung1 { get; set; }
		[CommandParameter]
		public string Bezeichnung2 { get; set; }

		[CommandParameter]
		public DateTime? GueltigVon { get; set; }
		/// <summary>
		/// Null reads as default(DateTime), and assigning default(DateTime) stores null, so that
		/// value cannot be held as a real date. GueltigBis_OL works the same way.
		/// </summary>
		public DateTime GueltigVon_OL { get { return GueltigVon ?? default(DateTime); } set { GueltigVon = value == default(DateTime) ? (DateTime?)null : value; } }

		[CommandParameter]
		public DateTime? GueltigBis { get; set; }
		public DateTime GueltigBis_OL { get { return GueltigBis ?? default(DateTime); } set { GueltigBis = value == default(DateTime) ? (DateTime?)null : value; } }

		[CommandParameter]
		public string Druckbeleg { get; private set; }

		public DateTime? AngelegtAm { get; private set; }
		public DateTime AngelegtAm_OL => AngelegtAm ?? default(DateTime);

		public ChecklistePositionCollection Positionen { get; private set; } = new ChecklistePositionCollection();

		#endregion Eigenschaften

		#region Initialisierung

		public Checkliste() {
		}

		public Checkliste(IGenericReader _Reader) {
			Load(_Reader);
		}

		public void Init_OL(Sagede.OfficeLine.Interop90.Mandant _Mandant) {
			OLStartBase.InitCoreMandant(_Mandant);
		}

		#endregion Initialisierung

		#region Methoden

		/// <summary> Liest eine Checkliste; die Vorlage (netSMChecklisten) hat keine ID </summary>
		internal void Load(IGenericReader _Reader) {
			if (_Reader.Contains("ID")) ID = _Reader.GetInt32("ID");
			Kuerzel = _Reader.GetString("Kuerzel");
			Bezeichnung1 = _Reader.GetString("Bezeichnung1");
			Bezeichnung2 = _Reader.GetString("Bezeichnung2");
			GueltigVon = _Reader.GetNullableDateTime("GueltigVon");
			GueltigBis = _Reader.GetNullableDateTime("GueltigBis");
			Druckbeleg = _Reader.GetString("Druckbeleg");
		}

		/// <summary> Lädt die gespeicherten Positionen (nicht protokolliert) </summary>
		internal void LoadPositionen() {
			// A checklist without an ID keeps its current Positionen unchanged.
			if (ID != null) Positionen = new ChecklistePositionCollection(AppCore.DBLayerSM.GetServiceauftragObjektChecklistePositionen(this));
		}

		/// <summary> Lädt die Vorlage mit ihren Positionen; die Positionen gelten als hinzugefügt </summary>
		public void LoadKuerzel_OL(string _Kuerzel) {
			AppCore.DBLayerSM.LoadCheckliste(this, _Kuerzel);
			// Unlike LoadPositionen, the items go into an empty collection through AddRange
			// instead of through the constructor.
			Positionen = new ChecklistePositionCollection();
			Positionen.AddRange(AppCore.DBLayerSM.GetChecklistePositionen(this));
		}

		public bool IstGueltig(DateTime _Datum) {
			// Both bounds are inclusive and are compared with the time of day. A null bound is
			// open, so a checklist without bounds is valid on every date.
			return (GueltigVon == null || _Datum >= GueltigVon) && (GueltigBis == null || _Datum <= GueltigBis);
		}

		public void Update(int _ID, DateTime _AngelegtAm) {
			ID = _ID;
			AngelegtAm = _AngelegtAm;
		}

		#endregion Methoden
	}
}
