/*
 * Holds one status read from a data reader: its ID, its label, and whether it is an initial or an
 * end status. The values cannot be changed after construction.
 */
using System.Text;
using zenlera.Vending.Servicemanagement.Interfaces;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Interop;

namespace zenlera.Vending.Servicemanagement.Models {

	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class Status : IStatus {

		#region Eigenschaften

		public int ID { get; }

		public string Bezeichnung { get; }

		public bool IstInitial { get; }

		public bool IstEnde { get; }

		#endregion Eigenschaften

		#region Initialisierung

		/// <summary>
		/// Leaves ID at 0, Bezeichnung at null and both flags false.
		/// </summary>
		public Status() {
		}

		public Status(IGenericReader _Reader) {
			// Reads each value by column name from the reader's current row.
			ID = _Reader.GetInt32("ID");
			Bezeichnung = _Reader.GetString("Bezeichnung");
			IstInitial = _Reader.GetBoolean("IstInitial");
			IstEnde = _Reader.GetBoolean("IstEnde");
		}

		#endregion Initialisierung
	}
}
