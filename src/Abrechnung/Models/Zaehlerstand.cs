/*
 * Holds one meter reading of a machine, filled column by column from a reader, together with the
 * prices and surcharges used to bill it. Menge derives the quantity to bill. The three BelPosID
 * properties are written back after billing.
 */
#region Using Directives

using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using System;

#endregion

namespace zenlera.Vending.Abrechnung.Models
{
    public class Zaehlerstand
    {
        #region Constructors

        public Zaehlerstand() { }

        public Zaehlerstand(IGenericReader _Reader)
        {
            ID = _Reader.GetInt32("ID");
            ZaehlerID = _Reader.GetInt32("ZaehlerID");
            // ZaehlerVersion goes through ToInt, and a null result becomes 0.
            ZaehlerVersion = _Reader.GetValue("ZaehlerVersion").ToInt().GetValueOrDefault(0);
            Datum = _Reader.GetDateTime("Datum");
            Stand = _Reader.GetDecimal("Stand");
            AnzahlTest = _Reader.GetNullableDecimal("AnzahlTest");
            LetzterStand = _Reader.GetNullableDecimal("LetzterStand");
            DatumLetzterStand = _Reader.GetNullableDateTime("DatumLetzterStand");
            Einzelpreis = _Reader.GetNullableDecimal("Einzelpreis");
            Zuschuss = _Reader.GetNullableDecimal("Zuschuss");
            ZuschussProzent = _Reader.GetNullableDecimal("ZuschussProzent");
            Rueckverguetung = _Reader.GetNullableDecimal("Rueckverguetung");
            RueckverguetungProzent = _Reader.GetNullableDecimal("RueckverguetungProzent");
            Sonstiges = _Reader.GetNullableDecimal("Sonstiges");
            SonstigesProzent = _Reader.GetNullableDecimal("SonstigesProzent");
            Steuerklasse = _Reader.GetInt16("Steuerklasse");
            NKS = _Reader.GetInt16("NKS");
            Bezeichnung1 = _Reader.GetString("Bezeichnung1");
        }

        #endregion

        #region Zaehlerstand Members

        public int ID { get; set; }
        public int ZaehlerID { get; set; }
        public int ZaehlerVersion { get; set; }
        public DateTime Datum { get; set; }
        public decimal Stand { get; set; }
        public decimal? AnzahlTest { get; set; }
        /// <summary>
        /// Without a previous reading Menge is 0; otherwise Menge is Stand minus LetzterStand minus
        /// AnzahlTest (null counts as 0), e.g. 1250 − 1200 − 3 = 47.
        /// </summary>
        public decimal? LetzterStand { get; set; }
        public DateTime? DatumLetzterStand { get; set; }
        public decimal? Einzelpreis { get; set; }
        public decimal? Zuschuss { get; set; }
        public decimal? ZuschussProzent { get; set; }
        public decimal? Rueckverguetung { get; set; }
        public decimal? RueckverguetungProzent { get; set; }
        public decimal? Sonstiges { get; set; }
        public decimal? SonstigesProzent { get; set; }
        public short Steuerklasse { get; set; }
        /// <summary>
        /// NKS is the number of decimals Menge rounds to; Math.Round accepts only 0 to 28 and
        /// rounds a midpoint to even, so with NKS 0 a difference of 2.5 gives 2.
        /// </summary>
        public short NKS { get; set; }
        public string Bezeichnung1 { get; set; }

        /// <summary>
        /// Abzurechnende Menge: Differenz zum letzten Stand abzüglich der Testverkäufe
        /// </summary>
        public decimal Menge => LetzterStand == null ? 0 : Math.Round(Stand - LetzterStand.Value - (AnzahlTest ?? 0), NKS);

        /// <summary>
        /// Set by Zaehlerstandsabrechnung.Abrechnen after the document is saved to the handle of
        /// the matching position, or to null where no position was created because its price was
        /// null.
        /// </summary>
        public int? BelPosIDZuschuss { get; set; }
        public int? BelPosIDRueckverguetung { get; set; }
        public int? BelPosIDSonstiges { get; set; }

        #endregion
    }
}
