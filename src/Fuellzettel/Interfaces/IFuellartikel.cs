/*
 * Read-only, COM-hidden view of one fill-slip line; price, capacity and container flag are
 * nullable and may be unset.
 */
using zenlera.Vending.Core;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Fuellzettel.Interfaces
{
    [ComVisible(false)]
    public interface IFuellartikel
    {
        string AnwahlBehaelter { get; }

        string Artikelnummer { get; }

        string Bezeichnung { get; }

        decimal? Einzelpreis { get; }

        bool? IstBehaelter { get; }

        decimal? Kapazitaet { get; }

        string Zusatz { get; }
    }
}
