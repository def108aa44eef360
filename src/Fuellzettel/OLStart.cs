/*
 * COM entry point through which the ERP opens the fill sheet print dialog: it first binds the core
 * layer to the given client, then shows the dialog modally with a preset date range and no
 * employee or tour preselected.
 */
using zenlera.Vending.Core;
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace zenlera.Vending.Fuellzettel
{
    /// <summary>
    /// Einstieg des ERP (COM) in den Füllzettel-Druck.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class OLStart : OLStartBase, Interfaces.IOLStart
    {
        public void ShowFuellzetteldruckNewOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _HandleID)
        {
            // Must run before the dialog is built, because the dialog's view model and its queries
            // use AppCore.Mandant.
            InitCoreMandant(_Mandant);

            var v = new Views.vFuellzetteldruck();
            // A handle of 0 means no owner window, so the dialog is shown without one.
            if (_HandleID != 0)
                new WindowInteropHelper(v).Owner = new IntPtr(_HandleID);

            // The range runs from datumVon to five days later, so it covers six calendar days;
            // when datumVon is a Monday it ends on Saturday.
            DateTime datumVon = DateTime.Now.Date.StartOfWeek(DayOfWeek.Monday);
            v.ShowDialog(datumVon, datumVon.AddDays(5), null, null);
        }
    }
}
