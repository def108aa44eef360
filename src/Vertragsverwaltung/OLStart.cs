/*
 * Entry points the ERP host calls to open the contract dialogs. The termination and change dialogs
 * first store the passed Mandant in AppCore, which they read later, for example the change
 * dialog's user name for its timestamp; the manual-history dialog does not set it.
 */
using Sagede.OfficeLine.Engine;
using zenlera.Vending.Core;
using zenlera.Vending.Vertragsverwaltung.Views;

namespace zenlera.Vending.Vertragsverwaltung
{
    public class OLStart : OLStartBase
    {
        public bool? ShowVertragKuendigen(Mandant _Mandant, int _VertragID)
        {
            AppCore.Mandant = _Mandant;
            var v = new vVertragKuendigen();
            return v.ShowDialog(_VertragID);
        }

        public VertragAenderungMemoResult ShowVertragAenderung(Mandant _Mandant)
        {
            AppCore.Mandant = _Mandant;
            var v = new vVertragAenderungMemo();
            return v.ShowDialog();
        }

        public VertragHistorieManuellResult ShowHistorieManuell()
        {
            var v = new vVertragHistorieManuell();
            return v.ShowDialog();
        }
    }
}
