/*
 * Fills in the display fields of an equipment row once its article number changes: it reads the
 * article's first description and the name of its article group for the current company and writes
 * them into _ArtikelBezeichnung and _Artikelgruppe. Any exception sets the cancel flag, puts the
 * full exception text into the cancel message and makes the method return null.
 */
using System;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Data.Devices.Main;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatAusstattungAfterUpdate : MacroProcessBase
    {
        protected override string Name { get => GetType().Name; }

        protected override NamedParameters Execute(NamedParameters _Parameters, ref bool _Cancel, ref string _CancelMessage)
        {
            try
            {
                string artikelnummer = _Parameters.TryGetItem("Artikelnummer").Value;
                IGenericCommand command = Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
                // The group is matched on all four keys (group, parent group, main group and
                // company), so a group name is taken from exactly that branch of the group tree;
                // TOP(1) keeps the result to at most one row.
                command.CommandText = "SELECT TOP(1) ag.Bezeichnung AS Artikelgruppe, a.Bezeichnung1 FROM KHKArtikel a \tJOIN KHKArtikelgruppen ag ON ag.Artikelgruppe=a.Artikelgruppe \t\tAND ag.Vaterartikelgruppe=a.Vaterartikelgruppe \t\tAND ag.Hauptartikelgruppe=a.Hauptartikelgruppe \t\tAND ag.Mandant=a.Mandant WHERE a.Artikelnummer=@Artikelnummer AND a.Mandant=@Mandant";
                command.AppendInParameter("Artikelnummer", typeof(string), artikelnummer);
                command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                using (var dr = command.ExecuteReader())
                {
                    // With no matching article both output fields keep their values and the
                    // parameters are still returned.
                    if (dr.Read())
                    {
                        _Parameters.TryGetItem("_ArtikelBezeichnung").Value = dr.GetString("Bezeichnung1");
                        _Parameters.TryGetItem("_Artikelgruppe").Value = dr.GetString("Artikelgruppe");
                    }
                }
                return _Parameters;
            }
            catch (Exception ex)
            {
                _Cancel = true;
                _CancelMessage = ex.ToString();
            }
            return null;
        }

        protected override void Prepare() { }
    }
}
