/*
 * Immutable set of display and input settings for a value: a format string, whether negative
 * values are allowed, and an optional MaxMenge that may be null.
 */
using System;
using zenlera.Vending.Tourenuebersicht;

namespace zenlera.Vending.Tourenuebersicht
{
    public class ControlBehaviour
    {
      public String Format { get; private set; }
      public Boolean AllowNegative { get; private set; }
      public Nullable<Decimal> MaxMenge { get; private set; }

      public ControlBehaviour(String _Format, Boolean _AllowNegative, Nullable<Decimal> _MaxMenge)
      {
        Format = _Format;
        AllowNegative = _AllowNegative;
        MaxMenge = _MaxMenge;
      }
    }
}
