/*
 * Describes one article filled into a vending machine, built from a reader row plus two further
 * lookups: its selection slots from the data layer and its average monthly consumption from Tools.
 * Capacity is the sum of the selections. Daily consumption is derived from the monthly figure and
 * the parent machine's selling days, and LeerNachTage divides capacity by it to estimate the days
 * until empty. VorschlagMengeNeu starts equal to the loaded suggestion and is the only value open
 * to outside change.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using zenlera.Vending.Automatenstamm.Interfaces;

namespace zenlera.Vending.Automatenstamm.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Fuellartikel : IFuellartikel
    {
        public Automat Parent { get; private set; }
        public string Objektnummer { get; private set; }
        public string Artikelnummer { get; private set; }
        public string Bezeichnung1 { get; private set; }
        public string Bezeichnung2 { get; private set; }
        public string Matchcode { get; private set; }
        public string BME { get; private set; }
        public string VKME { get; private set; }
        public int NksBME { get; private set; }
        public int NksVKME { get; private set; }
        public decimal UmrechnungVKME { get; private set; }
        public bool IstBasis { get; private set; }
        public List<Anwahl> Anwahl { get; private set; }
        public int CountAnwahl
        {
            get
            {
                if (this.Anwahl == null)
                    return 0;
                else
                    return this.Anwahl.Count;
            }
        }
        /// <summary>
        /// CountAnwahl treats a null list as zero, but this accessor indexes directly, so idx must
        /// be within range.
        /// </summary>
        public Anwahl GetAnwahl(int idx)
        {
            return this.Anwahl[idx];
        }

        /// <summary>
        /// Zero daily consumption is replaced by 1, so the result then equals the capacity.
        /// Example: capacity 40 at 20 per day gives 2 days.
        /// </summary>
        public decimal LeerNachTage
        {
            get
            {
                return this.Kapazitaet / (this.VerbrauchProTag == 0 ? 1 : this.VerbrauchProTag);
            }
        }

        public decimal VorschlagMengeAlt { get; private set; }
        public decimal VorschlagMengeNeu { get; set; }
        public bool HatRezeptur { get; private set; }
        public decimal VerbrauchProMonat { get; private set; }

        public decimal? Preis1 { get; private set; }
        public decimal? Preis2 { get; private set; }
        //VGR-Anzahl
        public decimal VerbrauchProTag
        {
            // Needs Parent to be set. Machines selling on 7 days divide the monthly figure by 30;
            // all others divide by 21. Example: 630 per month gives 21 per day at 7 selling days
            // and 30 per day otherwise.
            get
            {
                if (this.Parent.Verkaufstage == 7) // alle Tage
                    return this.VerbrauchProMonat / 30;
                else
                    return this.VerbrauchProMonat / 21;
            }
        }


        /// <summary>
        /// Sums Kapazitaet over every selection. An article without selections therefore has
        /// capacity 0 and is skipped by Automat's base and critical-article searches.
        /// </summary>
        public decimal Kapazitaet
        {
            get
            {
                decimal c = 0;
                foreach (Anwahl a in this.Anwahl)
                {
                    c += a.Kapazitaet;
                }

                return c;
            }
        }


        #region Constructors

        public Fuellartikel() { }

        /// <summary>
        /// Parent is optional here, but VerbrauchProTag, and through it LeerNachTage, reads its
        /// Verkaufstage.
        /// </summary>
        public Fuellartikel(IGenericReader _Reader, Automat _Parent = null)
        {
            this.Parent = _Parent;
            this.Objektnummer = _Reader.GetString("Objektnummer");
            this.Artikelnummer = _Reader.GetString("Artikelnummer");
            this.Bezeichnung1 = _Reader.GetString("Bezeichnung1");
            this.Bezeichnung2 = _Reader.GetString("Bezeichnung2");
            this.Matchcode = _Reader.GetString("Matchcode");
            this.BME = _Reader.GetString("Basismengeneinheit");
            this.NksBME = (int)_Reader.GetInt16("DezimalstellenBasis");
            this.VKME = _Reader.GetString("Verkaufsmengeneinheit");
            this.NksVKME = (int)_Reader.GetInt16("DezimalstellenVK");
            this.UmrechnungVKME = _Reader.GetDecimal("UmrechnungsfaktorVK");
            this.IstBasis = _Reader.GetBoolean("Basis");
            this.HatRezeptur = _Reader.GetBoolean("HatRezeptur");
            this.VorschlagMengeAlt = _Reader.GetDecimal("VorschlagMenge");
            // The new suggestion starts equal to the loaded one, so the two differ only after
            // VorschlagMengeNeu is changed.
            this.VorschlagMengeNeu = this.VorschlagMengeAlt;
            this.Preis1 = _Reader.GetNullableDecimal("Preis1");
            this.Preis2 = _Reader.GetNullableDecimal("Preis2");
            this.Anwahl = AppCore.DBLayerAT.GetFuellartikelAnwahl(this.Objektnummer, this.Artikelnummer);
            Tools tools = new Tools();
            // A missing consumption value becomes 0, which makes LeerNachTage fall back to the
            // capacity.
            this.VerbrauchProMonat = tools.GetAutomatArtikelVerbrauch(this.Objektnummer, this.Artikelnummer, ArtikelVerbrauchZeitraum.DurchschnittProMonat).GetValueOrDefault(0);
        }

        #endregion


        

    }
}
