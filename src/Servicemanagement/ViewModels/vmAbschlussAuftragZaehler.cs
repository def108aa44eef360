/*
 * Closes a service order together with the meter readings of its machines. The constructor loads
 * one reading view model per machine and the order's staff. Choosing a staff member stamps a name
 * on every reading. Save stores the readings that were filled in, then flags the order as closed
 * with meters.
 */
using System.Collections.Generic;
using System.Linq;
using zenlera.Vending.Automatenstamm.ViewModels;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Models;

namespace zenlera.Vending.Servicemanagement.ViewModels
{
    /// <summary>
    /// Abschluss eines Serviceauftrags mit den Zählerständen aller Automaten des Auftrags
    /// </summary>
    public class vmAbschlussAuftragZaehler : vmBase
    {
        /// <summary>
        /// Kept so that Save can reload the order by its document ID.
        /// </summary>
        private readonly int belID;

        public List<vmZaehlerstandserfassung> AutomatList { get; }

        /// <summary> Die Mitarbeiter des Auftrags; der gewählte wird als Erfasser der Zählerstände gespeichert </summary>
        public List<Mitarbeiter> MitarbeiterList { get; }

        private Mitarbeiter selectedMitarbeiter;
        public Mitarbeiter SelectedMitarbeiter
        {
            get { return selectedMitarbeiter; }
            set
            {
                // Stops when the value is unchanged or null, so clearing the selection keeps the
                // names already set on the readings.
                if (!SetProperty(ref selectedMitarbeiter, value) || value == null) return;
                // OLUser is used when present; staff members without one fall back to their
                // Nummer.
                foreach (vmZaehlerstandserfassung _Item in AutomatList) _Item.UserName = value.OLUser ?? value.Nummer;
            }
        }

        public vmAbschlussAuftragZaehler(int _BelID)
        {
            belID = _BelID;
            AutomatList = AppCore.DBLayerSM.GetAbschlussAuftragAutomaten(_BelID);

            Serviceauftrag _Serviceauftrag = new Serviceauftrag();
            AppCore.DBLayerSM.LoadServiceauftrag(_Serviceauftrag, _BelID);
            // Staff come from the values of the order's Mitarbeiter dictionary, in that
            // dictionary's order.
            MitarbeiterList = _Serviceauftrag.Mitarbeiter.Values.ToList();
        }

        public void Save()
        {
            // Readings that have no Zaehler or no entered Zaehlerstand are skipped and not saved.
            foreach (vmZaehlerstandserfassung _Item in AutomatList.Where(x => x.Zaehler != null && x.Zaehlerstand.HasValue)) _Item.Save();

            // The order is loaded fresh here rather than kept from the constructor, so only the
            // flag is changed on the current database state.
            Serviceauftrag _Serviceauftrag = new Serviceauftrag();
            AppCore.DBLayerSM.LoadServiceauftrag(_Serviceauftrag, belID);
            _Serviceauftrag.AbgeschlossenMitZaehler = true;
            AppCore.DBLayerSM.SaveServiceauftrag(_Serviceauftrag, false);
        }
    }
}
