/*
 * Dispatches one contract action chosen by FunctionName, using the contract number taken from the
 * data container. Some actions open dialogs through OLStart. Others update netVereinbarungen
 * directly or write history entries through AppCore.DBLayerV. One action only computes a date and
 * returns it in the container. AppCore.Mandant must be set first, because the history writer runs
 * through AppCore. An empty string means success, null means the input was missing, and an
 * exception's message means failure.
 */
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using zenlera.Vending.Core;
using zenlera.Vending.Vertragsverwaltung;
using zenlera.Vending.Vertragsverwaltung.Views;
using System;
using System.Collections.Generic;

namespace zenlera.Vending.RealTimeData.AppLibraryExecute.Vertragsverwaltung
{
    public class VertragFunctions : AppLibraryExecuteBase
    {
        protected override string Execute()
        {
            try
            {
                AppCore.Mandant = Mandant;

                // The contract number is read for every action, including the date calculation
                // that does not use it.
                int? iVertragID = Data["Vertragsnummer"].ToInt();

                OLStart ctrl = null;
                IGenericCommand ocmd = null;

                switch (FunctionName)
                {
                    case "Kuendigen":
                        // A missing or zero contract number returns null, and nothing is opened or
                        // written.
                        if ((iVertragID ?? 0) == 0) return null;
                        ctrl = new OLStart();
                        ctrl.ShowVertragKuendigen(Mandant, iVertragID.Value);
                        break;

                    case "KuendigungWiderrufen":
                        if ((iVertragID ?? 0) == 0) return null;
                        ocmd = Mandant.CreateCommand();
                        // Clears every cancellation field in one update, so the contract looks as
                        // if it had never been cancelled.
                        ocmd.CommandText = @"UPDATE netVereinbarungen SET Kuendigungsdatum=NULL, KuendigungZum=NULL, BestaetKuendigungstermin=NULL, Kuendigungsgrund=NULL, Kuendigungsweg=NULL,
                                                    KuendigungAnsprechpartner=NULL, KuendigungZusatzinfo=NULL WHERE Vertragsnummer=@VertragID";
                        ocmd.AppendInParameter("VertragID", typeof(int), iVertragID);
                        ocmd.ExecuteNonQuery();

                        // These labels name the seven cleared fields in the history entry and
                        // follow the column order of the update above.
                        List<string> alAenderungen = new List<string>();
                        alAenderungen.Add("Kündigungsdatum:");
                        alAenderungen.Add("Kündigung zum:");
                        alAenderungen.Add("Bestät. Kündigungstermin:");
                        alAenderungen.Add("Kündigungsgrund:");
                        alAenderungen.Add("Kündigungsweg:");
                        alAenderungen.Add("Kündigung Ansprechpartner:");
                        alAenderungen.Add("Kündigung Zusatzinfo:");

                        AppCore.DBLayerV.WriteVertragHistorie(iVertragID.Value, VertragAenderungTyp.KuendigungWiderrufen, alAenderungen);
                        break;

                    case "BeforeSave":
                        if ((iVertragID ?? 0) == 0) return null;
                        ctrl = new OLStart();
                        // History is written only when the dialog returns a result with a
                        // non-blank memo. Otherwise saving goes on without an entry.
                        VertragAenderungMemoResult vamr = ctrl.ShowVertragAenderung(Mandant);
                        if (vamr != null && !string.IsNullOrWhiteSpace(vamr.Memo))
                        {
                            AppCore.DBLayerV.WriteVertragHistorie(iVertragID.Value, VertragAenderungTyp.Vertragsaenderung, null, vamr.Memo, vamr.ProvRel);
                        }
                        break;

                    case "AktuellesVertragsendeBerechnen":
                        {
                            DateTime? dtVonDatum = Data.GetValue<DateTime?>("VertragslaufzeitVon");
                            int? nVerlaengernUm = Data.GetValue<int?>("VerlaengernUm");
                            int? nVerlaengernUmErste = Data.GetValue<int?>("VerlaengernUmErste");

                            // The start date and both extension periods must be set, and both
                            // periods must be positive. Otherwise the loop below could never pass
                            // today, so the method returns null.
                            if (dtVonDatum.IsNullOrNotSet() || (nVerlaengernUmErste ?? 0) <= 0 || (nVerlaengernUm ?? 0) <= 0) return null;

                            int k = 0;
                            // Each candidate end is computed again from the start date instead of
                            // being added to the previous end. This keeps month-end clamping from
                            // building up across steps. For example, a start of 2020-01-15 with a
                            // first term of 24 and a renewal of 12 gives 2022-01-15. If today is
                            // 2023-03-01, the next candidates are 2023-01-15 and then 2024-01-15,
                            // which is the first end after today.
                            DateTime dtAktuellesEnde = dtVonDatum.Value.AddMonths(nVerlaengernUmErste.Value);
                            while (dtAktuellesEnde <= DateTime.Now.Date) dtAktuellesEnde = dtVonDatum.Value.AddMonths(nVerlaengernUmErste.Value + ++k * nVerlaengernUm.Value);

                            Data["AktuellesVertragsende"] = dtAktuellesEnde;
                        }
                        break;

                    case "VertragManuellVerlaengern":
                        if ((iVertragID ?? 0) == 0) return null;
                        ocmd = Mandant.CreateCommand();
                        // A contract whose current end is still before the end of its first term
                        // is moved to that first-term end. Any other contract is extended by one
                        // renewal period from its current end.
                        ocmd.CommandText = @"UPDATE netVereinbarungen SET AktVereinbarungsende=
	                                                    CASE WHEN AktVereinbarungsende < DATEADD(MONTH, VerlaengernUmErste, VertragslaufzeitVon) THEN 
		                                                    DATEADD(MONTH, VerlaengernUmErste, VertragslaufzeitVon)
	                                                    ELSE
		                                                    DATEADD(MONTH, VerlaengernUm, AktVereinbarungsende)
	                                                    END
                                                    WHERE Vertragsnummer=@VertragID";
                        ocmd.AppendInParameter("VertragID", typeof(int), iVertragID);
                        ocmd.ExecuteNonQuery();
                        break;

                    case "HistorieManuell":
                        if ((iVertragID ?? 0) == 0) return null;
                        ctrl = new OLStart();
                        // A manual history entry is written only when the dialog returns a result.
                        VertragHistorieManuellResult vhmr = ctrl.ShowHistorieManuell();
                        if (vhmr != null) AppCore.DBLayerV.WriteVertragHistorie(iVertragID.Value, VertragAenderungTyp.ManuellerEintrag, null, vhmr.Memo);
                        break;

                    // Unknown function names do nothing and report success.
                    default: break;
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
