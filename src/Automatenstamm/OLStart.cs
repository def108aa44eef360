/*
 * Entry points the Office Line calls to open the machine master dialogs. Each method that takes an
 * Interop90 Mandant first hands it to InitCoreMandant and then shows its view. A method reports
 * true only when ShowDialog returns true, so false or null both yield false.
 */
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Automatenstamm
{
    /// <summary>Einstiegspunkte des Automatenstamms für die Office Line</summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class OLStart : OLStartBase, Interfaces.IOLStart
    {
        public OLStart() { }

        public bool ShowAnwahlenBearbeitenOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _AccessHandleID, string _Objektnummer)
        {
            InitCoreMandant(_Mandant);
            return new Views.vAnwahlenBearbeiten().ShowDialog(_AccessHandleID, _Objektnummer) == true;
        }

        public bool ShowZaehlerstaendeBearbeitenOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _AccessHandleID, string _Objektnummer)
        {
            InitCoreMandant(_Mandant);
            return new Views.vZaehlerstaendeBearbeiten().ShowDialog(_AccessHandleID, _Objektnummer) == true;
        }

        /// <summary>
        /// Objektnummer is optional, and null is passed on to the view as it is.
        /// </summary>
        public bool ShowZaehlerstandserfassungOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, string Objektnummer = null)
        {
            InitCoreMandant(_Mandant);
            return new Views.vZaehlerstandserfassung().ShowDialog(Objektnummer) == true;
        }

        public bool ShowZaehlerstandserfassungWKVOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _WKVVerlaufID)
        {
            InitCoreMandant(_Mandant);
            return new Views.vZaehlerstandserfassungWKV().ShowDialog(_WKVVerlaufID) == true;
        }

        public bool ShowTauschFuellartikelOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, string _Objektkennung = null)
        {
            InitCoreMandant(_Mandant);
            return new Views.vTauschFuellartikel().ShowDialog(_Objektkennung) == true;
        }

        /// <summary>Zählerstandserfassung aus der Füllzettelerfassung</summary>
        public bool ShowZaehlerstandserfassung(Sagede.OfficeLine.Engine.Mandant _Mandant, string _Objektnummer)
        {
            // This entry receives an Engine Mandant, so it is stored in AppCore.Mandant directly
            // instead of going through InitCoreMandant.
            AppCore.Mandant = _Mandant;
            return new Views.vZaehlerstandserfassung().ShowDialog(_Objektnummer) == true;
        }
    }
}
