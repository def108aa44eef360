/*
 * An employee of a service order. It extends the shared Mitarbeiter model with a storage place ID,
 * plus areas and qualifications that are queried through DBLayerSM on every call rather than held.
 * Init_OL and the reader constructor are the two ways to fill it. Equality goes by Nummer, which
 * also keys MitarbeiterCollection.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	/// <summary> Mitarbeiter eines Serviceauftrags (Mitarbeiterstamm samt Lagerplatz, Gebieten und Qualifikationen) </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class Mitarbeiter : zenlera.Vending.Models.Mitarbeiter, IMitarbeiter {

		#region Eigenschaften

		public int? PlatzID { get; private set; }
		public int PlatzID_OL => PlatzID ?? 0;
		public int ExterneNummer_OL => ExterneNummer ?? 0;

		/// <summary> Für das Fahrzeug gibt es (noch) keine Quelle </summary>
		public string Fahrzeug => null;

		/// <summary>
		/// Each read builds a new VBCollection from a fresh query; Qualifikationen_OL below works
		/// the same way.
		/// </summary>
		public VBCollection Gebiete_OL => new VBCollection(AppCore.DBLayerSM.GetMitarbeiterGebiete(this));
		public VBCollection Qualifikationen_OL => new VBCollection(AppCore.DBLayerSM.GetMitarbeiterQualifikation(this));

		#endregion Eigenschaften

		#region Initialisierung

		public Mitarbeiter() {
		}

		public Mitarbeiter(IGenericReader _Reader) {
			Load(_Reader);
		}

		public void Init_OL(Sagede.OfficeLine.Interop90.Mandant _Mandant, string _MitarbeiterNummer) {
			OLStartBase.InitCoreMandant(_Mandant);
			AppCore.DBLayerSM.LoadMitarbeiter(this, _MitarbeiterNummer);
		}

		#endregion Initialisierung

		#region Methoden

		/// <summary>
		/// Declared new rather than override, so a call through the base type runs only base.Load
		/// and leaves PlatzID unset.
		/// </summary>
		internal new void Load(IGenericReader _Reader) {
			base.Load(_Reader);
			PlatzID = _Reader.GetValue("PlatzID").ToInt();
		}

		public string GetGebieteString() {
			return string.Join(", ", AppCore.DBLayerSM.GetMitarbeiterGebiete(this).Values);
		}

		public string GetQualifikationenString() {
			return string.Join(", ", AppCore.DBLayerSM.GetMitarbeiterQualifikation(this).Values);
		}

		public bool HatGebiet(string _Gebiet) {
			// Matches on the dictionary key, not on the displayed values that GetGebieteString
			// joins.
			return AppCore.DBLayerSM.GetMitarbeiterGebiete(this).ContainsKey(_Gebiet);
		}

		public bool HatQualifikation(string _Qualifikation) {
			return AppCore.DBLayerSM.GetMitarbeiterQualifikation(this).ContainsKey(_Qualifikation);
		}

		public int GetAnzahlAuftraege(DateTime _DatumVon, DateTime _DatumBis, bool _Erledigte) {
			return AppCore.DBLayerSM.GetMitarbeiterAnzahlAuftraege(this, _DatumVon, _DatumBis, _Erledigte);
		}

		/// <summary> Für die Arbeitszeit gibt es (noch) keine Quelle </summary>
		public decimal GetArbeitszeit(DateTime _DatumVon, DateTime _DatumBis) {
			return 0;
		}

		public override bool Equals(object obj) {
			// Two employees with a null Nummer compare equal, and GetHashCode gives 0 for both,
			// which keeps the two methods consistent.
			return obj is Mitarbeiter _Mitarbeiter && _Mitarbeiter.Nummer == Nummer;
		}

		public override int GetHashCode() {
			return Nummer?.GetHashCode() ?? 0;
		}

		#endregion Methoden
	}
}
