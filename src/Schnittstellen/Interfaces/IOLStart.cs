/*
 * Declares two creation calls on a Mandant: one takes an Objektnummer and returns a string, the
 * other returns a bool and takes an optional _AutomatenKennung.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Schnittstellen.Interfaces
{
    public interface IOLStart
    {
        string VensoftAutomatCreateOL(
            Mandant _Mandant
            , string _Objektnummer
        );
        bool VensoftAutomatenCreateOL(
            Mandant _Mandant
            , string _AutomatenKennung = null
        );
    }
}
