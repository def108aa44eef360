/*
 * Turns meter readings into sales documents. Abrechnen groups the machines that have readings and
 * builds one document per group, each in its own transaction: a heading per machine, up to three
 * article positions per reading through NeueArtikelPosition, and optionally a subtotal. After Save
 * it writes the position handles back to the readings. A failing group is rolled back and logged
 * while the other groups still run.
 */
#region Using Directives

using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.Tools;
using zenlera.Vending.Abrechnung.Models;
using zenlera.Vending.Core;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace zenlera.Vending.Abrechnung
{
    /// <summary>
    /// Rechnet die noch nicht abgerechneten Zählerstände der Automaten in VK-Belege ab
    /// </summary>
    public class Zaehlerstandsabrechnung
    {
        public enum Zusammenfassung { ProAutomat = 0, ProLieferadresse = 1, ProRechnungsempfaenger = 2 }

        #region Constructors

        public Zaehlerstandsabrechnung() { }

        #endregion

        #region Zaehlerstandsabrechnung Members

        public string KundeVon { get; set; }
        public string KundeBis { get; set; }
        public int? AdresseVon { get; set; }
        public int? AdresseBis { get; set; }
        public string ObjektnummerVon { get; set; }
        public string ObjektnummerBis { get; set; }
        public DateTime Belegdatum { get; set; }
        public DateTime? Datum { get; set; }
        public int? StapeldruckDruckprozess { get; set; }
        public bool ZwischensummenBilden { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Erstellt je Gruppe einen VK-Beleg mit den Positionen Zuschuss, Rückvergütung und Sonstiges je Zählerstand
        /// </summary>
        /// <returns>true, wenn alle Belege erstellt wurden</returns>
        public bool Abrechnen(Zusammenfassung _Zusammenfassung, int _ProtokollTyp, bool _Stapeldruck)
        {
            // The protocol of this type is cleared first, so afterwards it holds only the errors
            // of this run.
            AppCore.DBLayerG.ClearProtocol(_ProtokollTyp);

            Grundlagen grundlagen = new Grundlagen("zenlera.Vending.Abrechnung");
            string belegkennzeichen = grundlagen.GetString("Belegkennzeichen");
            string artikelZuschuss = grundlagen.GetString("ArtikelZuschuss");
            string artikelRueckverguetung = grundlagen.GetString("ArtikelRueckverguetung");
            string artikelSonstiges = grundlagen.GetString("ArtikelSonstiges");

            // Machines without readings are dropped. The anonymous key compares by value. Adresse
            // is null for ProRechnungsempfaenger, and Objektnummer is null unless ProAutomat. So
            // ProAutomat groups by recipient, address and object number, ProLieferadresse by
            // recipient and address, and ProRechnungsempfaenger by recipient alone.
            var gruppen = AppCore.DBLayerAT.GetAbrechnungAutomaten(this)
                .Where(x => x.Zaehlerstaende.Count > 0)
                .GroupBy(x => new
                {
                    x.Rechnungsempfaenger,
                    Adresse = _Zusammenfassung == Zusammenfassung.ProRechnungsempfaenger ? (int?)null : x.Adresse,
                    Objektnummer = _Zusammenfassung == Zusammenfassung.ProAutomat ? x.Objektnummer : null
                });

            // Stays true only if every group is saved; with no groups at all the method returns
            // true.
            bool alleErstellt = true;
            foreach (var gruppe in gruppen)
            {
                try
                {
                    // Everything for one group is committed or rolled back together, including the
                    // written-back IDs and the batch print entry.
                    AppCore.Mandant.BeginTransaction();

                    Beleg beleg = new Beleg(AppCore.Mandant);
                    beleg.Kennzeichen = belegkennzeichen;
                    beleg.Belegdatum = Belegdatum;
                    beleg.A0Konto = gruppe.Key.Rechnungsempfaenger;
                    if (gruppe.Key.Adresse.HasValue) beleg.A1AdressNummer = gruppe.Key.Adresse.Value;
                    // The price flag comes from the first machine of the group only: -1 when it is
                    // gross, else 0.
                    beleg.Preiskennzeichen = (short)(gruppe.First().IstBrutto ? -1 : 0);

                    var positionen = new List<Tuple<Zaehlerstand, BelegPosition, BelegPosition, BelegPosition>>();
                    foreach (Automat automat in gruppe)
                    {
                        NeuePosition(beleg, Positionstyp.Überschrift, automat.Objektnummer + " " + automat.Kennung + " " + automat.Bezeichnung);
                        foreach (Zaehlerstand zs in automat.Zaehlerstaende)
                        {
                            // Each price is the absolute amount if set, else Einzelpreis times the
                            // percentage divided by 100, e.g. 2.00 × 25 / 100 = 0.50. If both are
                            // null the result is null and no position is added.
                            positionen.Add(Tuple.Create(zs,
                                NeueArtikelPosition(beleg, zs, artikelZuschuss, zs.Zuschuss ?? zs.Einzelpreis * zs.ZuschussProzent / 100),
                                NeueArtikelPosition(beleg, zs, artikelRueckverguetung, zs.Rueckverguetung ?? zs.Einzelpreis * zs.RueckverguetungProzent / 100),
                                NeueArtikelPosition(beleg, zs, artikelSonstiges, zs.Sonstiges ?? zs.Einzelpreis * zs.SonstigesProzent / 100)));
                        }
                        if (ZwischensummenBilden) NeuePosition(beleg, Positionstyp.Zwischensumme, null);
                    }

                    beleg.Renumber();
                    beleg.Calculate(true);
                    beleg.Validate(true);
                    // Validation errors and a failed Save both throw, so the catch block rolls
                    // back the whole group.
                    if (beleg.Errors.Count > 0) throw new Exception(beleg.Errors.GetDescriptionSummary());
                    if (!beleg.Save(false)) throw new Exception(beleg.Errors.GetDescriptionSummary());

                    // Runs after Save and inside the same transaction, so a failure here also
                    // undoes the saved document.
                    foreach (var p in positionen)
                    {
                        p.Item1.BelPosIDZuschuss = p.Item2?.Handle;
                        p.Item1.BelPosIDRueckverguetung = p.Item3?.Handle;
                        p.Item1.BelPosIDSonstiges = p.Item4?.Handle;
                        AppCore.DBLayerAT.SetZaehlerstandBelPosIDs(p.Item1);
                    }

                    if (_Stapeldruck && StapeldruckDruckprozess.HasValue)
                        BelegTools.SetBelegStapeldruck(AppCore.Mandant, beleg, StapeldruckDruckprozess.Value);

                    AppCore.Mandant.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // The protocol entry is written after the rollback, so it survives. Text1
                    // names the recipient and the first machine's object number.
                    AppCore.Mandant.RollbackTransaction();
                    alleErstellt = false;

                    CommandParameterList reportParams = new CommandParameterList();
                    reportParams.Add("Text1", typeof(string), gruppe.Key.Rechnungsempfaenger + "/" + gruppe.First().Objektnummer);
                    reportParams.Add("Text8", typeof(string), ex.Message);
                    reportParams.Add("FehlerText", typeof(string), ex.ToString());
                    AppCore.DBLayerG.WriteProtocol(_ProtokollTyp, reportParams);
                }
            }

            return alleErstellt;
        }

        private static BelegPosition NeuePosition(Beleg _Beleg, Positionstyp _Positionstyp, string _Text)
        {
            BelegPosition pos = new BelegPosition(_Beleg);
            pos.Positionstyp = _Positionstyp;
            pos.Langtext = _Text;
            _Beleg.Positionen.Add(pos);
            return pos;
        }

        private static BelegPosition NeueArtikelPosition(Beleg _Beleg, Zaehlerstand _Zaehlerstand, string _Artikelnummer, decimal? _Einzelpreis)
        {
            // A null price adds no position, and the caller then stores a null ID for that kind.
            if (!_Einzelpreis.HasValue) return null;

            BelegPosition pos = NeuePosition(_Beleg, Positionstyp.Artikel, null);
            pos.SetArtikel(_Artikelnummer, 0);
            // Three-line text: description, date range and counter range. A missing previous date
            // or reading prints as empty.
            pos.Langtext = $"{_Zaehlerstand.Bezeichnung1}\n{_Zaehlerstand.DatumLetzterStand:dd.MM.yyyy} - {_Zaehlerstand.Datum:dd.MM.yyyy}\n{_Zaehlerstand.LetzterStand} - {_Zaehlerstand.Stand}";
            pos.Menge = _Zaehlerstand.Menge;
            pos.Einzelpreis = _Einzelpreis.Value;
            pos.Steuerklasse = _Zaehlerstand.Steuerklasse;
            return pos;
        }

        #endregion
    }
}
