/*
 * Runs the PositionZuordnen function on a document passed in Data. It rebuilds the Beleg and opens
 * the purchase assignment dialog for the first position whose IsSelected flag is -1. If the user
 * confirms, it sets the document's IsDirty flag to -1 and writes the Beleg back into Data. The
 * caller gets an empty string on success, or the exception message on failure.
 */
using Sagede.OfficeLine.DataAccess;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.BelegProxyEngine;
using System;
using zenlera.Vending.Einkauf.Views;

namespace zenlera.Vending.RealTimeData.AppLibraryExecute.Einkauf
{
	public class EKBelegPositionFunctions : AppLibraryExecuteBase
	{
		protected override string Execute()
		{
			try
			{
                Core.AppCore.Mandant = this.Mandant;
                switch (FunctionName)
				{
					case "PositionZuordnen":
						{
                            Beleg beleg = BelegHandler.FromDataContainer(Mandant, DateTime.Now, Data);
                            foreach (BelegPosition position in beleg.Positionen)
                            {
                                if (position.Bag.ShortValues["IsSelected"] == -1)
								{
                                    var dlgPositionZuordnen = new vZuordnungEinkaufsposition();
                                    if (dlgPositionZuordnen.ShowDialog(position) == true)
									{
                                        beleg.Bag.ShortValues["IsDirty"] = -1;
                                        Data = BelegHandler.ToDataContainer(Mandant, beleg);
                                    }
                                    // Stops after the first marked position, whether the dialog
                                    // was confirmed or not.
                                    break;

                                }
							}
                        }
						break;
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
