using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared.Customizing;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.LagerEngine;
using System;
using Sagede.OfficeLine.Wawi.Tools;
using zenlera.Vending.Core;
using zenlera.Vending.Automatenstamm;
using Newtonsoft.Json;
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Kundentourenplanung.Models;

namespace zenlera.Vending
{
    public class DCMListener : IDcmCallback
    {
        public bool Entry(IDcmContext context)
        {
            try
            {
                if (context.ListId != DcmDefinitionManager.DcmListId.VarDcmUserDefined)
                {
                    switch (context.ListId)
                    {
                        case DcmDefinitionManager.DcmListId.BelegLesenDatenbeschaffung:
                            // VK-Beleg//DcmContextBelegLesenDatenbeschaffung
                            VKBelegSave((DcmContextBeleg)context);
                            break;

                        case DcmDefinitionManager.DcmListId.BelegNachBerechnungenSchreiben:
                            // VK-Beleg//DcmContextBelegBeforeSave
                            VKBelegBeforeSave((DcmContextBelegBeforeSave)context);
                            break;

                        case DcmDefinitionManager.DcmListId.EKBelegLesenDatenbeschaffungEnde:
                            EKBelegSave((DcmContextBeleg)context);
                            break;

                        case DcmDefinitionManager.DcmListId.LagerplatzbuchungSpeichernEnde:
                            LagerplatzBuchungSave((DcmContextLagerbuchung)context);
                            break;

                        case DcmDefinitionManager.DcmListId.ReportingRenderBericht:
                            ReportAfterRender((DcmContextReportAfterRender)context);
                            break;
                    }
                }
                else
                {
                    switch (context.Listname)
                    {
                        case "AutomatAfterSave":
                            if (context is DcmContextEngine c)
                            {
                                try
                                {
                                    return AutomatAfterUpdate(c.Mandant, c.ParameterBag.StringValues["Objektnummer"]);
                                }
                                catch (Exception ex)
                                {
                                    if (Schnittstellen.Functions.VensoftWrapper.HandleException(ex, c)) return false;
                                    throw;
                                }
                            }
                            else if (context is RealTimeData.DcmContext.Automatenstamm.DcmContextAutomat c2)
                            {
                                return AutomatAfterUpdate(c2.Mandant, c2.Objektnummer);
                            }
                            throw new Exception("DCM \"AutomatAfterSave\": Fehlende Objektnummer im ParameterBag oder falscher DcmContext");
                    }
                }
            }
            catch (Exception ex)
            {
                Core.TraceFrogger.LogError(ex);
                throw;
            }
            return true;
        }

        private void ReportAfterRender(DcmContextReportAfterRender _Context)
        {
            AppCore.Mandant = _Context.Mandant;
            string reportKey = _Context.ReportKey;

            if (string.IsNullOrWhiteSpace(reportKey) || !reportKey.Contains(".")) return;

            string reportGroup = reportKey.Split('.')[0].ToUpperInvariant();

            if (reportGroup == "RPTVERTRAGKUENDIGUNGSBESTAETIGUNG")
            {
                var vtrKey = _Context.Parameters?.TryGetItem("Vertragsnummer")?.GetNullableInt32();
                AppCore.DBLayerV.SetKuendigungErstelltAm(vtrKey);
            }
            else if (reportGroup.Contains("CHECKLISTE"))
            {
                var belegHandle = _Context.Parameters?.TryGetItem("BelegHandle")?.GetNullableInt32();
                AppCore.DBLayerSM.SetBelegChecklistenDruckdatum(belegHandle);
            }
        }

        private void LagerplatzBuchungSave(DcmContextLagerbuchung _Context)
        {
            AppCore.Mandant = _Context.Mandant;
            LagerplatzBuchung buchung = _Context.LagerplatzBuchung;

            if (buchung?.SerienNummernCollection?.Count > 0)
            {
                foreach (var entr in buchung.SerienNummernCollection)
                {
                    var objnr = AppCore.DBLayerAT.GetObjektnummerBySeriennummer(entr.Seriennummer, buchung.Artikelnummer);
                    if (string.IsNullOrWhiteSpace(objnr))
                    {
                        continue;
                    }

                    AppCore.DBLayerAT.WriteHistorieLagerbewegung(objnr, buchung);
                }
            }
        }

