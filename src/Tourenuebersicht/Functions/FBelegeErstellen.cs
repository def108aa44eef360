/*
 * Creates the sales documents of the tour planning, called by the ERP through IFBelegeErstellen:
 * invoices for the goods refilled into machines billed by invoice, and cash documents for the
 * money taken from machines billed by cash. Open captures are grouped into one document per group;
 * after saving, the captures (or cash counts) are marked as billed with the document's id and
 * position handles, and the document gets the print marks of the chosen print process. Each group
 * runs in its own transaction, so a failing group leaves the others in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.Tools;
using zenlera.Vending.Core;

namespace zenlera.Vending.Tourenuebersicht.Functions
{
    /// <summary>
    /// ClassInterfaceType.None means COM callers reach this class only through IFBelegeErstellen,
    /// since no class interface is generated for it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class FBelegeErstellen : IFBelegeErstellen
    {
        /// <summary>
        /// Add-in name under which Grundlage looks up every setting this file reads: the document
        /// markers, the cash billing mode and the article numbers of the cash positions.
        /// </summary>
        private const string AddIn = "zenlera.Vending.Fuellzettel";

        /// <summary>
        /// Passes the ERP's client to OLStart.PrepareMandant; the creation methods take no client
        /// parameter and work through Core.AppCore.Mandant and the DB layers instead.
        /// </summary>
        public void Init(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            OLStart.PrepareMandant(_Mandant);
        }

        /// <summary>
        /// Settings come back as strings; callers convert them with ToInt or ToBool and fall back
        /// when that yields null, and BetragPosition treats a blank article as no position.
        /// </summary>
        private static string Grundlage(string _Eigenschaft)
        {
            return Core.AppCore.DBLayerG.GetNetGrundlagenWert(AddIn, _Eigenschaft);
        }

        /// <summary>
        /// Erster und letzter Tag der Periode _Periode: die Tage vom Jahr vor _Belegdatum bis einen Monat danach werden mit der Periodenermittlung des Mandanten geprüft
        /// </summary>
        internal static Tuple<DateTime, DateTime> PeriodeZeitraum(int _Periode, DateTime _Belegdatum)
        {
            // A null von means no matching day has been found yet; bis is overwritten on every
            // match, so it ends as the last matching day, e.g. a month-long period gives its first
            // and last day.
            DateTime? von = null, bis = null;
            // Checks every single day, about 395 GetPeriode calls; days between von and bis are
            // not required to belong to the period.
            for (DateTime tag = _Belegdatum.Date.AddYears(-1); tag <= _Belegdatum.Date.AddMonths(1); tag = tag.AddDays(1))
            {
                if (AppCore.DBLayer.GetPeriode(tag) != _Periode) continue;
                if (von == null) von = tag;
                bis = tag;
            }
            // Thrown before any transaction starts, so a period outside the scanned window creates
            // no document at all.
            if (von == null) throw new Exception($"Die Periode {_Periode} konnte nicht ermittelt werden");
            return Tuple.Create(von.Value, bis.Value);
        }

        public bool AbrechnungsbelegErstellen(DateTime _Belegdatum, int _FuellzettelPeriode, int _Druckprozess, string _KtoVon, string _KtoBis, bool _GruppierungLieferadresse, bool _GruppierungObjektnummer, bool _GruppierungFuellzettel)
        {
            Tuple<DateTime, DateTime> zeitraum = PeriodeZeitraum(_FuellzettelPeriode, _Belegdatum);
            List<Abrechnungsbeleg.Beleg> belege = AppCore.DBLayer.GetOffeneAbrechnungsbelege(_FuellzettelPeriode, _KtoVon, _KtoBis, zeitraum.Item1, zeitraum.Item2);
            string kennzeichen = Grundlage("AbrechnungBelegkennzeichen");

            bool result = true;
            // The account always splits groups; delivery address, object number and fill sheet
            // split them only when their flag is set, otherwise null or 0 puts them together. With
            // only address grouping, two captures of one account at addresses 1 and 2 give two
            // documents.
            foreach (var gruppe in belege.GroupBy(b => new Abrechnungsbeleg.BelegGruppe(b.Kto, _GruppierungLieferadresse ? b.Lieferadresse : (int?)null, _GruppierungObjektnummer ? b.Objektnummer : null, _GruppierungFuellzettel ? b.FuellzettelID : 0).Key))
            {
                // GroupBy never yields an empty group, so index 0 exists; its account, and its
                // address when grouping by address, head the document.
                List<Abrechnungsbeleg.Beleg> belegeDerGruppe = gruppe.ToList();
                try
                {
                    Core.AppCore.Mandant.BeginTransaction();
                    Beleg beleg = FBelegAnlage.Neu(kennzeichen, belegeDerGruppe[0].Kto, _GruppierungLieferadresse ? belegeDerGruppe[0].Lieferadresse : (int?)null, _Belegdatum);
                    foreach (Abrechnungsbeleg.Beleg b in belegeDerGruppe)
                    {
                        FBelegAnlage.TextPosition(beleg, $"Automat {b.Kennung} {b.Bezeichnung}, {b.Standort}, {b.Datum:d}");
                        // Only positions captured on the same calendar day as this capture are
                        // billed under its text line, so a fill sheet spanning several days gives
                        // one block per day.
                        foreach (Abrechnungsbeleg.Positionen p in AppCore.DBLayer.GetErfasstePositionen(b.FuellzettelID).Where(x => x.Datum.Date == b.Datum.Date))
                            FBelegAnlage.ArtikelPosition(beleg, p.Artikelnummer, p.Menge, p.Einzelpreis);
                    }
                    // Speichern throws when validation or saving fails, so the billing marks below
                    // are only written for a saved document.
                    int belID = FBelegAnlage.Speichern(beleg);
                    // Billing marks and print marks are written before the commit, inside the same
                    // transaction as the document, so a rollback discards them together.
                    AppCore.DBLayer.SaveBelIDs(belegeDerGruppe, belID);
                    AppCore.DBLayer.DruckKennzeichenSetzen(belID, _Druckprozess, _Belegdatum, Core.AppCore.Mandant.Benutzer.Name);
                    Core.AppCore.Mandant.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // The loop goes on with the next group; once any group fails, result stays
                    // false for the whole run.
                    Core.AppCore.Mandant.RollbackTransaction();
                    result = false;
                    ExMessageBox.Show(ex, "Abrechnungsbeleg erstellen", $"Der Beleg für {belegeDerGruppe[0].Kto} konnte nicht erstellt werden.");
                }
            }
            return result;
        }

        /// <summary>
        /// Gruppenschlüssel der Bargeldbelege: Konto, optional Lieferadresse und Periode der Erfassung
        /// </summary>
        internal static string BargeldGruppe(Geldzaehlung.Beleg _Beleg, bool _GruppierungPeriode, bool _GruppierungLieferadresse)
        {
            // Builds the key as "account.address.period" with 0 for parts that are switched off,
            // e.g. account 10001, address 3, no period grouping gives "10001.3.0"; GetPeriode is
            // called once per count when period grouping is on.
            return string.Format("{0}.{1}.{2}", _Beleg.Kto, _GruppierungLieferadresse ? _Beleg.Adresse : 0, _GruppierungPeriode ? AppCore.DBLayer.GetPeriode(_Beleg.Erfassung) : 0);
        }

        public bool BargeldbelegeErstellen(DateTime _Belegdatum, int _Druckprozess, bool _GruppierungPeriode, bool _GruppierungLieferadresse, DateTime _DatumVon, DateTime _DatumBis, int _ProtokollTyp = 0, bool _ShowDialog = true)
        {
            // Runs for the same date range before the open counts are read.
            AppCore.DBLayer.RecalcDynamischeBargeldAufteilung(_DatumVon, _DatumBis);

            // A missing or non-numeric setting gives Undefiniert; every value except
            // Geldzaehlmaschine reads control counts and passes the mode on, together with the
            // three deposit settings.
            DBLayer.AbrechnungUeberEnum art = (DBLayer.AbrechnungUeberEnum)(Grundlage("BargeldAbrechnungUeber").ToInt() ?? (int)DBLayer.AbrechnungUeberEnum.Undefiniert);
            List<Geldzaehlung.Beleg> belege = art == DBLayer.AbrechnungUeberEnum.Geldzaehlmaschine
                ? AppCore.DBLayer.GetOffeneGeldzaehlBelege(_DatumVon, _DatumBis)
                : AppCore.DBLayer.GetOffeneKontrollzaehlungen(_DatumVon, _DatumBis, art,
                    Grundlage("EinlageWechselgeldAusBargeld").ToBool() ?? false, Grundlage("EinlageTestgeldAusBargeld").ToBool() ?? false, Grundlage("EinlagePfandgeldAusBargeld").ToBool() ?? false);

            string kennzeichen = Grundlage("BargeldBelegkennzeichen");
            // A protocol type of 0 means no protocol: nothing is cleared here and failures are not
            // written below.
            if (_ProtokollTyp != 0) Core.AppCore.DBLayerG.ClearProtocol(_ProtokollTyp);

            // Materialised so gruppen.Count gives the total for the summary and the return value.
            var gruppen = belege.GroupBy(b => BargeldGruppe(b, _GruppierungPeriode, _GruppierungLieferadresse)).ToList();
            int erstellt = 0;
            foreach (var gruppe in gruppen)
            {
                List<Geldzaehlung.Beleg> belegeDerGruppe = gruppe.ToList();
                try
                {
                    Core.AppCore.Mandant.BeginTransaction();
                    Beleg beleg = FBelegAnlage.Neu(kennzeichen, belegeDerGruppe[0].Kto, _GruppierungLieferadresse ? belegeDerGruppe[0].Adresse : (int?)null, _Belegdatum);
                    foreach (Geldzaehlung.Beleg b in belegeDerGruppe)
                        BargeldPositionen(beleg, b);
                    int belID = FBelegAnlage.Speichern(beleg);

                    // Counts from fill sheets are linked through the document id; the rest through
                    // the position handles BargeldPositionen stored on each count.
                    List<Geldzaehlung.Beleg> ausFuellzettel = belegeDerGruppe.Where(x => x.Datenquelle == "Füllzettel").ToList();
                    AppCore.DBLayer.SaveErfassungBelPosIDs(belID, ausFuellzettel);
                    AppCore.DBLayer.SaveBelPosIDs(belegeDerGruppe.Except(ausFuellzettel).ToList());
                    AppCore.DBLayer.DruckKennzeichenSetzen(belID, _Druckprozess, _Belegdatum, Core.AppCore.Mandant.Benutzer.Name);
                    Core.AppCore.Mandant.CommitTransaction();
                    // Counted only after the commit, so erstellt is the number of documents
                    // actually kept.
                    erstellt++;
                }
                catch (Exception ex)
                {
                    Core.AppCore.Mandant.RollbackTransaction();
                    if (_ProtokollTyp != 0)
                    {
                        CommandParameterList reportParams = new CommandParameterList();
                        reportParams.Add("Text1", typeof(string), belegeDerGruppe[0].Kto);
                        reportParams.Add("Text8", typeof(string), ex.Message);
                        reportParams.Add("FehlerText", typeof(string), ex.ToString());
                        Core.AppCore.DBLayerG.WriteProtocol(_ProtokollTyp, reportParams);
                    }
                    // With _ShowDialog false a failure is reported only in the protocol, or not at
                    // all when _ProtokollTyp is 0.
                    if (_ShowDialog) ExMessageBox.Show(ex, "Bargeldbeleg erstellen", $"Der Beleg für {belegeDerGruppe[0].Kto} konnte nicht erstellt werden.");
                }
            }
            if (_ShowDialog) Zusammenfassung($"Es wurden {erstellt} von {gruppen.Count} Belegen erstellt.");
            // True only if every group got a document; with no open counts, 0 of 0 also returns
            // true.
            return erstellt == gruppen.Count;
        }

        /// <summary>
        /// Bargeldpositionen eines Zählbelegs: SummeGesamt und (wenn aus dem Bargeld eingelegt) Wechsel-, Test- und Pfandgeld,
        /// je nach Steuerklasse 1 und 2 anteilig aufgeteilt. Der Anteil der Steuerklasse 0 kommt jeweils in eine eigene Position ohne Verweis.
        /// </summary>
        internal static void BargeldPositionen(Beleg _Beleg, Geldzaehlung.Beleg _Zaehlung)
        {
            // Each sum is split by the three shares, e.g. SummeGesamt 100 with shares 0.6, 0.3 and
            // 0.1 gives positions of 60, 30 and 10; the SC1 and SC2 handles are kept for the
            // billing marks and stay null when no position was made.
            _Zaehlung.BelPosASC1 = BetragPosition(_Beleg, "BargeldArtikelSC1", _Zaehlung.SummeGesamt * _Zaehlung.AnteilSC1);
            _Zaehlung.BelPosASC2 = BetragPosition(_Beleg, "BargeldArtikelSC2", _Zaehlung.SummeGesamt * _Zaehlung.AnteilSC2);
            BetragPosition(_Beleg, "BargeldArtikelSC0", _Zaehlung.SummeGesamt * _Zaehlung.AnteilSC0);
            // Change, test and deposit money are billed only when the count flags them as taken
            // from cash and the sum has a value.
            if (_Zaehlung.IsWechselgeldAusBargeld && _Zaehlung.SummeWechselgeld.HasValue)
            {
                _Zaehlung.BelPosWSC1 = BetragPosition(_Beleg, "WechselgeldArtikelSC1", _Zaehlung.SummeWechselgeld.Value * _Zaehlung.AnteilSC1);
                _Zaehlung.BelPosWSC2 = BetragPosition(_Beleg, "WechselgeldArtikelSC2", _Zaehlung.SummeWechselgeld.Value * _Zaehlung.AnteilSC2);
                BetragPosition(_Beleg, "WechselgeldArtikelSC0", _Zaehlung.SummeWechselgeld.Value * _Zaehlung.AnteilSC0);
            }
            if (_Zaehlung.IsTestgeldAusBargeld && _Zaehlung.SummeTestgeld.HasValue)
            {
                _Zaehlung.BelPosTSC1 = BetragPosition(_Beleg, "TestgeldArtikelSC1", _Zaehlung.SummeTestgeld.Value * _Zaehlung.AnteilSC1);
                _Zaehlung.BelPosTSC2 = BetragPosition(_Beleg, "TestgeldArtikelSC2", _Zaehlung.SummeTestgeld.Value * _Zaehlung.AnteilSC2);
                BetragPosition(_Beleg, "TestgeldArtikelSC0", _Zaehlung.SummeTestgeld.Value * _Zaehlung.AnteilSC0);
            }
            if (_Zaehlung.IsPfandgeldAusBargeld && _Zaehlung.SummePfandgeld.HasValue)
            {
                _Zaehlung.BelPosPSC1 = BetragPosition(_Beleg, "PfandgeldArtikelSC1", _Zaehlung.SummePfandgeld.Value * _Zaehlung.AnteilSC1);
                _Zaehlung.BelPosPSC2 = BetragPosition(_Beleg, "PfandgeldArtikelSC2", _Zaehlung.SummePfandgeld.Value * _Zaehlung.AnteilSC2);
                BetragPosition(_Beleg, "PfandgeldArtikelSC0", _Zaehlung.SummePfandgeld.Value * _Zaehlung.AnteilSC0);
            }
        }

        /// <summary>
        /// Position über einen Betrag (Menge 1) mit dem Artikel der Grundlage _ArtikelGrundlage; keine Position für 0 oder ohne Artikel
        /// </summary>
        private static BelegPosition BetragPosition(Beleg _Beleg, string _ArtikelGrundlage, decimal _Betrag)
        {
            string artikel = Grundlage(_ArtikelGrundlage);
            // Returns null for a zero amount or a blank article setting, so the matching handle on
            // the count stays null.
            if (_Betrag == 0 || string.IsNullOrWhiteSpace(artikel)) return null;
            // Rounded per position with Math.Round's default to-even rule, so 0.125 becomes 0.12,
            // and 100 split into thirds gives 33.33 three times, 99.99 in total.
            return FBelegAnlage.ArtikelPosition(_Beleg, artikel, 1, Math.Round(_Betrag, 2));
        }

        private static void Zusammenfassung(string _Text)
        {
            // WPF message box, shown only when BargeldbelegeErstellen runs with dialogs on.
            System.Windows.MessageBox.Show(_Text, "Bargeldbelege erstellen", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }
    }

    /// <summary>
    /// Alle Aufrufe der Belegerzeugung des Hosts an einer Stelle
    /// </summary>
    internal static class FBelegAnlage
    {
        public static Beleg Neu(string _Kennzeichen, string _Kto, int? _Lieferadresse, DateTime _Belegdatum)
        {
            // Only the header is set here; positions are added by ArtikelPosition and
            // TextPosition, and nothing is written until Speichern.
            Beleg beleg = new Beleg(Core.AppCore.Mandant);
            beleg.Kennzeichen = _Kennzeichen;
            beleg.A0Konto = _Kto;
            if (_Lieferadresse.HasValue) beleg.A1AdressNummer = _Lieferadresse.Value;
            beleg.Belegdatum = _Belegdatum;
            return beleg;
        }

        public static BelegPosition ArtikelPosition(Beleg _Beleg, string _Artikelnummer, decimal _Menge, decimal? _Einzelpreis)
        {
            BelegPosition pos = new BelegPosition(_Beleg);
            pos.Positionstyp = Positionstyp.Artikel;
            pos.SetArtikel(_Artikelnummer, 0);
            pos.Menge = _Menge;
            // With a null price the position keeps whatever price it holds after SetArtikel;
            // capture positions may pass null, cash positions always pass an amount.
            if (_Einzelpreis.HasValue) pos.Einzelpreis = _Einzelpreis.Value;
            _Beleg.Positionen.Add(pos);
            return pos;
        }

        public static BelegPosition TextPosition(Beleg _Beleg, string _Text)
        {
            BelegPosition pos = new BelegPosition(_Beleg);
            pos.Positionstyp = Positionstyp.Text;
            pos.Langtext = _Text;
            _Beleg.Positionen.Add(pos);
            return pos;
        }

        public static int Speichern(Beleg _Beleg)
        {
            // Renumbering, calculation and validation run before saving, so validation errors
            // surface as one exception with their summary and Save is never reached; the returned
            // Handle is the id the billing marks use.
            _Beleg.Renumber();
            _Beleg.Calculate(true);
            _Beleg.Validate(true);
            if (_Beleg.Errors.Count > 0) throw new Exception(_Beleg.Errors.GetDescriptionSummary());
            if (!_Beleg.Save(false)) throw new Exception("Der Beleg konnte nicht gespeichert werden");
            return _Beleg.Handle;
        }
    }
}
