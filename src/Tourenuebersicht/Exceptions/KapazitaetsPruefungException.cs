/*
 * A plain exception type that only passes its message to the base class.
 */
using System;

namespace zenlera.Vending.Tourenuebersicht.Exceptions
{
    public class KapazitaetsPruefungException : Exception
    {
        public KapazitaetsPruefungException(string _Message) : base(_Message) {}
    }
}
