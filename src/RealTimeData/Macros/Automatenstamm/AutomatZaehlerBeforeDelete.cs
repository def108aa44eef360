/*
 * Prevents removing a counter from a machine while a billing line of an agreement in the current
 * Mandant still refers to that machine and counter. A match throws a MessageException naming the
 * agreement number, and that text becomes the cancel message. Missing input and other errors also
 * cancel, but with the full exception text.
 */
using System;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatZaehlerBeforeDelete : MacroProcessBase
    {
        protected override string Name => GetType().Name;

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                var objektnummer = parameters.TryGetItem("Objektnummer")?.Value;
                var zaehlerID = parameters.TryGetItem("ZaehlerID")?.Value?.ToInt();

                // Both keys are required, and a null or zero counter ID is rejected before any
                // query runs.
                if (string.IsNullOrWhiteSpace(objektnummer)) throw new ArgumentNullException("Objektnummer");
                if (zaehlerID.GetValueOrDefault() == 0) throw new ArgumentNullException("ZaehlerID");

                var cmd = Mandant.CreateCommand();
                cmd.CommandText = @"SELECT TOP(1) Vereinbarung FROM netVereinbarungenAbrechnung WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant AND ZaehlerID=@ZaehlerID";
                cmd.AppendInParameter("Objektnummer", typeof(string), objektnummer);
                cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                cmd.AppendInParameter("ZaehlerID", typeof(int), zaehlerID);
                // Only the first matching row is read, so when several agreements use the counter,
                // only one agreement number is reported.
                using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SingleRow))
                    if (reader.Read() && reader.HasRows) throw new MessageException(string.Format("Dieser Zähler wird in einer Abrechnung von der Vereinbarung {0} verwendet. Bitte löschen Sie zuerst diese Abrechnung, um den Zähler zu entfernen.", reader.GetInt32("Vereinbarung")));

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
                // The argument errors thrown above land here, so their cancel message includes the
                // exception type and stack trace.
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
