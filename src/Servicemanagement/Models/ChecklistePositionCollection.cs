/*
 * Change-tracking list of a checklist's positions. AddNew creates a position, fills it from
 * DBLayerSM by Kuerzel and adds it. ContainsKuerzel uses exact, case-sensitive comparison, and
 * GetPosition returns the item at a given index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class ChecklistePositionCollection : TrackableList<ChecklistePosition>, IChecklistePositionCollection {

		public ChecklistePositionCollection() {
		}

		public ChecklistePositionCollection(IEnumerable<ChecklistePosition> _List) : base(_List) {
		}

		public ChecklistePosition AddNew(string _Kuerzel) {
			ChecklistePosition _Position = new ChecklistePosition();
			_Position.LoadKuerzel_OL(_Kuerzel);
			Add(_Position);
			return _Position;
		}

		public bool ContainsKuerzel(string _Kuerzel) {
			return this.Any(x => x.Kuerzel == _Kuerzel);
		}

		public ChecklistePosition GetPosition(int _Index) {
			return this[_Index];
		}
	}
}
