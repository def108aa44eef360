/*
 * Recomputes a machine's derived maintenance fields after one of its scheduling inputs changes;
 * the "_Field" parameter chooses which group. For the date fields, NaechsteAktionDatum becomes the
 * later of the last action and the start date, plus the interval scaled by the counter's unit from
 * netSMZaehler. For the reading fields, the code loads the counter's decimal places, the latest
 * reading and the reading of the newest history entry. NaechsteAktionZaehler then becomes the
 * higher of that history reading and the start value, plus the interval. Results are written into
 * the passed parameter objects, and failures cancel as in the other macros.
 */
using System;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using zenlera.Vending.Core;
using Sagede.Shared.RealTimeData;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatWKVAfterUpdate : MacroProcessBase
    {
        protected override string Name => GetType().Name;

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                NamedParameter lastParam = null;
                NamedParameter nextParam = null;
                NamedParameter currentParam = null;

                int? zaehlerID = null;
                string objektnummer = null;

                var cmd = Mandant.CreateCommand();

                var field = parameters.TryGetItem("_Field")?.Value;
                // A missing _Field is treated as an error and ends in the generic catch, so the
                // cancel message is the full exception text.
                if (string.IsNullOrWhiteSpace(field)) throw new ArgumentNullException("_Field");

                switch (field)
                {
                    case "ZaehlerIDDatum":
                    case "IntervallDatum":
                    case "StartBeiDatum":
                        zaehlerID = parameters.TryGetItem("ZaehlerIDDatum")?.GetNullableInt32();

                        // These three parameters are required because the method writes into them;
                        // if one is missing, the update is cancelled.
                        lastParam = parameters.TryGetItem("LetzteAktionDatum") ?? throw new ArgumentNullException("LetzteAktionDatum");
                        nextParam = parameters.TryGetItem("NaechsteAktionDatum") ?? throw new ArgumentNullException("NaechsteAktionDatum");
                        currentParam = parameters.TryGetItem("AktuellerStandDatum") ?? throw new ArgumentNullException("AktuellerStandDatum");

                        var intervall = parameters.TryGetItem("IntervallDatum")?.GetNullableInt32();
                        var start = parameters.TryGetItem("StartBeiDatum")?.GetNullableDateTime();

                        // Lifted comparisons on nullable values are false for null. A missing
                        // counter ID or interval therefore falls to the else branch and clears the
                        // next date, as does a start date that is null or not set.
                        if (zaehlerID > 0 && !start.IsNullOrNotSet() && intervall > 0)
                        {
                            // An empty current-state date is filled with the database server's
                            // time from GETDATE(), not the local clock.
                            if (currentParam.GetNullableDateTime().IsNullOrNotSet())
                            {
                                cmd = Mandant.CreateCommand();
                                cmd.CommandText = "SELECT GETDATE() AS Datum";
                                using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SingleRow))
                                    if (reader.Read()) currentParam.SetDateTime(reader.GetDateTime("Datum"));
                            }

                            string intervallTyp = null;
                            int? intervallLaenge = null;
                            cmd = Mandant.CreateCommand();
                            cmd.CommandText = "SELECT TOP(1) IntervallTyp, Intervall FROM netSMZaehler WHERE ZaehlerID=@ZaehlerID";
                            cmd.AppendInParameter("ZaehlerID", typeof(int), zaehlerID);
                            using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SingleRow))
                                if (reader.Read())
                                {
                                    intervallTyp = reader.GetString("IntervallTyp");
                                    intervallLaenge = reader.GetInt16("Intervall");
                                }
                                else throw new MessageException(string.Format("Zähler mit der ID \"{0}\" existiert nicht", zaehlerID));
                            // Both columns feed the multiplication below, so a found row with NULL
                            // in either column is rejected here.
                            if (string.IsNullOrWhiteSpace(intervallTyp) || !intervallLaenge.HasValue) throw new MessageException("Die Spalten \"IntervallTyp\" und \"Intervall\" in der Tabelle \"netSMZaehler\" dürfen nicht NULL sein");

                            // The base date is the last action date, unless that is empty or
                            // earlier than the start date; then the start date is used.
                            var nextValue = lastParam.GetNullableDateTime();
                            if (!nextValue.HasValue || start > nextValue) nextValue = start;

                            // Example: intervall 2 with Intervall 3 and type "m" adds 6 months to
                            // the base date, and type "d" adds 6 days. Any other type code cancels
                            // through the generic catch.
                            switch (intervallTyp)
                            {
                                case "y": nextValue = nextValue.Value.AddYears(intervall.Value * intervallLaenge.Value); break;
                                case "m": nextValue = nextValue.Value.AddMonths(intervall.Value * intervallLaenge.Value); break;
                                case "d": nextValue = nextValue.Value.AddDays(intervall.Value * intervallLaenge.Value); break;
                                default: throw new ArgumentOutOfRangeException("IntervallTyp");
                            }

                            nextParam.SetDateTime(nextValue.Value);
                        }
                        else
                        {
                            nextParam.Value = null;
                        }
                        break;

                    case "ZaehlerIDZaehler":
                    case "IntervallZaehler":
                    case "StartBeiZaehlerstand":
                        zaehlerID = parameters.TryGetItem("ZaehlerIDZaehler")?.GetNullableInt32();
                        // The machine number comes from the row itself or, when that is absent,
                        // from the parent record.
                        objektnummer = parameters.TryGetItem("Objektnummer")?.Value ?? parameters.TryGetItem("$Parent.Objektnummer")?.Value;

                        lastParam = parameters.TryGetItem("LetzteAktionZaehler") ?? throw new ArgumentNullException("LetzteAktionZaehler");
                        nextParam = parameters.TryGetItem("NaechsteAktionZaehler") ?? throw new ArgumentNullException("NaechsteAktionZaehler");
                        currentParam = parameters.TryGetItem("AktuellerStandZaehler") ?? throw new ArgumentNullException("AktuellerStandZaehler");
                        // _ZaehlerNKS receives the counter's number of decimal places, or 0 when
                        // there is no counter or the ID is 0.
                        var nksParam = parameters.TryGetItem("_ZaehlerNKS") ?? throw new ArgumentNullException("_ZaehlerNKS");

                        var intervallZaehler = parameters.TryGetItem("IntervallZaehler")?.GetNullableDecimal();
                        // A missing start reading counts as 0.
                        var startBeiZaehlerstand = parameters.TryGetItem("StartBeiZaehlerstand")?.GetNullableDecimal() ?? 0;
                        if (zaehlerID.HasValue && !string.IsNullOrWhiteSpace(objektnummer))
                        {
                            // ID 0 skips the counter lookup and sets the decimals to 0, but the
                            // reading queries below still run with ID 0.
                            if (zaehlerID == 0)
                            {
                                nksParam.SetInt32(0);
                            }
                            else
                            {
                                cmd = Mandant.CreateCommand();
                                cmd.CommandText = "SELECT NKS FROM netSMZaehler WHERE ZaehlerID=@ZaehlerID";
                                cmd.AppendInParameter("ZaehlerID", typeof(int), zaehlerID);
                                using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SingleRow))
                                    if (reader.Read()) nksParam.SetInt32(reader.GetInt16("NKS"));
                                    else throw new MessageException(string.Format("Zähler mit der ID \"{0}\" existiert nicht", zaehlerID));
                            }

                            cmd = Mandant.CreateCommand();
                            // Picks the reading from the highest counter version and, within it,
                            // the highest value; when no row exists, the current state is left
                            // empty.
                            cmd.CommandText = "SELECT TOP(1) Stand FROM netSMObjekteZaehlerStaende WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant AND ZaehlerID=@ZaehlerID ORDER BY ZaehlerVersion DESC, Stand DESC";
                            cmd.AppendInParameter("Objektnummer", typeof(string), objektnummer);
                            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                            cmd.AppendInParameter("ZaehlerID", typeof(int), zaehlerID);
                            decimal? currentValue = null;
                            using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SingleRow))
                                if (reader.Read()) currentValue = reader.GetDecimal("Stand");
                            currentParam.SetDecimal(currentValue);

                            cmd = Mandant.CreateCommand();
                            // Reads the counter reading linked to the newest history entry
                            // (highest wkvv.ID) for this machine and counter; this becomes the
                            // last-action value.
                            cmd.CommandText = @"SELECT TOP (1) zs.Stand
                                                        FROM netSMObjekteWKVVerlauf wkvv
	                                                        JOIN netSMObjekteZaehlerStaende zs ON zs.ID=wkvv.ZaehlerstandID
                                                        WHERE wkvv.Objektnummer=@Objektnummer AND wkvv.Mandant=@Mandant AND zs.ZaehlerID=@ZaehlerID
                                                        ORDER BY wkvv.ID DESC";
                            cmd.AppendInParameter("Objektnummer", typeof(string), objektnummer);
                            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                            cmd.AppendInParameter("ZaehlerID", typeof(int), zaehlerID);
                            decimal? lastValue = null;
                            using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SingleRow))
                                if (reader.Read()) lastValue = reader.GetDecimal("Stand");
                            lastParam.SetDecimal(lastValue);

                            // lastParam already holds the real history value, and from here
                            // lastValue only serves as the base for the next due reading. Example:
                            // a last reading of 1200 with start 1000 and interval 500 gives 1700;
                            // with no history and start 1000 it gives 1500.
                            if (!lastValue.HasValue || startBeiZaehlerstand > lastValue) lastValue = startBeiZaehlerstand;

                            // A missing, zero or negative interval clears the next due reading
                            // instead of setting it.
                            if (intervallZaehler.GetValueOrDefault() > 0) nextParam.SetDecimal(lastValue.Value + intervallZaehler.Value);
                            else nextParam.Value = null;
                        }
                        else
                        {
                            // Without a counter ID or machine number, all derived reading fields
                            // are cleared and the decimals are reset to 0.
                            lastParam.Value = null;
                            nextParam.Value = null;
                            currentParam.Value = null;
                            nksParam.SetInt32(0);
                        }
                        break;

                    default:
                        // Any other _Field value cancels the update with the full exception text.
                        throw new NotImplementedException();
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (MessageException exc)
            {
                cancel = true;
                cancelMessage = exc.Message;
                return parameters;
            }
            catch (Exception exc)
            {
                cancel = true;
                cancelMessage = exc.ToString();
                return parameters;
            }
        }

        protected override void Prepare()
        {
        }
    }
}
