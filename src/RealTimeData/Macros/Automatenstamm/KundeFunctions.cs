/*
 * Runs a customer-level action chosen by _Function for the account given in Kto. Both values are
 * required before dispatch. FuellartikelPreisAktualisieren is passed to the Automatenstamm Tools
 * class of the Vending namespace, and any other function throws NotImplementedException. A
 * MessageException cancels with its message, and other exceptions cancel with their full text.
 */
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using System;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class KundeFunctions : MacroProcessBase
    {
        protected override string Name { get { return "KundeFunctions"; } }

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                IGenericCommand ocmd = Mandant.CreateCommand();
                string sFunction = parameters.TryGetItem("_Function")?.Value;
                string sKto = parameters.TryGetItem("Kto")?.Value;
                if (string.IsNullOrWhiteSpace(sFunction)) throw new ArgumentNullException("_Function");
                // The account is checked before the switch, so even an unknown function fails on a
                // blank Kto first.
                if (string.IsNullOrWhiteSpace(sKto)) throw new ArgumentNullException("Kto");

                switch(sFunction)
                {
                    case "FuellartikelPreisAktualisieren":
                        // Fully qualified because the Macros.Allgemein namespace also defines a
                        // class named Tools.
                        zenlera.Vending.Automatenstamm.Tools stamm = new zenlera.Vending.Automatenstamm.Tools(Mandant);
                        stamm.FuellartikelPreiseAktualisieren(sKto);
                        break;

                    default: throw new NotImplementedException();
                }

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
