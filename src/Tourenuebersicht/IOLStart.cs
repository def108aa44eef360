/*
 * Declares entry points for tour screens; each returns void and takes the Mandant first, and
 * several also take an _AccessHandleID. This IOLStart shares its simple name with those in
 * Schnittstellen.Interfaces and Servicemanagement, so code importing more than one of these
 * namespaces must qualify it.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Tourenuebersicht
{
    public interface IOLStart
    {
        void ShowWochentourenPlanungOL(Mandant _Mandant);

        /// <summary>
        /// The optional ints default to 0, and that default is compiled into each caller.
        /// </summary>
        void ShowFuellzettelErfassungOL(
            Mandant _Mandant
            , int _FuellzettelID = 0
            , int _TageSeit1970 = 0
        );

        void ShowFuellzettelErfassungVOL(
            Mandant _Mandant
            , int _TageSeit1970 = 0
        );
        void ShowGeldzaehlungErfassungOL(
            Mandant _Mandant
            , int _AccessHandleID
            , string _Objektnummer = null
            , int _ID = 0
        );
        void ShowTagesdruckOL(
            Mandant _Mandant
            , string _IdMitarbeiter
            , int _TageSeit1970 = 0
        );

        void ShowFuellzettelErfassungPGOL(
            Mandant _Mandant
            , int _AccessHandleID
            , int _FuellzettelID = 0
        );
        void ShowWochenplanDruckenOL(
            Mandant _Mandant
            , int _AccessHandleID
            , int _Woche = 0
            , string _Mitarbeiternummer = null
        );
    }
}