        private bool AutomatAfterUpdate(Mandant _Mandant, string _Objektnummer)
        {
            AppCore.Mandant = _Mandant;
            var automat = AppCore.DBLayerAT.GetAutomat(_Objektnummer, _MitFuellartikel: true); // _MitFuellartikel = true, wenn vensoft wegen automatischem enable/disable beschreiben soll.
            if (automat == null) throw new Exception("Automat konnte nicht geladen werden (Objektnummer: " + _Objektnummer + ")");
            if (automat.TelemetrieTyp == "Vensoft")
            {
                var vs = new Schnittstellen.Functions.VensoftWrapper();
                vs.CreateUpdateMachine(automat);
            }
            return true;
        }

        private void VKBelegSave(DcmContextBeleg _Context)
        {
            AppCore.Mandant = _Context.Mandant;
            Beleg beleg = _Context.Beleg;
            if (beleg == null) return;

            foreach (var pos in beleg.Positionen)
            {
                if (pos.Positionstyp == Positionstyp.Überschrift) continue;

                if (pos.UserProperties["USER_Aufstellung"]?.ToBool() == true) AppCore.DBLayerAT.AutomatAufstellung(beleg, pos);
                if (pos.UserProperties["USER_Abholung"]?.ToBool() == true) AppCore.DBLayerAT.AutomatAbholung(beleg, pos);
            }
        }

        private void VKBelegBeforeSave(DcmContextBelegBeforeSave _Context)
        {
            AppCore.Mandant = _Context.Mandant;
            Beleg beleg = _Context.Beleg;
            if (beleg == null) return;

            var belegart = AppCore.Mandant.CreateCommand("SELECT USER_TourStatus FROM KHKVKBelegarten WITH(ReadUncommitted) WHERE Kennzeichen=@Kennzeichen", false);
            belegart.AppendInParameter("Kennzeichen", typeof(string), beleg.Kennzeichen);
            int? tourStatus = null;
            using (var belegartReader = belegart.ExecuteReader())
            {
                if (belegartReader.Read()) tourStatus = belegartReader.GetNullableInt32("USER_TourStatus");
            }

            if (tourStatus.GetValueOrDefault(0) > 0)
            {
                var eintrag = new Toureneintrag();
                eintrag.Create(beleg.A0Konto, beleg.Liefertermin, beleg.VKVertreter, beleg.UserProperties["USER_TourPlanungID"].Value.ToInt().GetValueOrDefault(0) == 0);
                eintrag.Tour = beleg.VKTour;
                eintrag.StatusOL = tourStatus.Value;
                eintrag.OLBelID = beleg.HandleNew;
                eintrag.BesuchsID = beleg.UserProperties["USER_TourPlanungID"].Value.ToInt().GetValueOrDefault(0);
                eintrag.SaveTourEintrag(beleg.UserProperties["USER_TourPlanungID"].Value.ToInt().GetValueOrDefault(0) == 0);
                beleg.UserProperties["USER_TourPlanungID"].Value = eintrag.BesuchsID;
            }
        }

        private void EKBelegSave(DcmContextBeleg _Context)
        {
            AppCore.Mandant = _Context.Mandant;
            Beleg beleg = _Context.Beleg;
            if (beleg == null) return;

            IGenericCommand belegArtCmd = AppCore.Mandant.CreateCommand();
            belegArtCmd.CommandText = "SELECT 1 FROM KHKEKBelegarten WHERE Kennzeichen=@Kennzeichen AND USER_Objektanlage=-1";

            belegArtCmd.AppendInParameter("Kennzeichen", typeof(string), beleg.Belegart.Kennzeichen);

            bool? soMachtAnlegen = null;
            using (var belegReader = belegArtCmd.ExecuteReader())
            {
                soMachtAnlegen = belegReader.HasRows;
            }

            if (soMachtAnlegen == true)
            {
                var belegFunctions = new Tools();

                foreach (BelegPosition pos in beleg.Positionen)
                {
                    if (pos.Positionstyp == Positionstyp.Überschrift) continue;

                    var ObjAnlage = pos.UserProperties["USER_Objektanlage"]?.ToString();
                    if (pos.Menge == 0 || string.IsNullOrWhiteSpace(ObjAnlage)) continue;

                    var Serials = JsonConvert.DeserializeObject<AutomatSeriennummern>(ObjAnlage);
                    if (Serials == null || Serials.Count == 0) continue;

                    belegFunctions.AutomatenAnlegen(Serials, pos);
                }
            }
        }
    }
}
