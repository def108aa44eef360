/*
 * Sets the shared Mandant, reads Objektnummer from Data and switches on FunctionName; any
 * exception, such as one from reading Data, is returned as its message, otherwise an empty string.
 */
using Sagede.OfficeLine.DataAccess;
using Sagede.OfficeLine.Engine;
using System;

namespace zenlera.Vending.RealTimeData.AppLibraryExecute.Automatenstamm
{
	public class AutomatFunctions : AppLibraryExecuteBase
    {
		protected override string Execute()
		{
			try
			{
                Core.AppCore.Mandant = this.Mandant;
                var Objektnummer = Data["Objektnummer"].ToString();
                switch (FunctionName)
				{
                    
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
