/*
 * COM entry of the contract module (ITools): InitOL takes over the Mandant handed in by the host;
 * GetVertragAbrechnungKopftext fills a billing header template with the values of one contract.
 */
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Vertragsverwaltung
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Tools : ITools
    {
        public Tools()
        {
        }

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            AppCore.Mandant = OLStartBase.ToEngineMandant(_Mandant);
        }

        public string GetVertragAbrechnungKopftext(int _VertragID, string _Template, bool _LeerenBlockEntfernen)
        {
            return AppCore.DBLayerV.FillVertragTemplate(_VertragID, _Template, _LeerenBlockEntfernen);
        }
    }
}
