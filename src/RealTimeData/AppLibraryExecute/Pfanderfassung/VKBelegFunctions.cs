/*
 * Rebuilds a sales document (Beleg) from the incoming data container, shows the vPfandErfassung
 * dialog on it, and writes the document back into the container only when the dialog is confirmed.
 * An empty string reports success. Any exception's message is returned instead of being thrown.
 */
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.BelegProxyEngine;
using zenlera.Vending.Core;
using zenlera.Vending.Pfanderfassung.Views;
using System;

namespace zenlera.Vending.RealTimeData.AppLibraryExecute.Pfanderfassung
{
    public class VKBelegFunctions : AppLibraryExecuteBase
    {
        protected override string Execute()
        {
            try
            {
                AppCore.Mandant = Mandant;

                // The document is built with today's date and no time of day.
                Beleg oBeleg = BelegHandler.FromDataContainer(Mandant, DateTime.Now.Date, Data);

                try {
                    vPfandErfassung w = new vPfandErfassung(oBeleg);
                    // ShowDialog returns a nullable bool, so a null result counts as not confirmed
                    // and Data stays unchanged.
                    if (w.ShowDialog() ?? false) Data = BelegHandler.ToDataContainer(Mandant, oBeleg);
                }
                finally {
                    // The document is disposed even when the dialog or the write-back throws.
                    oBeleg?.Dispose();
                }

                return String.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
