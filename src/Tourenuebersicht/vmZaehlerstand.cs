/*
 * Holds one dated meter reading built from a database row; a missing reading stays null instead of
 * becoming zero.
 */
using Sagede.OfficeLine.Data;
using System;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmZaehlerstand
    {
        public DateTime Datum { get; set; }
        public decimal? Zaehlerstand { get; set; }

        public vmZaehlerstand() { }

        public vmZaehlerstand(IGenericReader _Reader)
        {
            Datum = _Reader.GetDateTime("Datum");
            Zaehlerstand = _Reader.GetNullableDecimal("Zaehlerstand");
        }
    }
}
