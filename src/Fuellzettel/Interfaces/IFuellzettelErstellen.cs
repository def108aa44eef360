/*
 * Bulk fill-slip creation over from/to ranges of tour, customer, object and filler; _Quiet
 * defaults to false.
 */
namespace zenlera.Vending.Fuellzettel.Interfaces
{
    public interface IFuellzettelErstellen
    {
        void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant);
        bool Create(string _TourVon, string _TourBis, string _KundeVon, string _KundeBis, string _ObjektVon, string _ObjektBis, string _BefuellerVon, string _BefuellerBis, bool _Quiet = false);
    }
}
