/*
 * Before a machine's maintenance settings are saved, checks that a chosen date counter or reading
 * counter comes with its interval and start value. Each missing field throws a MessageException
 * whose German text becomes the cancel message. The date pair is checked before the reading pair,
 * so only the first gap found is reported.
 */
using System;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatWKVBeforeSave : MacroProcessBase
    {
        protected override string Name => GetType().Name;

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                // The requirement applies only when the counter ID converts to an integer; with no
                // counter chosen, both fields may stay empty.
                if (TryGetNewValue("ZaehlerIDDatum").ToInt().HasValue)
                {
                    if (!TryGetNewValue("IntervallDatum").ToDecimal().HasValue) throw new MessageException("Das Feld \"Intervall (Datum)\" muss gefüllt sein!");
                    // The start value is checked as text, so an empty or whitespace-only value
                    // counts as missing.
                    if (string.IsNullOrWhiteSpace(TryGetNewValue("StartBeiDatum")?.ToString())) throw new MessageException("Das Feld \"Beginn (Datum)\" muss gefüllt sein!");
                }

                if (TryGetNewValue("ZaehlerIDZaehler").ToInt().HasValue)
                {
                    if (!TryGetNewValue("IntervallZaehler").ToDecimal().HasValue) throw new MessageException("Das Feld \"Intervall (Zähler)\" muss gefüllt sein!");
                    if (string.IsNullOrWhiteSpace(TryGetNewValue("StartBeiZaehlerstand")?.ToString())) throw new MessageException("Das Feld \"Beginn (Zähler)\" muss gefüllt sein!");
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (MessageException exc)
            {
                cancel = true;
                cancelMessage = exc.Message;
                return parameters;
            }
            catch (Exception exc)
            {
                cancel = true;
                cancelMessage = exc.ToString();
                return parameters;
            }
        }

        protected override void Prepare()
        {
        }
    }
}
