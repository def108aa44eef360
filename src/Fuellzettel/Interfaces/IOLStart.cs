/*
 * Opens the fill-slip printing dialog for a client and a handle ID.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Fuellzettel.Interfaces
{
    public interface IOLStart
    {
        void ShowFuellzetteldruckNewOL(Mandant _Mandant, int _HandleID);
    }
}
