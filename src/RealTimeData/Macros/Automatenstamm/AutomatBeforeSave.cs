/*
 * Macro run before a record is saved. Prepare sets AppCore.Mandant to the current client, and
 * Execute then reports success without checking or changing anything.
 */
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using System;
using zenlera.Vending.Core;
using Sagede.Shared.RealTimeData.Common;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatBeforeSave : MacroProcessBase
    {
        protected override string Name { get { return this.GetType().Name; } }

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Exception ex)
            {
                cancel = true;
                cancelMessage = ex.Message;
                return parameters;
            }
        }

        protected override void Prepare()
        {
            // Makes the current client available to code that reads AppCore.Mandant later in this
            // call.
            AppCore.Mandant = this.Mandant;
        }

    }
}
