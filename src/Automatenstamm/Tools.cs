/*
 * Utility entry points of the machine master for fill article prices, consumption, meter versions
 * and machine creation. The Mandant constructor or InitOL sets the shared AppCore.Mandant that the
 * methods rely on. The database work goes to AppCore.DBLayerAT. The explicit ITools member maps
 * the consumption query to plain int and decimal values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Wawi.BelegEngine;
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;

namespace zenlera.Vending.Automatenstamm
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Tools : ITools
    {
        #region Constructors

        public Tools() { }

        public Tools(Sagede.OfficeLine.Engine.Mandant _Mandant)
        {
            AppCore.Mandant = _Mandant;
        }

        #endregion

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            AppCore.Mandant = OLStartBase.ToEngineMandant(_Mandant);
        }

        /// <summary>Aktualisiert Preis 1 der Füllartikel aller Automaten eines Kunden oder eines einzelnen Automaten</summary>
        public bool FuellartikelPreiseAktualisieren(string _Kto, string _Objektnummer = null)
        {
            // The list is read before the transaction starts; only the price writes run inside it.
            List<Tuple<string, string, int?>> fuellartikel = AppCore.DBLayerAT.GetFuellartikelPreisbasis(_Kto, _Objektnummer);

            try
            {
                AppCore.Mandant.BeginTransaction();

                foreach (var f in fuellartikel)
                {
                    decimal preis = AppCore.DBLayerAT.GetAutomatFuellartikelEinzelpreis(f.Item2, f.Item3, _Kto);
                    // Only a positive price is written, so 0 leaves Preis 1 unchanged. Any
                    // exception rolls back all writes and is rethrown.
                    if (preis > 0)
                        AppCore.DBLayerAT.SetFuellartikelPreis1(f.Item1, f.Item2, preis);
                }

                AppCore.Mandant.CommitTransaction();
            }
            catch
            {
                AppCore.Mandant.RollbackTransaction();
                throw;
            }

            return true;
        }

        /// <summary>Verbrauch eines Artikels in einem Automaten</summary>
        public decimal? GetAutomatArtikelVerbrauch(string _Objektnummer, string _Artikelnummer, ArtikelVerbrauchZeitraum _Zeitraum, int? _Periode = null)
        {
            switch (_Zeitraum)
            {
                case ArtikelVerbrauchZeitraum.DurchschnittProMonat:
                    // A positive _Periode wins; otherwise the setting BerechnungPicklisteMonate is
                    // used, or 3 where ToInt yields null.
                    int monate = _Periode.GetValueOrDefault(0) > 0 ? _Periode.Value : AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "BerechnungPicklisteMonate").ToInt().GetValueOrDefault(3);
                    // The range runs from the first of the month monate months back to the first
                    // of the current month. The sum is divided by monate, e.g. 90 over 3 months
                    // gives 30, and a null sum stays null.
                    DateTime bis = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    decimal? summe = AppCore.DBLayerAT.GetArtikelVerbrauch(_Objektnummer, _Artikelnummer, bis.AddMonths(-monate), bis);
                    return summe / monate;
            }

            return null;
        }

        decimal ITools.GetAutomatArtikelVerbrauch(string _Objektnummer, string _Artikelnummer, int _Zeitraum, int _Periode)
        {
            // For COM callers, a _Periode of 0 means the setting is used. A null result becomes 0,
            // including the null from an unknown _Zeitraum value.
            return GetAutomatArtikelVerbrauch(_Objektnummer, _Artikelnummer, (ArtikelVerbrauchZeitraum)_Zeitraum, _Periode == 0 ? (int?)null : _Periode) ?? 0;
        }

        /// <summary>Erstellt nach einem Zählertausch eine neue Version des Zählers</summary>
        public bool ZaehlerVersionErstellen(string _Objektnummer, int _ZaehlerID)
        {
            return AppCore.DBLayerAT.ZaehlerVersionErhoehen(_Objektnummer, _ZaehlerID);
        }

        /// <summary>Legt je Seriennummer einer Einkaufsposition einen Automaten an</summary>
        public bool AutomatenAnlegen(AutomatSeriennummern _Seriennummern, BelegPosition _Position)
        {
            foreach (AutomatSeriennummer s in _Seriennummern)
            {
                // Entries without a serial or object number are skipped. So are serial numbers
                // that already have an object number for this article, so repeated calls create
                // nothing twice.
                if (string.IsNullOrWhiteSpace(s.Seriennummer) || string.IsNullOrWhiteSpace(s.Objektnummer))
                    continue;
                if (AppCore.DBLayerAT.GetObjektnummerBySeriennummer(s.Seriennummer, _Position.Artikelnummer) != null)
                    continue;

                AppCore.DBLayerAT.AutomatAnlegen(s.Objektnummer, s.Seriennummer, _Position.Artikelnummer, _Seriennummern.VorlageObjektnummer, _Seriennummern.VorlageKundeKopieren);
                // After each machine is created, the DCM event AutomatBelegAfterSave gets a
                // context with the object number, serial number and position.
                AppCore.Mandant.ExecuteDCM2("AutomatBelegAfterSave", new RealTimeData.DcmContext.Automatenstamm.DcmContextAutomatBelegAfterSave(s.Objektnummer, s.Seriennummer, _Position));
            }

            return true;
        }
    }
}
