/*
 * Represents a vending machine record read from a data reader, optionally with its container,
 * filling-article and meter lists loaded through the data layer. Only five columns are required;
 * the rest are read only when the reader exposes them, so queries with narrower column sets can
 * build it too. Basisartikel and KritischenArtikel scan the filling articles first and then the
 * containers. Both return null when neither list is loaded or nothing qualifies. The count
 * properties and index accessors expose the lists item by item, and the counts treat an unloaded
 * list as empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;

namespace zenlera.Vending.Automatenstamm.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Automat : zenlera.Vending.Automatenstamm.Interfaces.IAutomat
    {
        public string Objektnummer { get; }
        public string Kennung { get; }    //VGR-Geraetenr
        public string Bezeichnung { get; }
        public string Kategorie { get; }
        public string Kunde { get; }      //Debitor
        public int Adresse { get; }
        public string Standort { get; }
        public string Seriennummer { get; }
        public string KundeMatchcode { get; }
        public string AdresseMatchcode { get; }
        public string Artikelnummer { get; }
        public string TelemetrieTyp { get; }
        public string TelemetrieKennung { get; }
        public ErfassungFuellartikel ErfassungFuellartikel { get; }
        public FuellartikelSortierung FuellartikelSortierung { get; }
        public string Befueller { get; }
        public int Verkaufstage { get; }
        /// <summary>
        /// Null when the column is absent or holds no value.
        /// </summary>
        public short? FuellrhythmusAlleWochen { get; }
        public short? FuellrhythmusJeTage { get; }
        public List<Fuellartikel> FuellartikelList { get; }
        public List<Behaelter> BehaelterList { get; }
        public List<Zaehler> ZaehlerList { get; }

        public string Kostenstelle { get; }

        /// <summary>
        /// Zero both when the machine has no articles and when the list was never loaded.
        /// </summary>
        public int CountFuellartikel
        {
            get {   if (this.FuellartikelList == null)
                        return 0;
                    else
                        return this.FuellartikelList.Count;
            }
        }

        public int CountBehaelter
        {
            get
            {
                if (this.BehaelterList == null)
                    return 0;
                else
                    return this.BehaelterList.Count;
            }
        }


        /// <summary>
        /// Returns the first base item with positive capacity, searching filling articles before
        /// containers, so a qualifying filling article always wins over any container. For a
        /// Behaelter the capacity is its own stored column; for a Fuellartikel it is the sum of its
        /// selections.
        /// </summary>
        public object Basisartikel
        {
            get
            {
                if (this.FuellartikelList != null)
                {
                    foreach (Fuellartikel f in this.FuellartikelList)
                    {
                        if (f.IstBasis && f.Kapazitaet > 0)
                            return f;
                    }
                }
                if (this.BehaelterList != null)
                {
                    foreach (Behaelter b in this.BehaelterList)
                    {
                        if (b.IstBasis && b.Kapazitaet > 0)
                            return b;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Picks the item that runs empty soonest: the smallest positive LeerNachTage among items
        /// with positive capacity. The comparison is strict, so on a tie the first item found is
        /// kept, and filling articles are scanned before containers. Example: articles at 4 and 2.5
        /// days plus a container at 2.5 days yield the article at 2.5.
        /// </summary>
        public object KritischenArtikel
        {
            get
            {
                // Stays null until the first qualifying item is seen, so that candidate is always
                // taken.
                decimal? min = null;
                object o = null;

                if (this.FuellartikelList != null)
                {
                    foreach (Fuellartikel f in this.FuellartikelList)
                    {
                        if (f.LeerNachTage > 0 && f.Kapazitaet > 0 && (min == null || f.LeerNachTage < min))
                        {
                            min = f.LeerNachTage;
                            o = f;
                        }
                    }
                }
                if (this.BehaelterList != null)
                {
                    foreach (Behaelter b in this.BehaelterList)
                    {
                        if (b.LeerNachTage > 0 && b.Kapazitaet > 0 && (min == null || b.LeerNachTage < min))
                        {
                            min = b.LeerNachTage;
                            o = b;
                        }
                    }
                }

                return o;
            }
        }


        #region Constructors

        public Automat() { }

        /// <summary>
        /// Objektnummer, Objektkennung, Bezeichnung, Kto and Adresse must be present. Every other
        /// column is read only when Contains reports it; otherwise its property keeps its default.
        /// </summary>
        public Automat(IGenericReader _Reader, bool _MitFuellartikel=false, bool _MitZaehler=false)
        {
            this.Objektnummer = _Reader.GetString("Objektnummer");
            this.Kennung = _Reader.GetString("Objektkennung");
            this.Bezeichnung = _Reader.GetString("Bezeichnung");
            this.Kunde = _Reader.GetString("Kto");
            this.Adresse = _Reader.GetInt32("Adresse");
            if(_Reader.Contains("Objektgruppe"))
                this.Kategorie=_Reader.GetString("Objektgruppe");
            if(_Reader.Contains("FuellrhythmusAlleWochen"))
                this.FuellrhythmusAlleWochen = _Reader.GetNullableInt16("FuellrhythmusAlleWochen");
            if(_Reader.Contains("FuellrhythmusJeTage"))
                this.FuellrhythmusJeTage = _Reader.GetNullableInt16("FuellrhythmusJeTage");
            if(_Reader.Contains("Verkaufstage"))
                this.Verkaufstage = _Reader.GetInt16("Verkaufstage");

            if(_Reader.Contains("Standort"))
                this.Standort = _Reader.GetString("Standort");
            if(_Reader.Contains("Seriennummer"))
                this.Seriennummer = _Reader.GetString("Seriennummer");
            if(_Reader.Contains("KundeMatchcode"))
                this.KundeMatchcode = _Reader.GetString("KundeMatchcode");
            if(_Reader.Contains("AdresseMatchcode"))
                this.AdresseMatchcode = _Reader.GetString("AdresseMatchcode");
            if(_Reader.Contains("Befueller"))
                this.Befueller = _Reader.GetString("Befueller");
            if(_Reader.Contains("ErfassungFuellartikel"))
                this.ErfassungFuellartikel = (ErfassungFuellartikel)_Reader.GetInt16("ErfassungFuellartikel");
            if(_Reader.Contains("FuellartikelSortierung"))
                this.FuellartikelSortierung = (FuellartikelSortierung)_Reader.GetInt16("FuellartikelSortierung");
            if(_Reader.Contains("Artikelnummer"))
                this.Artikelnummer = _Reader.GetNullableString("Artikelnummer");
            if(_Reader.Contains("TelemetrieTyp"))
                this.TelemetrieTyp = _Reader.GetNullableString("TelemetrieTyp");
            if(_Reader.Contains("TelemetrieKennung"))
                this.TelemetrieKennung = _Reader.GetNullableString("TelemetrieKennung");
            if (_Reader.Contains("Kostenstelle"))
                this.Kostenstelle = _Reader.GetNullableString("Kostenstelle");

            // The lists are loaded only when requested. Without the flags they stay null: the
            // count properties then report 0, and the index accessors require the lists to be
            // loaded.
            if (_MitFuellartikel)
            {
                this.BehaelterList = AppCore.DBLayerAT.GetFuellartikelBehaelter(this);
                this.FuellartikelList = AppCore.DBLayerAT.GetFuellartikel(this);
            }

            if (_MitZaehler)
                this.ZaehlerList = AppCore.DBLayerAT.GetAutomatZaehler(this);
        }

        #endregion


        #region Methods


        /// <summary>
        /// Indexes the list directly, so it throws if the container list was not loaded or idx is
        /// out of range.
        /// </summary>
        public Behaelter GetBehaelter(int idx)
        {
            return this.BehaelterList[idx];
        }

        /// <summary>
        /// Same as GetBehaelter, but for the filling-article list.
        /// </summary>
        public Fuellartikel GetFuellartikel(int idx)
        {
            return this.FuellartikelList[idx];
        }
        #endregion
    }
}
