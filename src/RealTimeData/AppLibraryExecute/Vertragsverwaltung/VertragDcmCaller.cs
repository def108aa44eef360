/*
 * Runs the DCM function named by FunctionName with a context that wraps the incoming data
 * container. A handler can stop the action by setting Cancel and CancelMessage, and that message
 * is then returned. Otherwise the method returns an empty string, or the message of any exception.
 */
using System;
using zenlera.Vending.RealTimeData.DcmContext;
using Sagede.OfficeLine.Engine;
using TargetEngine = Sagede.OfficeLine.Engine;

namespace zenlera.Vending.RealTimeData.AppLibraryExecute.Vertragsverwaltung
{
    public class VertragDcmCaller : AppLibraryExecuteBase
    {
        protected override string Execute()
        {
            try
            {
                // A blank function name returns null rather than the empty success string.
                if (string.IsNullOrWhiteSpace(FunctionName)) return null;

                DcmContextGenericDataContainer ctx = new DcmContextGenericDataContainer(Data);
                Mandant.ExecuteDCM2(FunctionName, ctx);

                // A cancel without a message still counts as success, because only a non-blank
                // message is returned.
                if (ctx != null && ctx.Cancel && !string.IsNullOrWhiteSpace(ctx.CancelMessage)) return ctx.CancelMessage;

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
