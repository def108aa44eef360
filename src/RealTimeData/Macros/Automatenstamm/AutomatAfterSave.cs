/*
 * After a record is saved, the macro reads its Objektnummer and runs the DCM function
 * AutomatAfterSave with a DcmContextAutomat for that number. A blank number or any exception sets
 * cancel and returns the exception's full text as the message. The parameters are passed back
 * unchanged.
 */
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using System;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatAfterSave : MacroProcessBase
    {
        protected override string Name { get { return this.GetType().Name; } }

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                string sObjnr = parameters.TryGetItem("Objektnummer")?.Value;
                if (string.IsNullOrWhiteSpace(sObjnr)) throw new ArgumentNullException("Objektnummer");
                // The context's Error property is not read back here, so a handler's result has no
                // effect on cancel.
                Mandant.ExecuteDCM2("AutomatAfterSave", new DcmContext.Automatenstamm.DcmContextAutomat(sObjnr));

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Exception ex)
            {
                cancel = true;
                cancelMessage = ex.ToString();
                return parameters;
            }
        }

        protected override void Prepare()
        {
        }

    }
}
