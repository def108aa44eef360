/*
 * Opens the Vendon machine import: sets the Mandant, reads the API token and the service address
 * from the settings of "zenlera.Vending.Schnittstelle" and shows the import window.
 */
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Vendon
{
    [ClassInterface(ClassInterfaceType.None)]
    public class OLStart : OLStartBase
    {
        public bool? ShowMachineImportOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            return ShowMachineImport(OLStartBase.ToEngineMandant(_Mandant));
        }

        public bool? ShowMachineImport(Sagede.OfficeLine.Engine.Mandant _Mandant)
        {
            Core.AppCore.Mandant = _Mandant;
            AppCore.DBLayer.Mandant = _Mandant;
            AppCore.VendonToken = AppCore.DBLayer.GetVendonToken();
            API.Client.DefaultBaseAddress = AppCore.DBLayer.GetVendonBaseAddress();
            return new winMachineImport().ShowDialog();
        }
    }
}
