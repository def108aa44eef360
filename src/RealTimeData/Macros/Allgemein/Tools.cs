/*
 * Macro that fills date parameters from an action chosen by _Action. Only GetErstesLetztesDatum is
 * handled, and it writes the first and last day of _Datum's month into _DatumVon and _DatumBis.
 * Every failure sets cancel and returns the parameters unchanged beyond what was already written.
 * A MessageException gives only its message, while any other exception gives its full text.
 */
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using System;
using System.Data;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Allgemein
{
    public class Tools : MacroProcessBase
    {
        protected override string Name { get { return this.GetType().Name; } }

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                string sAction = parameters.TryGetItem("_Action")?.Value;
                if (string.IsNullOrWhiteSpace(sAction)) throw new ArgumentNullException("_Action");

                NamedParameter para_Datum;

                // Each action picks its source date here. Any other action throws
                // NotImplementedException and ends up as a cancel.
                switch(sAction)
                {                    
                    case "GetErstesLetztesDatum": para_Datum = parameters.TryGetItem("_Datum") ?? throw new ArgumentNullException("_Datum"); break;
                    default: throw new NotImplementedException();
                }

                // Both output parameters must exist before any date is computed.
                NamedParameter para_DatumVon = parameters.TryGetItem("_DatumVon") ?? throw new ArgumentNullException("_DatumVon");
                NamedParameter para_DatumBis = parameters.TryGetItem("_DatumBis") ?? throw new ArgumentNullException("_DatumBis");
                
                DateTime dt_Datum = para_Datum.GetDateTime();
                // The time of day is dropped. For example, 2024-02-17 gives 2024-02-01 as the
                // first day, and one month later minus one day gives 2024-02-29 as the last day.
                DateTime dt_Von = new DateTime(dt_Datum.Year, dt_Datum.Month, 1);
                DateTime dt_Bis = dt_Von.AddMonths(1).AddDays(-1);

                para_DatumVon.SetDateTime(dt_Von);
                para_DatumBis.SetDateTime(dt_Bis);

                cancel = false;
                cancelMessage = string.Empty;

                return parameters;
            }
            catch (MessageException ex)
            {
                cancel = true;
                cancelMessage = ex.Message;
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
