/*
 * Change-tracking list of a service order object's checklists. AddNew builds a checklist from the
 * template with the given Kuerzel and adds it. ContainsKuerzel compares Kuerzel by exact,
 * case-sensitive string equality, and GetCheckliste indexes by position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class ChecklisteCollection : TrackableList<Checkliste>, IChecklisteCollection {

		public ChecklisteCollection() {
		}

		public ChecklisteCollection(IEnumerable<Checkliste> _List) : base(_List) {
		}

		public Checkliste AddNew(string _Kuerzel) {
			Checkliste _Checkliste = new Checkliste();
			_Checkliste.LoadKuerzel_OL(_Kuerzel);
			Add(_Checkliste);
			return _Checkliste;
		}

		public bool ContainsKuerzel(string _Kuerzel) {
			return this.Any(x => x.Kuerzel == _Kuerzel);
		}

		public Checkliste GetCheckliste(int _Index) {
			return this[_Index];
		}
	}
}
