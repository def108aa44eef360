/*
 * Opens the service management dialogs for the ERP through COM. Each entry point first binds the
 * core to the passed interop Mandant with InitCoreMandant, then creates a fresh view and shows it
 * modally for the given document ID. Binding must come first so the dialog works against that
 * Mandant.
 */
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Servicemanagement
{
    /// <summary>
    /// Einstieg der ERP in die Dialoge des Servicemanagements
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class OLStart : OLStartBase, IOLStart
    {
        public bool ShowAbschlussAuftragOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _BelID)
        {
            InitCoreMandant(_Mandant);
            // Only a dialog result equal to true is reported to the caller as success; any other
            // result becomes false.
            return new Views.vAbschlussAuftrag().ShowDialog(_BelID) == true;
        }

        public bool ShowAbschlussAuftragZaehlerOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _BelID)
        {
            InitCoreMandant(_Mandant);
            return new Views.vAbschlussAuftragZaehler().ShowDialog(_BelID) == true;
        }

        public bool ShowEmailversandOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _BelID)
        {
            InitCoreMandant(_Mandant);
            return new Views.vEmailVersand().ShowDialog(_BelID) == true;
        }
    }
}
