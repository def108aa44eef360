/*
 * Extends the master-data vending machine with billing data for one object. The constructor passes
 * the reader to the base class, then reads a gross-price flag and an invoice recipient from the
 * same row. It then queries the meter readings that still need billing and stores them in
 * Zaehlerstaende. Each reading comes with the next lower reading of the same meter version, and
 * with the price, subsidy, refund and other charges of that meter on this object. If _Datum is
 * given, only readings taken before the following day are loaded.
 */
#region Using Directives

using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;

#endregion

namespace zenlera.Vending.Abrechnung.Models
{
    public class Automat : zenlera.Vending.Automatenstamm.Models.Automat
    {
        #region Constructors

        public Automat(
            IGenericReader _Reader,
            DateTime? _Datum) : base(_Reader, false, false)
        {
            // The flag is true only when the column holds -1. Any other value, including 0, means
            // net.
            IstBrutto = _Reader.GetInt16("PreiskennzeichenZaehlerAbrechnung") == (short)-1;
            Rechnungsempfaenger = _Reader.GetString("Rechnungsempfaenger");
            IGenericCommand _iCmd = AppCore.Mandant.CreateCommand(null, false);
            // The OUTER APPLY picks the highest reading below the current one within the same
            // meter version, so each row carries its predecessor. Readings that already have a
            // subsidy, refund or other document position are excluded. The final condition drops
            // the lowest reading of each meter version, which is its starting point. Meters with
            // no tax class are skipped by the join. The date filter compares against the day after
            // @Datum, so readings later on the @Datum day still qualify.
            _iCmd.CommandText = @"SELECT zs.ID, zs.ZaehlerID, zs.ZaehlerVersion, zs.Datum, zs.Stand, zs.AnzahlTest, tmp.LetzterStand, tmp.DatumLetzterStand, oz.Einzelpreis,
	                                        oz.Zuschuss, oz.ZuschussProzent, oz.Rueckverguetung, oz.RueckverguetungProzent, oz.Sonstiges, oz.SonstigesProzent, z.Steuerklasse, z.NKS, z.Bezeichnung1
                                        FROM netSMObjekteZaehlerStaende zs
	                                        JOIN netSMObjekteZaehler oz ON oz.Objektnummer=zs.Objektnummer AND oz.ZaehlerID=zs.ZaehlerID AND oz.Mandant=zs.Mandant
                                            JOIN netSMZaehler z ON z.ZaehlerID=zs.ZaehlerID AND z.Steuerklasse IS NOT NULL
	                                        OUTER APPLY (
		                                        SELECT TOP(1) Stand AS LetzterStand, Datum AS DatumLetzterStand
		                                        FROM netSMObjekteZaehlerStaende
		                                        WHERE Objektnummer=zs.Objektnummer AND Mandant=zs.Mandant AND ZaehlerID=zs.ZaehlerID AND ZaehlerVersion=zs.ZaehlerVersion AND Stand < zs.Stand
		                                        ORDER BY ZaehlerVersion DESC, Stand DESC
	                                        ) tmp
                                        WHERE zs.Objektnummer=@Objektnummer AND zs.Mandant=@Mandant " + (_Datum.HasValue ? "AND zs.Datum < DATEADD(DAY, 1, @Datum)" : "") + @"
                                            AND zs.BelPosIDZuschuss IS NULL AND zs.BelPosIDRueckverguetung IS NULL AND zs.BelPosIDSonstiges IS NULL
                                            AND zs.ID!=(SELECT TOP(1) ID FROM netSMObjekteZaehlerStaende WHERE Objektnummer=zs.Objektnummer AND Mandant=zs.Mandant AND ZaehlerID=zs.ZaehlerID AND ZaehlerVersion=zs.ZaehlerVersion ORDER BY Stand)";
            // Objektnummer is set by the base constructor, which runs before this body. That is
            // why it can be used here.
            _iCmd.AppendInParameter("Objektnummer", typeof(string), Objektnummer);
            // The parameter is always added, even when _Datum is null and the SQL text does not
            // use it.
            _iCmd.AppendInParameter("Datum", typeof(DateTime), _Datum);
            _iCmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            Zaehlerstaende = new List<Zaehlerstand>();
            // The reader is disposed after the loop. Each row becomes one Zaehlerstand, in the
            // order the query returns.
            using (IGenericReader _iReader = _iCmd.ExecuteReader())
                while (_iReader.Read())
                    Zaehlerstaende.Add(new Zaehlerstand(_iReader));
        }

        #endregion

        #region Automat  Members

        public bool IstBrutto { get; }

        public string Rechnungsempfaenger { get; }

        public List<Zaehlerstand> Zaehlerstaende { get; }

        #endregion
    }
}
