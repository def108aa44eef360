/*
 * Keeps the objects of a service order in a trackable list, with lookup by Objektnummer and a
 * split between the document object (IstBelegObjekt) and the others. Add gives each entry that has
 * an object number the next Sortierung, and AddNew and the parameterless constructor both go
 * through it. The list constructor takes its entries as they are. Remove, RemoveAt, Clear and
 * Contains hide the base members and only forward to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class ObjektCollection : TrackableList<ServiceauftragObjekt>, IObjektCollection {

		public new int Count {
			get {
				return base.Count;
			}
		}

		/// <summary>  Gibt die Anzahl der vorhandenen Objekte in der Liste zurück  </summary>
		public int CountObjekte {
			get {
				// Unlike Count, this skips entries whose Objektnummer is null, empty or
				// whitespace.
				return this.Count(x => !string.IsNullOrWhiteSpace(x.Objektnummer));
			}
		}

		public ServiceauftragObjekt FirstObjekt {
			get {
				// Returns the first non-document entry in list order, or null if there is none.
				return this.FirstOrDefault(x => !x.IstBelegObjekt);
			}
		}

		public ServiceauftragObjekt BelegObjekt {
			get {
				return this.FirstOrDefault(x => x.IstBelegObjekt);
			}
		}

		#region Methoden

		#region Hinzufügen

		public ServiceauftragObjekt AddNew(string _Objektnummer) {
			ServiceauftragObjekt obj = new ServiceauftragObjekt(_Objektnummer);

			this.Add(obj);

			return obj;
		}

		public new void Add(ServiceauftragObjekt _Objekt) {
			if (!string.IsNullOrWhiteSpace(_Objekt?.Objektnummer)) {
				// Max ignores null Sortierung values and gives null on an empty list, which
				// becomes 0; with existing values 1, 3 and null, the new entry gets 4. Entries
				// without a number keep their Sortierung.
				_Objekt.Sortierung = (this.Max(x => x.Sortierung) ?? 0) + 1;
			}

			base.Add(_Objekt);
		}

		#endregion Hinzufügen

		#region Entfernen

		public new void Remove(ServiceauftragObjekt _Objekt) {
			base.Remove(_Objekt);
		}

		public new void RemoveAt(int _Index) {
			base.RemoveAt(_Index);
		}

		public void RemoveObjektnummer(string _Objektnummer) {
			// Only the first matching entry is removed; when none matches, Element returns null
			// and null is passed to Remove.
			this.Remove(Element(_Objektnummer));
		}

		public new void Clear() {
			base.Clear();
		}

		#endregion Entfernen

		#region Elementzugriff

		public ServiceauftragObjekt Element(string _Objektnummer) {
			// Uses an exact, case-sensitive string comparison and returns only the first match.
			return this.FirstOrDefault(x => x.Objektnummer == _Objektnummer);
		}

		public ServiceauftragObjekt ElementAt(int _Index) {
			return this[_Index];
		}

		#endregion Elementzugriff

		#region Liste Prüfung 

		/// <summary>
		/// Prüft ob die Liste das Objekt enthält
		/// </summary>
		/// <param name="_Objektnummer">der zu suchende Parameter</param>
		public bool ContainsObjektnummer(string _Objektnummer) {
			return this.Contains(x => x.Objektnummer == _Objektnummer);
		}

		/// <summary>
		/// Prüft ob die Liste das Objekt enthält
		/// </summary>
		/// <param name="_Objekt">Das zu suchende ServiceauftragObjekt</param>
		public bool Contains(ServiceauftragObjekt _Objekt) {
			return base.Contains(_Objekt);
		}

		#endregion Liste Prüfung

		#endregion Methoden

		#region Initialisierung  

		public ObjektCollection() {
			// This entry gets a Sortierung only if its Objektnummer is not blank, because it goes
			// through the overriding Add.
			this.Add(new ServiceauftragObjekt());
		}

		public ObjektCollection(List<ServiceauftragObjekt> _List) : base(_List) {
		}

		#endregion Initialisierung
	}
}
