/*
 * Builds the deposit entry view of a document: the positions shown as media to scan and the
 * grouped deposit quantities per deposit article. The constructor chooses between two sources:
 * when any position carries the USER_Pfandartikel flag, flagged positions are grouped directly;
 * otherwise quantities are derived from each sold article's deposit rules looked up in the
 * database. Reload rebuilds from the deposit rules whatever the flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sagede.OfficeLine.Wawi.BelegBasic;
using Sagede.OfficeLine.Wawi.BelegEngine;
using zenlera.Vending.Pfanderfassung.Models;
using zenlera.Vending.Core;
using zenlera.Vending.Tourenuebersicht.ViewModels;

namespace zenlera.Vending.Pfanderfassung.ViewModels
{
    public class vmPfandErfassung : ViewModelBase
    {
        public Beleg Beleg { get; }
        public string Belegnummer => Beleg.BelegnummerFormatiert;
        public ObservableCollection<vmPfandMedium> PfandMedien { get; } = new ObservableCollection<vmPfandMedium>();
        public PfandPositionCollection PfandPositionen { get; } = new PfandPositionCollection();

        #region Initialization
        /// <summary>
        /// Empties both lists first so that rebuilding does not add onto earlier totals.
        /// </summary>
        public void Reload()
        {
            if (Beleg == null)
                throw new ArgumentNullException(nameof(Beleg));

            PfandMedien.Clear();
            PfandPositionen.Clear();

            foreach (BelegPosition pos in Beleg.Positionen)
            {
                if (string.IsNullOrWhiteSpace(pos.Artikelnummer))
                    continue;

                // A null or empty rule list means the article carries no deposit, so the position
                // is neither shown nor counted.
                List<PfandartikelVerkauf> lPVs = AppCore.DBLayerG.GetPfandartikelVerkauf(pos.Artikelnummer);
                if ((lPVs?.Count ?? 0) == 0)
                    continue;

                PfandMedien.Add(new vmPfandMedium(pos));

                // One article can have several rules, each adding to its own deposit article's
                // group.
                foreach(PfandartikelVerkauf pv in lPVs)
                    PfandPositionen.Add(pv, pos.Mengenart, pos.Menge, pos.UmrechnungsfaktorHandelME, pos.VKUmrechnungsfaktorVerpackungsME);
            }
        }

        public vmPfandErfassung(Beleg _Beleg)
        {
            if (_Beleg == null)
                throw new ArgumentNullException(nameof(Beleg));

            Beleg = _Beleg;

            //Anzeige der Medien zum Scannen ermitteln:

            //Wenn Pfand-Medien definiert sind, diese anzeigen
            if(Beleg.Positionen.Any(p => p.get_UserProperty("USER_Pfandartikel").ToBool() == true))
            {
                // In this branch media still come from positions that have deposit rules, but
                // quantities come only from flagged positions, taken at their own base quantity.
                foreach (BelegPosition pos in Beleg.Positionen)
                {
                    if (string.IsNullOrWhiteSpace(pos.Artikelnummer))
                        continue;

                    List<PfandartikelVerkauf> lPVs = AppCore.DBLayerG.GetPfandartikelVerkauf(pos.Artikelnummer);
                    // The medium is added before the flag check, so a position can appear as a
                    // medium without being counted, and a flagged position without rules is
                    // counted without appearing.
                    if (lPVs?.Count > 0)
                        PfandMedien.Add(new vmPfandMedium(pos));

                    if (pos.get_UserProperty("USER_Pfandartikel").ToBool() != true)
                        continue;

                    PfandPositionen.Add(pos);
                }
            }
            //Ansonsten werden alle befüllbaren Artikel als Medien angezeigt
            else 
            {
                foreach (BelegPosition pos in Beleg.Positionen)
                {
                    if (string.IsNullOrWhiteSpace(pos.Artikelnummer))
                        continue;

                    List<PfandartikelVerkauf> lPVs = AppCore.DBLayerG.GetPfandartikelVerkauf(pos.Artikelnummer);
                    if ((lPVs?.Count ?? 0) == 0)
                        continue;

                    PfandMedien.Add(new vmPfandMedium(pos));

                    foreach (PfandartikelVerkauf pv in lPVs)
                        PfandPositionen.Add(pv, pos.Mengenart, pos.Menge, pos.UmrechnungsfaktorHandelME, pos.VKUmrechnungsfaktorVerpackungsME);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Read-only view of one document position; each value is read from the position on every
    /// access, so later changes to it show through.
    /// </summary>
    public class vmPfandMedium
    {
        private BelegPosition BelegPosition { get; }

        public string Positionsnummer => BelegPosition.Positionsnummer;
        public string Artikelnummer => BelegPosition.Artikelnummer;
        public string Matchcode => BelegPosition.Matchcode;

        public decimal Menge => BelegPosition.Menge;
        public string Mengeneinheit => BelegPosition.Mengeneinheit;

        public vmPfandMedium(BelegPosition _BelegPosition)
        {
            BelegPosition = _BelegPosition;
        }
    }
}
