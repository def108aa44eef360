/*
 * Blocks deleting a vending machine record, keyed by Objektnummer in the current Mandant, while
 * something still refers to it. It first checks for an agreement linked through netSMObjekte, then
 * for any money-count receipt. Each check runs a parameterised one-row query and throws a
 * MessageException when a row is found. The catch blocks turn that into cancel=true with the
 * German text as the user message; any other exception also cancels, but with its full ToString
 * text.
 */
using System;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatBeforeDelete : MacroProcessBase
    {
        protected override string Name => GetType().Name;

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                var objektnummer = parameters.TryGetItem("Objektnummer")?.Value;
                // With no Objektnummer both checks are skipped and the deletion is allowed.
                if (!string.IsNullOrWhiteSpace(objektnummer))
                {
                    var cmd = Mandant.CreateCommand();
                    cmd.CommandText = @"SELECT 1 
                                                FROM netSMObjekte o
                                                    JOIN netVereinbarungen v ON v.Vertragsnummer=o.Vereinbarung AND v.Mandant=o.Mandant
                                                WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant";
                    cmd.AppendInParameter("Objektnummer", typeof(string), objektnummer);
                    cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                    using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SingleRow))
                        if (reader.Read() && reader.HasRows) throw new MessageException("Dieser Automat ist in einem Vertrag hinterlegt und kann daher nicht gelöscht werden.");

                    // A fresh command is created so that the second query does not inherit the
                    // parameters already appended to the first one.
                    cmd = Mandant.CreateCommand();
                    cmd.CommandText = @"SELECT TOP(1) 1 FROM netObjektGeldzaehlungBelege WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                    cmd.AppendInParameter("Objektnummer", typeof(string), objektnummer);
                    cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                    using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SingleRow))
                        if (reader.Read() && reader.HasRows) throw new MessageException("Auf diesen Automat wurden bereits Geldzählungen erfasst. Daher kann dieser Automat nicht gelöscht werden.");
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
                // Unexpected errors still cancel the delete, and the message carries exception
                // type, text and stack trace.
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
