/*
 * Start class the ERP calls through COM for the tour planning module. Every entry point first
 * turns the host's COM Mandant into the engine Mandant and hands it to Core.AppCore and to the
 * module's DBLayer, because the views query the database while they are built.
 */
using System;
using System.Runtime.InteropServices;
using zenlera.Vending.Core;

namespace zenlera.Vending.Tourenuebersicht
{
    [ClassInterface(ClassInterfaceType.None)]
    public class OLStart : OLStartBase, IOLStart
    {
        /// <summary>
        /// Setzt den Mandanten für Core.AppCore und den DBLayer der Tourenübersicht
        /// </summary>
        internal static Sagede.OfficeLine.Engine.Mandant PrepareMandant(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            Sagede.OfficeLine.Engine.Mandant m = InitCoreMandant(_Mandant);
            AppCore.DBLayer.Mandant = m;
            return m;
        }

        /// <summary>
        /// Wochenschlüssel yyyyww nach ISO 8601 (das Jahr ist das des Donnerstags der Woche)
        /// </summary>
        public static int JahrWoche(DateTime _Datum)
        {
            return _Datum.AddDays(3 - ((int)_Datum.DayOfWeek + 6) % 7).Year * 100 + _Datum.GetWeekOfYearISO8601();
        }

        public void ShowWochentourenPlanungOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            PrepareMandant(_Mandant);
            new Views.vWochentourenplanung().ShowDialog();
        }

        public void ShowFuellzettelErfassungOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _FuellzettelID = 0, int _TageSeit1970 = 0)
        {
            PrepareMandant(_Mandant);
            new Views.vFuellzettel().ShowDialog(_FuellzettelID > 0 ? _FuellzettelID : (int?)null, _TageSeit1970.From1970Date());
        }

        public void ShowFuellzettelErfassungVOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _TageSeit1970 = 0)
        {
            PrepareMandant(_Mandant);
            new Views.vFuellzettelErfassungV().ShowDialog(null, _TageSeit1970.From1970Date());
        }

        public void ShowGeldzaehlungErfassungOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _AccessHandleID, string _Objektnummer = null, int _ID = 0)
        {
            PrepareMandant(_Mandant);
            Views.vGeldzaehlungErfassung v = new Views.vGeldzaehlungErfassung();
            if (_ID > 0) v.ShowDialog(_AccessHandleID, _ID);
            else if (!string.IsNullOrWhiteSpace(_Objektnummer)) v.ShowDialog(_AccessHandleID, _Objektnummer);
            else v.ShowDialog(_AccessHandleID);
        }

        public void ShowTagesdruckOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, string _IdMitarbeiter, int _TageSeit1970 = 0)
        {
            PrepareMandant(_Mandant);
            DateTime t = _TageSeit1970.From1970Date() ?? DateTime.Today;
            new Fuellzettel.Views.vFuellzetteldruck().ShowDialog(t, t, new[] { _IdMitarbeiter }, null);
        }

        public void ShowFuellzettelErfassungPGOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _AccessHandleID, int _FuellzettelID = 0)
        {
            PrepareMandant(_Mandant);
            new Views.vFuellzettelErfassungPG().ShowDialog(_AccessHandleID, _FuellzettelID > 0 ? _FuellzettelID : (int?)null);
        }

        public void ShowWochenplanDruckenOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _AccessHandleID, int _Woche = 0, string _Mitarbeiternummer = null)
        {
            PrepareMandant(_Mandant);
            new Views.vWochendruck().ShowDialog(_AccessHandleID, _Woche != 0 ? _Woche : JahrWoche(DateTime.Today), _Mitarbeiternummer);
        }
    }
}
