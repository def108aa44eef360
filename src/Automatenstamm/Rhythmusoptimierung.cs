/*
 * Recalculates proposed fill quantities for machines from their filling rhythm. Callers set the
 * Mandant with Init or InitOL, then call Load to fetch the selected machines with their fill
 * articles. Recalc then writes VorschlagMengeNeu, and the results are read through CountAutomat
 * and GetAutomat. The list stays in the instance between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Automatenstamm
{
    /// <summary>Berechnet neue Vorschlagsmengen der Füllartikel anhand des Füllrhythmus der Automaten</summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class Rhythmusoptimierung : Interfaces.IRhythmusoptimierung
    {
        /// <summary>
        /// Null until Load runs; Recalc and CountAutomat treat null as empty.
        /// </summary>
        private List<Models.Automat> automaten;

        public int CountAutomat
        {
            get { return automaten?.Count ?? 0; }
        }

        public Rhythmusoptimierung() { }

        public Models.Automat GetAutomat(int idx)
        {
            // Valid only after Load, for idx from 0 to CountAutomat − 1.
            return automaten[idx];
        }

        public void Init(Sagede.OfficeLine.Engine.Mandant _Mandant)
        {
            AppCore.Mandant = _Mandant;
        }

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            AppCore.Mandant = OLStartBase.ToEngineMandant(_Mandant);
        }

        public bool Load(string _ObjektVon, string _ObjektBis, string _Objektgruppe, string _KundeVon, string _KundeBis, string _TourVon, string _TourBis, string _MitarbeiterVon, string _MitarbeiterBis, string _ArtikelVon, string _ArtikelBis)
        {
            List<string> objektnummern = AppCore.DBLayerAT.GetObjektnummernRhythmusoptimierung(_ObjektVon, _ObjektBis, _Objektgruppe, _KundeVon, _KundeBis, _TourVon, _TourBis, _MitarbeiterVon, _MitarbeiterBis, _ArtikelVon, _ArtikelBis);
            // Object numbers for which GetAutomat returns null are dropped, and each Load replaces
            // the previous list.
            automaten = objektnummern.Select(nr => AppCore.DBLayerAT.GetAutomat(nr, _MitFuellartikel: true)).Where(a => a != null).ToList();
            return true;
        }

        public bool Recalc()
        {
            foreach (Models.Automat automat in automaten ?? new List<Models.Automat>())
            {
                // A machine with a missing or non-positive rhythm value is skipped, which also
                // avoids dividing by zero. Its proposals keep their previous values.
                if (automat.FuellrhythmusAlleWochen.GetValueOrDefault(0) <= 0 || automat.FuellrhythmusJeTage.GetValueOrDefault(0) <= 0)
                    continue;

                // Verkaufstage zwischen zwei Befüllungen
                decimal tage = (decimal)automat.FuellrhythmusAlleWochen.Value * automat.Verkaufstage / automat.FuellrhythmusJeTage.Value;

                // tage is AlleWochen × Verkaufstage / JeTage, e.g. 2 × 5 / 1 = 10. Fill articles
                // and containers use the same value.
                if (automat.FuellartikelList != null)
                    foreach (Models.Fuellartikel f in automat.FuellartikelList)
                        f.VorschlagMengeNeu = VorschlagBerechnen(f.VerbrauchProTag, tage, f.Kapazitaet, f.NksBME);
                if (automat.BehaelterList != null)
                    foreach (Models.Behaelter b in automat.BehaelterList)
                        b.VorschlagMengeNeu = VorschlagBerechnen(b.VerbrauchProTag, tage, b.Kapazitaet, b.NksBME);
            }

            return true;
        }

        /// <summary>Verbrauch bis zur nächsten Befüllung, aufgerundet auf _Nks Stellen und begrenzt auf die Kapazität (falls > 0)</summary>
        public static decimal VorschlagBerechnen(decimal _VerbrauchProTag, decimal _Tage, decimal _Kapazitaet, int _Nks)
        {
            // Rounds up, not to nearest. With 1.234 per day over 10 days and _Nks 1, 12.34 × 10 =
            // 123.4, its ceiling is 124, giving 12.4. A capacity of 12 lowers that to 12; a
            // capacity of 0 sets no limit.
            decimal faktor = (decimal)Math.Pow(10, _Nks);
            decimal menge = Math.Ceiling(_VerbrauchProTag * _Tage * faktor) / faktor;
            if (_Kapazitaet > 0 && menge > _Kapazitaet)
                menge = _Kapazitaet;
            return menge;
        }
    }
}
