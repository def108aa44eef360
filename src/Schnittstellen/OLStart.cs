/*
 * COM start of the Vensoft interface: sends one machine, or all active Vensoft machines in a
 * background run with a progress window, to Vensoft.
 */
using System;
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Schnittstellen
{
    [ClassInterface(ClassInterfaceType.None)]
    public class OLStart : OLStartBase, Interfaces.IOLStart
    {
        public string VensoftAutomatCreateOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, string _Objektnummer)
        {
            AppCore.Mandant = OLStartBase.ToEngineMandant(_Mandant);
            var a = AppCore.DBLayerAT.GetAutomat(_Objektnummer, _MitFuellartikel: true);
            if (a == null)
                throw new Exception("Automat konnte nicht geladen werden (Objektnummer: " + _Objektnummer + ")");
            return new Functions.VensoftWrapper().CreateUpdateMachine(a);
        }

        public bool VensoftAutomatenCreateOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, string _AutomatenKennung = null)
        {
            AppCore.Mandant = OLStartBase.ToEngineMandant(_Mandant);
            var list = AppCore.DBLayerAT.GetVensoftAutomaten(_AutomatenKennung, _AutomatenKennung, _MitFuellartikel: true);
            return new Views.vVensoftFortschritt(list).ShowDialog() == true;
        }
    }
}
