/*
 * Keeps the container type and capacity of a filling-article selection in step, branching on
 * _Field. When the container type changes, the capacity is read from that type's size; when the
 * selection's article changes, the article's container type and its size are copied into the row.
 * An unknown _Field throws NotImplementedException, which the general catch turns into a cancel
 * with the full exception text, while a MessageException cancels with its message only; the
 * parameters are returned either way.
 */
using System;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatFuellartikelAnwahlAfterUpdate : MacroProcessBase
    {
        protected override string Name { get => GetType().Name; }

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                IGenericCommand command = Mandant.CreateCommand();

                var spezifikation = parameters.TryGetItem("_Field")?.Value;
                if (string.IsNullOrWhiteSpace(spezifikation)) throw new ArgumentNullException("_Field");
                // Declared outside the switch because both cases fill them, though under different
                // parameter names: BehaelterTyp in one case, _BehaelterTyp in the other.
                NamedParameter pBehaelterTyp = null;
                NamedParameter pKapazitaet = null;

                switch (spezifikation)
                {
                    case "BehaelterTyp":
                        pBehaelterTyp = parameters.TryGetItem("BehaelterTyp") ?? throw new ArgumentNullException("BehaelterTyp");
                        pKapazitaet = parameters.TryGetItem("_Kapazitaet") ?? throw new ArgumentNullException("_Kapazitaet");

                        // Type 0 skips the lookup and leaves the capacity unchanged, as does an ID
                        // that has no row in netSMObjekteBehaelterTypen.
                        if (pBehaelterTyp.GetInt32() != 0)
                        {
                            command.CommandText = "SELECT Groesse FROM netSMObjekteBehaelterTypen WHERE ID=@ID";
                            command.AppendInParameter("ID", typeof(int), pBehaelterTyp.GetInt32());

                            using (IGenericReader dr = command.ExecuteReader())
                            {
                                if (dr.Read())
                                    pKapazitaet.SetDecimal(dr.GetDecimal("Groesse"));
                            }
                        }
                        break;
                    case "Anwahl":
                        string artikelnummer = parameters.TryGetItem("_Artikelnummer")?.Value;
                        pBehaelterTyp = parameters.TryGetItem("_BehaelterTyp") ?? throw new ArgumentNullException("_BehaelterTyp");
                        pKapazitaet = parameters.TryGetItem("_Kapazitaet") ?? throw new ArgumentNullException("_Kapazitaet");
                        // The article number is checked only after both output parameters have
                        // been found, so a missing parameter is reported before a blank number.
                        if (string.IsNullOrWhiteSpace(artikelnummer)) throw new ArgumentNullException("_Artikelnummer");

                        // The inner join on USER_BehaelterTyp returns no row when the article has
                        // no container type or its ID has no type row; in that case both fields
                        // keep their values.
                        command.CommandText = @"SELECT bt.ID, bt.Groesse
                                                    FROM KHKArtikel a
	                                                    JOIN netSMObjekteBehaelterTypen bt ON bt.ID=a.USER_BehaelterTyp
                                                    WHERE a.Artikelnummer=@Artikelnummer AND a.Mandant=@Mandant";
                        command.AppendInParameter("Artikelnummer", typeof(string), artikelnummer);
                        command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        using (IGenericReader dr = command.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                pBehaelterTyp.SetInt32(dr.GetInt32("ID"));
                                pKapazitaet.SetDecimal(dr.GetDecimal("Groesse"));
                            }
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
