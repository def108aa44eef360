/*
 * Header of one Füllzettel for a machine, exposed through COM. Create must run first: it loads the
 * Automat for the Objektnummer and its Füllartikel. Save then inserts the Füllzettel from this
 * object. Init and InitOL set the shared AppCore.Mandant from an engine or a COM Mandant, and
 * Create needs it.
 */
using zenlera.Vending.Core;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Fuellzettel.Models
{
    /// <summary>
    /// Ein Füllzettel eines Automaten (COM: IFuellzettel). Create lädt Automat und Füllartikel, Save legt den Füllzettel an.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FuellzettelKopf : Interfaces.IFuellzettel
    {
        public int? ID { get; internal set; }
        public DateTime? AngelegtAm { get; internal set; }
        public string AngelegtVon { get; internal set; }
        public DateTime? BearbeitetAm { get; internal set; }
        public string BearbeitetVon { get; internal set; }
        public DateTime? BelegAm { get; internal set; }
        public string BelegVon { get; internal set; }
        public int? BelID { get; internal set; }
        public DateTime? InventurAm { get; internal set; }
        public string InventurVon { get; internal set; }
        public string Herkunft { get; set; }
        /// <summary>
        /// Set by Create. It is null before Create and after a failed lookup.
        /// </summary>
        public Automatenstamm.Models.Automat Automat { get; private set; }
        public List<Fuellartikel> Fuellartikel { get; private set; }

        public FuellzettelKopf() { }

        public void Init(Sagede.OfficeLine.Engine.Mandant _Mandant)
        {
            AppCore.Mandant = _Mandant;
        }

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            OLStartBase.InitCoreMandant(_Mandant);
        }

        public bool Create(string _Objektnummer)
        {
            // If no Automat exists for the Objektnummer, this returns false without loading
            // articles, and callers then skip Save.
            Automat = AppCore.DBLayerAT.GetAutomat(_Objektnummer, true);
            if (Automat == null)
                return false;

            Fuellartikel = AppCore.DBLayerFZ.GetFuellartikel(Automat);
            return true;
        }

        public bool Save()
        {
            // Success means the insert returned a non-null value.
            return AppCore.DBLayerFZ.InsertFuellzettel(this) != null;
        }
    }
}
