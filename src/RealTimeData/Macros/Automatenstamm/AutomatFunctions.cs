/*
 * Runs one named action for a vending machine, chosen by _Function, with the machine number taken
 * from Objektnummer. The actions can delete all article selections of the machine, update
 * filling-article prices for a customer through Tools, or look up defaults (filling-slip report,
 * machine description, standard printer configuration) and write them into output parameters. Each
 * lookup writes only when a row is found, so otherwise the output keeps its value. On error,
 * cancel is set: a MessageException gives its message, anything else, including an unknown
 * _Function, gives the full exception text, and the parameters are returned in every case.
 */
using System;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Data.Devices.Main;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using zenlera.Vending.Core;
using zenlera.Vending.Automatenstamm;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatFunctions : MacroProcessBase
    {
        protected override string Name { get => GetType().Name; }

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                IGenericCommand command = Mandant.CreateCommand();

                string spezifikation = parameters.TryGetItem("_Function")?.Value;
                string automatnummer = parameters.TryGetItem("Objektnummer")?.Value;
                if (string.IsNullOrWhiteSpace(spezifikation)) throw new ArgumentNullException("_Function");

                switch (spezifikation)
                {
                    // Removes every selection row stored for this machine and company; a machine
                    // with no rows deletes nothing and still succeeds.
                    case "AlleAnwahlenLoeschen":
                        command.CommandText = "DELETE FROM netSMObjekteFuellartikelAnwahl WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                        command.AppendInParameter("Objektnummer", typeof(string), automatnummer);
                        command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        command.ExecuteNonQuery();

                        break;
                    case "FuellartikelPreisAktualisieren":
                        // The customer number from Kunde is required; the price update itself is
                        // done by Tools, built with this company.
                        var kundennummer = parameters.TryGetItem("Kunde") ?? throw new ArgumentNullException("Kunde");

                        Tools vTools = new Tools(Mandant);
                        vTools.FuellartikelPreiseAktualisieren(kundennummer.Value, automatnummer);

                        break;
                    case "StandardFuellzettelformat":
                        var pFuellzettelReport = parameters.TryGetItem("_FuellzettelReport") ?? throw new ArgumentNullException("_FuellzettelReport");

                        // The add-in setting holds the default report name; without a setting row
                        // _FuellzettelReport keeps its value.
                        command.CommandText = "SELECT Wert FROM netGrundlagen WHERE AddIn='zenlera.Vending.Automat' AND Eigenschaft='StandardFuellzettelformat' AND Mandant=@Mandant";
                        command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        using (IGenericReader dr = command.ExecuteReader())
                        {
                            if (dr.Read())
                                pFuellzettelReport.Value = dr.GetString("Wert");
                        }

                        break;
                    // Requires _AutomatBezeichnung, then fills it with the description of this
                    // machine's row in netSMObjekte.
                    case "GetAutomatBezeichnung":
                        var pAutomatBezeichnung = parameters.TryGetItem("_AutomatBezeichnung") ?? throw new ArgumentNullException("_AutomatBezeichnung");

                        command.CommandText = "SELECT Bezeichnung FROM netSMObjekte WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                        command.AppendInParameter("Objektnummer", typeof(string), automatnummer);
                        command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        using (IGenericReader dr = command.ExecuteReader())
                        {
                            if (dr.Read())
                                pAutomatBezeichnung.Value = dr.GetString("Bezeichnung");
                        }

                        break;
                    case "StandardDruckerkonfig":
                        var pDruckeKonfigID = parameters.TryGetItem("_DruckerKonfigID") ?? throw new ArgumentNullException("_DruckerKonfigID");

                        // Looks up the configuration named 'Standard' for this company; if several
                        // rows match, only the first one read is used.
                        command.CommandText = "SELECT ID FROM netObjektFuellzettelDruckerkonfiguration WHERE Konfiguration='Standard' AND Mandant=@Mandant";
                        command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        using (IGenericReader dr = command.ExecuteReader())
                        {
                            if (dr.Read())
                                pDruckeKonfigID.SetInt32(dr.GetInt32("ID"));
                        }

                        break;
                    default:
                        throw new NotImplementedException();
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

        protected override void Prepare() { }
    }
}
