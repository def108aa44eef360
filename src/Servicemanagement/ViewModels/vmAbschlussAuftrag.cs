/*
 * Collects the closing data of one service order in a dialog and writes it back. The constructor
 * loads the order and the final statuses, the bound properties hold the user's input, and Save
 * copies that input into the loaded order and stores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Models;

namespace zenlera.Vending.Servicemanagement.ViewModels
{
    /// <summary>
    /// Abschluss eines Serviceauftrags: Endstatus, Datum und Bemerkung
    /// </summary>
    public class vmAbschlussAuftrag : vmBase
    {
        /// <summary>
        /// Loaded once in the constructor and reused by Save, so Save updates this instance without
        /// reloading the order.
        /// </summary>
        private readonly Serviceauftrag serviceauftrag = new Serviceauftrag();

        /// <summary>
        /// Defaults to today with no time part; null is allowed and is written to the order as it
        /// is.
        /// </summary>
        private DateTime? abgeschlossenAm = DateTime.Today;
        public DateTime? AbgeschlossenAm { get { return abgeschlossenAm; } set { SetProperty(ref abgeschlossenAm, value); } }

        private string bemerkung;
        public string Bemerkung { get { return bemerkung; } set { SetProperty(ref bemerkung, value); } }

        public List<Status> StatusList { get; }

        private Status selectedStatus;
        public Status SelectedStatus { get { return selectedStatus; } set { SetProperty(ref selectedStatus, value); } }

        public vmAbschlussAuftrag(int _BelID)
        {
            AppCore.DBLayerSM.LoadServiceauftrag(serviceauftrag, _BelID);
            // Only end statuses are offered. The first one is preselected, or null when none
            // exist, and in that case Save refuses with the message below.
            StatusList = AppCore.DBLayerSM.GetStatusList(_IstEnde: true);
            SelectedStatus = StatusList.FirstOrDefault();
        }

        public void Save()
        {
            if (SelectedStatus == null) throw new Exception("Bitte wählen Sie einen Status aus.");

            serviceauftrag.AbgeschlossenAm = AbgeschlossenAm;
            // The closer is always the logged-in user of the current Mandant, not a value the user
            // enters.
            serviceauftrag.AbgeschlossenVon = AppCore.Mandant.Benutzer.Name;
            serviceauftrag.AbgeschlossenBemerkung = Bemerkung;
            serviceauftrag.StatusID = SelectedStatus.ID;
            AppCore.DBLayerSM.SaveServiceauftrag(serviceauftrag, false);
        }
    }
}
