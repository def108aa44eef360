/*
 * Change-tracking dictionary of a service order's employees, keyed by Nummer, with wrappers that
 * accept a Mitarbeiter and take its key. HasValuesAdded and HasValuesRemoved report whether the
 * tracking lists hold any entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	/// <summary> Mitarbeiter eines Serviceauftrags, Schlüssel ist die Mitarbeiternummer </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class MitarbeiterCollection : TrackableDictionary<string, Mitarbeiter>, IMitarbeiterCollection {

		/// <summary>
		/// Copies the keys into a new array on every read.
		/// </summary>
		public new string[] Keys => base.Keys.ToArray();
		public bool HasValuesAdded => ItemsAdded.Count > 0;
		public bool HasValuesRemoved => ItemsRemoved.Count > 0;

		public MitarbeiterCollection() {
		}

		/// <summary>
		/// ToDictionary throws if two employees share a Nummer or if one has a null Nummer.
		/// </summary>
		public MitarbeiterCollection(IEnumerable<Mitarbeiter> _List) : base(_List.ToDictionary(x => x.Nummer)) {
		}

		public void Init_OL(Sagede.OfficeLine.Interop90.Mandant _Mandant) {
			OLStartBase.InitCoreMandant(_Mandant);
		}

		public void Add(Mitarbeiter _Mitarbeiter) {
			// Keyed by the employee's Nummer, which is the same value that Mitarbeiter.Equals
			// compares.
			Add(_Mitarbeiter.Nummer, _Mitarbeiter);
		}

		public Mitarbeiter AddNew(string _MitarbeiterNummer) {
			Mitarbeiter _Mitarbeiter = new Mitarbeiter();
			AppCore.DBLayerSM.LoadMitarbeiter(_Mitarbeiter, _MitarbeiterNummer);
			Add(_Mitarbeiter);
			return _Mitarbeiter;
		}

		public void AddRange(MitarbeiterCollection _Mitarbeiter) {
			foreach (Mitarbeiter _Item in _Mitarbeiter.Values) Add(_Item);
		}

		public void Remove(Mitarbeiter _Mitarbeiter) {
			Remove(_Mitarbeiter.Nummer);
		}

		public void RemoveKey(string _Key) {
			Remove(_Key);
		}

		public Mitarbeiter Element(string _Key) {
			// Returns null for an unknown key instead of throwing.
			return TryGetValue(_Key, out Mitarbeiter _Mitarbeiter) ? _Mitarbeiter : null;
		}

		public Mitarbeiter ElementAt(int _Index) {
			// The position follows the enumeration order of Values.
			return Values.ElementAt(_Index);
		}
	}
}
