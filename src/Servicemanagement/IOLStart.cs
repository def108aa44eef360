/*
 * Declares three Show entry points for a service order, each taking a Mandant and the order's
 * _BelID and returning a bool.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Servicemanagement
{
    public interface IOLStart
    {
        bool ShowAbschlussAuftragOL(
            Mandant _Mandant
            , int _BelID
        );
        bool ShowAbschlussAuftragZaehlerOL(
            Mandant _Mandant
            , int _BelID
        );
        bool ShowEmailversandOL(
            Mandant _Mandant
            , int _BelID
        );
    }
}
