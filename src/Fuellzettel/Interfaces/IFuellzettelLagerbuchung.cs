/*
 * Binds a client with Init, then posts stock bookings for the given log type and reports success.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Fuellzettel.Interfaces
{
    public interface IFuellzettelLagerbuchung
    {
        void Init(Mandant _Mandant);
        bool DoLagerbuchungen(int _ProtokollTyp);
    }
}
