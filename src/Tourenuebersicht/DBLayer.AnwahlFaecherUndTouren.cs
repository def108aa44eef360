/*
 * Database access for Fuellzettel entries, tours and the Fuellzettel search, all run on the
 * Mandant's main generic connection. Saving an entry is one transaction: the Erfassung header is
 * updated or inserted (and a new ID is read back), the Anwahl rows are rewritten from the view
 * model, and the stock booking runs before the commit, so any failure undoes all of it. Reading an
 * entry merges the Fuellzettel's article rows with the recorded quantities and any freely added
 * rows. Tour queries list active tours or create a per-employee Sondertour, and the search builds
 * its WHERE clause from the chosen filter kind and flags.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Threading;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Models;
using zenlera.Vending.Fuellzettel.Functions;

namespace zenlera.Vending.Tourenuebersicht
{
    public partial class DBLayer
    {

        /* Fuellzettel-Erfassung */
        #region Fuellzettel-Erfassung-Anwahlen

        public void SaveAnwahlFaecherErfassung(ViewModels.vmFuellzettelErfassungV _VmFuellzettelErfassungV)
        {
            // Everything from BeginTransaction to the commit shares one transaction. The catch
            // rolls it back and rethrows with throw;, so the caller gets the original exception.
            try
            {
                // Nothing is saved, and no transaction is opened, when there is no entry or its
                // FuellzettelID is null or not positive.
                if (_VmFuellzettelErfassungV?.ToureintragFuellzettelErfassung == null || _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.FuellzettelID.GetValueOrDefault(0) <= 0) return;
                Mandant.MainDevice.GenericConnection.BeginTransaction();

                IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
                // A positive ErfassungID means the header row already exists, so it is updated and
                // its Anwahl rows are dropped. Otherwise the tour day is linked and a new header
                // is inserted.
                if(_VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.ErfassungID.GetValueOrDefault(0) > 0)
                {
                    /* Satz speichern */
                    cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
                    // Only amounts, counts and the change stamp are updated; FuellzettelID, Tour,
                    // Datum and the Jeton values keep what the insert wrote.
                    cmd.CommandText = "UPDATE netObjektTourenplanungFuellzettelErfassung SET AnzahlJeton01=@AnzahlJeton01, AnzahlJeton02=@AnzahlJeton02, Wechselgeld=@Wechselgeld, WechselgeldAusBargeld=@WechselgeldAusBargeld, Testgeld=@Testgeld, TestgeldAusBargeld=@TestgeldAusBargeld, Pfandgeld=@Pfandgeld, PfandgeldAusBargeld=@PfandgeldAusBargeld, GeldEntnommen=@GeldEntnommen, SummeEntnahme=@SummeEntnahme, GeldGezaehlt=@GeldGezaehlt, SummeKontrolle=@SummeKontrolle, KontrolleJeton01=@KontrolleJeton01, KontrolleJeton02=@KontrolleJeton02, GeaendertVon=@GeaendertVon, GeaendertAm=GETDATE() WHERE ErfassungID=@ErfassungID";
                
                    cmd.AppendInParameter("AnzahlJeton01",              typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EntnommenJeton1);
                    cmd.AppendInParameter("AnzahlJeton02",              typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EntnommenJeton2);
                    cmd.AppendInParameter("Wechselgeld",                typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlageWechselgeld);
                    cmd.AppendInParameter("WechselgeldAusBargeld",      typeof(bool),     _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlageWechselgeldAusBargeld);
                    cmd.AppendInParameter("Testgeld",                   typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlageTestgeld);
                    cmd.AppendInParameter("TestgeldAusBargeld",         typeof(bool),     _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlageTestgeldAusBargeld);
                    cmd.AppendInParameter("Pfandgeld",                  typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlagePfandgeld);
                    cmd.AppendInParameter("PfandgeldAusBargeld",        typeof(bool),     _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlagePfandgeldAusBargeld);
                    // GeldEntnommen and SummeEntnahme both receive EntnommenBargeld, just as
                    // GeldGezaehlt and SummeKontrolle both receive BargeldKontrolle; the insert
                    // below uses the same pairing.
                    cmd.AppendInParameter("GeldEntnommen",              typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EntnommenBargeld);
                    cmd.AppendInParameter("SummeEntnahme",              typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EntnommenBargeld);
                    cmd.AppendInParameter("GeldGezaehlt",               typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.BargeldKontrolle);
                    cmd.AppendInParameter("SummeKontrolle",             typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.BargeldKontrolle);
                    cmd.AppendInParameter("KontrolleJeton01",           typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Jeton1Kontrolle);
                    cmd.AppendInParameter("KontrolleJeton02",           typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Jeton2Kontrolle);
                    // The change stamp combines the device's user name with the database clock
                    // from GETDATE.
                    cmd.AppendInParameter("GeaendertVon",               typeof(string),   Mandant.MainDevice.UserName);
                    cmd.AppendInParameter("ErfassungID",                typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.ErfassungID);
                    cmd.ExecuteNonQuery();

                    /* Vorhandene Anwahlen löschen */
                    cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
                    // All Anwahl rows of the entry are deleted so the loop below can insert the
                    // current set; without this, every save would add another copy of the rows.
                    cmd.CommandText = "DELETE FROM netObjektTourenplanungFuellzettelErfassungAnwahl WHERE ErfassungID=@ErfassungID";
                    cmd.AppendInParameter("ErfassungID",        typeof(int),    _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.ErfassungID);
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    /* Füllzettel und Tourpunkt zuordnen */
                    cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
                    // ISNULL keeps a FuellzettelID the tour day row already has and fills only an
                    // empty one. Tour, Mandant, Objektnummer and Datum must all match, so a
                    // missing tour day row changes nothing.
                    cmd.CommandText = "UPDATE netObjektTourenplanungTagesTouren SET FuellzettelID=ISNULL(FuellzettelID, @FuellzettelID) WHERE Tour=@Tour AND Mandant=@Mandant AND Objektnummer=@Objektnummer AND Datum=@Datum";
                    cmd.AppendInParameter("FuellzettelID",          typeof(int),        _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.FuellzettelID);
                    cmd.AppendInParameter("Tour",                   typeof(string),     _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.TourID);
                    cmd.AppendInParameter("Mandant",                typeof(short),      Mandant.Id);
                    cmd.AppendInParameter("Objektnummer",           typeof(string),     _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Objektnummer);
                    cmd.AppendInParameter("Datum",                  typeof(DateTime),   _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Datum);
                    cmd.ExecuteNonQuery();

                    /* Satz anlegen */
                    cmd = Mandant.MainDevice.GenericConnection.CreateCommand();

                    // Jeton values come from the object. Where the object gives none (a null
                    // result or a null item), the add-in setting Jeton01Wert or Jeton02Wert is
                    // used instead, and 0 when ToDecimal yields null for that setting.
                    var jetons = AppCore.DBLayer.LoadObjektJetonWerte(_VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Objektnummer);
                    decimal? Jeton01 = jetons?.Item1 ?? zenlera.Vending.Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "Jeton01Wert").ToDecimal().GetValueOrDefault(0);
                    decimal? Jeton02 = jetons?.Item2 ?? zenlera.Vending.Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "Jeton02Wert").ToDecimal().GetValueOrDefault(0);

                    // A new header starts with IstInventur 0 and with Befueller and Bemerkung
                    // empty. The appended SELECT returns the identity created in this scope, so an
                    // identity created by a trigger is not picked up.
                    cmd.CommandText = "INSERT INTO netObjektTourenplanungFuellzettelErfassung (FuellzettelID, Tour, Datum, IstInventur, Befueller, Bemerkung, AnzahlJeton01, AnzahlJeton02, Wechselgeld, WechselgeldAusBargeld, Testgeld, TestgeldAusBargeld, Pfandgeld, PfandgeldAusBargeld, GeldEntnommen, SummeEntnahme, GeldGezaehlt, SummeKontrolle, KontrolleJeton01, KontrolleJeton02, AngelegtVon, AngelegtAm, Jeton01Wert, Jeton02Wert) VALUES (@FuellzettelID, @Tour, @Datum, 0, NULL, NULL, @AnzahlJeton01, @AnzahlJeton02, @Wechselgeld, @WechselgeldAusBargeld, @Testgeld, @TestgeldAusBargeld, @Pfandgeld, @PfandgeldAusBargeld, @GeldEntnommen, @SummeEntnahme, @GeldGezaehlt, @SummeKontrolle, @KontrolleJeton01, @KontrolleJeton02, @AngelegtVon, GETDATE(), @Jeton01Wert, @Jeton02Wert); SELECT CAST(SCOPE_IDENTITY() AS int) AS ErfassungID";

                    cmd.AppendInParameter("FuellzettelID",              typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.FuellzettelID);
                    cmd.AppendInParameter("Tour",                       typeof(string),   _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.TourID);
                    cmd.AppendInParameter("Datum",                      typeof(DateTime), _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Datum);
                    cmd.AppendInParameter("AnzahlJeton01",              typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EntnommenJeton1);
                    cmd.AppendInParameter("AnzahlJeton02",              typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EntnommenJeton2);
                    cmd.AppendInParameter("Wechselgeld",                typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlageWechselgeld);
                    cmd.AppendInParameter("WechselgeldAusBargeld",      typeof(bool),     _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlageWechselgeldAusBargeld);
                    cmd.AppendInParameter("Testgeld",                   typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlageTestgeld);
                    cmd.AppendInParameter("TestgeldAusBargeld",         typeof(bool),     _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlageTestgeldAusBargeld);
                    cmd.AppendInParameter("Pfandgeld",                  typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlagePfandgeld);
                    cmd.AppendInParameter("PfandgeldAusBargeld",        typeof(bool),     _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EinlagePfandgeldAusBargeld);
                    cmd.AppendInParameter("GeldEntnommen",              typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EntnommenBargeld);
                    cmd.AppendInParameter("SummeEntnahme",              typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.EntnommenBargeld);
                    cmd.AppendInParameter("GeldGezaehlt",               typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.BargeldKontrolle);
                    cmd.AppendInParameter("SummeKontrolle",             typeof(decimal),  _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.BargeldKontrolle);
                    cmd.AppendInParameter("KontrolleJeton01",           typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Jeton1Kontrolle);
                    cmd.AppendInParameter("KontrolleJeton02",           typeof(int),      _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Jeton2Kontrolle);
                    cmd.AppendInParameter("AngelegtVon",                typeof(string),   Mandant.MainDevice.UserName);
                    cmd.AppendInParameter("Jeton01Wert",                typeof(decimal),  Jeton01);
                    cmd.AppendInParameter("Jeton02Wert",                typeof(decimal),  Jeton02);
                    using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
                    {
                        // No row back means no ID was produced; throwing here sends control to the
                        // rollback.
                        if (!reader.Read()) throw new Exception("Die Erfassung konnte nicht gespeichert werden");
                        // The new ID is written into the view model, so the Anwahl rows below use
                        // it and the next save of this entry takes the update path.
                        _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.ErfassungID = reader.GetNullableInt32("ErfassungID").Value;
                    }
                }


                /* Anwahl-Fächer speichern */
                cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
                // One command serves every row; ClearParameters in the loop resets its parameters
                // each time.
                cmd.CommandText = "INSERT INTO netObjektTourenplanungFuellzettelErfassungAnwahl (ErfassungID, Reihenfolge, FuellzettelID, Datum, ArtikelnummerElement, AnwahlBehaelter, IstBehaelter, Menge, MengeRueck, Umrechnungsfaktor, Mengeneinheit, NKS, Mengenart) VALUES (@ErfassungID, @Reihenfolge, @FuellzettelID, @Datum, @ArtikelnummerElement, @AnwahlBehaelter, @IstBehaelter, @Menge, @MengeRueck, @Umrechnungsfaktor, @Mengeneinheit, @NKS, @Mengenart)";

                foreach (ViewModels.vmAnwahlFaecherErfassung anwahlFach in _VmFuellzettelErfassungV.AnwahlenFaecher)
                {
                    // Rows with neither a quantity out nor a quantity back are not stored. A row
                    // with only one of them is stored with the other as null.
                    if (anwahlFach.MengeHin == null && anwahlFach.MengeZurueck == null) continue;
                    cmd.ClearParameters();
                    cmd.AppendInParameter("ErfassungID",            typeof(int),        _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.ErfassungID);
                    cmd.AppendInParameter("Reihenfolge",            typeof(int),        anwahlFach.Reihenfolge);
                    cmd.AppendInParameter("FuellzettelID",          typeof(int),        _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.FuellzettelID);
                    cmd.AppendInParameter("Datum",                  typeof(DateTime),   _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Datum);
                    cmd.AppendInParameter("ArtikelnummerElement",   typeof(string),     anwahlFach.ArtikelnummerElement);
                    cmd.AppendInParameter("AnwahlBehaelter",        typeof(string),     anwahlFach.AnwahlBehaelter);
                    // A null IstBehaelter is stored as false.
                    cmd.AppendInParameter("IstBehaelter",           typeof(bool),       anwahlFach.IstBehaelter.GetValueOrDefault(false));
                    cmd.AppendInParameter("Menge",                  typeof(decimal),    anwahlFach.MengeHin);
                    cmd.AppendInParameter("MengeRueck",             typeof(decimal),    anwahlFach.MengeZurueck);
                    // Factor, unit, decimals and Mengenart are stored with each row, and
                    // GetAnwahlFaecherErfassungen returns them from here rather than from the
                    // article.
                    cmd.AppendInParameter("Umrechnungsfaktor",      typeof(decimal),    anwahlFach.Anwahl.Umrechnungsfaktor);
                    cmd.AppendInParameter("Mengeneinheit",          typeof(string),     anwahlFach.Anwahl.Mengeneinheit);
                    cmd.AppendInParameter("NKS",                    typeof(short),      anwahlFach.Anwahl.NKS);
                    cmd.AppendInParameter("Mengenart",              typeof(short),      anwahlFach.Anwahl.Mengenart);
                    cmd.ExecuteNonQuery();
                }



                /* Lagerbuchung erstellen */
                bool lagerbuchungDurchführen = zenlera.Vending.Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "LagerbuchungDurchfuehren").ToBool().GetValueOrDefault(false);

                // The Erfassung first receives the current Anwahl rows through AddAnwahlen and is
                // then passed, with the LagerbuchungDurchfuehren setting (false when empty), to
                // DoLagerbuchung.
                FuellzettelErfassung fuellzettel = _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.Erfassung;
                fuellzettel.AddAnwahlen(_VmFuellzettelErfassungV.AnwahlenFaecher);

                // The booking runs before the commit, so an exception inside it also rolls back
                // the header and the Anwahl rows.
                FuellzettelLagerbuchung.DoLagerbuchung(fuellzettel, _VmFuellzettelErfassungV.PlatzIDRuecknahme, lagerbuchungDurchführen, false);

                Mandant.MainDevice.GenericConnection.CommitTransaction();
                // IsDirty is cleared only after a successful commit; after a failure it keeps its
                // previous value.
                _VmFuellzettelErfassungV.ToureintragFuellzettelErfassung.IsDirty = false;
            }
            catch
            {
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Frei im Füllzettel erfasste Anwahlen und Artikel können ausgelesen werden
        /// </summary>
        public List<ViewModels.vmAnwahlFaecherErfassung> GetAnwahlFaecherErfassungen(int? _FuellzettelID, int? _ErfassungID, DateTime _Datum)
        {
            // Returns null rather than an empty list when FuellzettelID is null or not positive.
            if (_FuellzettelID.GetValueOrDefault(0) <= 0) return null;
            using (SqlListReader<ViewModels.vmAnwahlFaecherErfassung> sqlListRd = new SqlListReader<ViewModels.vmAnwahlFaecherErfassung>(Mandant.MainDevice.GenericConnection))
            {
                // The first part lists every article of the Fuellzettel and attaches, by
                // Reihenfolge, the quantities recorded for this ErfassungID through OUTER APPLY;
                // they stay null where nothing was recorded. The second part adds recorded rows
                // whose Reihenfolge is not on the Fuellzettel. With a null ErfassungID nothing
                // matches, so only the article rows come back, with empty quantities.
                sqlListRd.Command.CommandText = @"
                    SELECT Reihenfolge, AnwahlBehaelter, ArtikelnummerElement AS Artikelnummer, IstBehaelter, Bezeichnung AS Bezeichnung1, Einzelpreis, Kapazitaet,
                    	Basismengeneinheit, Lagermengeneinheit, Verkaufsmengeneinheit, DezimalstellenBasis, DezimalstellenLager, DezimalstellenVK, UmrechnungsfaktorVK, ErfassungID, NULL AS UmrechnungsFaktorLME, PlatzID,
                        Menge, MengeRueck, Umrechnungsfaktor, Mengeneinheit, NKS, Mengenart
                    FROM
                    (
                    	SELECT
                    		fa.Reihenfolge, fa.AnwahlBehaelter, fa.ArtikelnummerElement, fa.IstBehaelter, fa.Bezeichnung, fa.Einzelpreis, fa.Kapazitaet, a.Basismengeneinheit, a.Lagermengeneinheit, a.Verkaufsmengeneinheit,
                    		a.DezimalstellenBasis, a.DezimalstellenLager, a.DezimalstellenVK, a.UmrechnungsfaktorVK, a.PlatzID, @ErfassungID AS ErfassungID, 
                            tmp.Menge, tmp.MengeRueck, tmp.Umrechnungsfaktor, tmp.Mengeneinheit, tmp.NKS, tmp.Mengenart
                    	FROM netObjektTourenplanungFuellzettelArtikel fa
                    		JOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fa.FuellzettelID
                    		JOIN KHKArtikel a ON a.Artikelnummer=fa.ArtikelnummerElement AND a.Mandant=f.Mandant
                    		OUTER APPLY (
                                SELECT Menge, MengeRueck, Umrechnungsfaktor, Mengeneinheit, NKS, Mengenart 
                                FROM netObjektTourenplanungFuellzettelErfassungAnwahl 
                                WHERE ErfassungID=@ErfassungID AND Reihenfolge=fa.Reihenfolge
                            ) tmp
                    	WHERE fa.FuellzettelID=@FuellzettelID
                    UNION ALL
                    	SELECT
                    		fe.Reihenfolge, fe.AnwahlBehaelter, fe.ArtikelnummerElement, CAST(0 AS bit) AS IstBehaelter, a.Bezeichnung1 AS Bezeichnung, NULL AS Einzelpreis, NULL AS Kapazitaet,
                    		a.Basismengeneinheit, a.Lagermengeneinheit, a.Verkaufsmengeneinheit, a.DezimalstellenBasis, a.DezimalstellenLager, a.DezimalstellenVK, a.UmrechnungsfaktorVK, a.PlatzID,
                    		fe.ErfassungID, fe.Menge, fe.MengeRueck, fe.Umrechnungsfaktor, fe.Mengeneinheit, fe.NKS, fe.Mengenart
                    	FROM netObjektTourenplanungFuellzettelErfassungAnwahl fe
                    		JOIN KHKArtikel a ON a.Artikelnummer=fe.ArtikelnummerElement
                    	WHERE ErfassungID=@ErfassungID AND a.Mandant=@Mandant AND NOT EXISTS (SELECT 1 FROM netObjektTourenplanungFuellzettelArtikel WHERE FuellzettelID=@FuellzettelID AND Reihenfolge=fe.Reihenfolge)
                    ) tmpTable
                    ORDER BY Reihenfolge";
                sqlListRd.Command.AppendInParameter("Datum", typeof(DateTime), _Datum);
                sqlListRd.Command.AppendInParameter("ErfassungID", typeof(int), _ErfassungID);
                sqlListRd.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
                sqlListRd.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                // The aliases in the query, such as Artikelnummer and Bezeichnung1, are the column
                // names the rows carry into SqlListReader.
                return sqlListRd.GetList();
            }
        }

        #endregion Fuellzettel-Erfassung-Anwahlen
        /* /Fuellzettel-Erfassung */

        #region Touren/Sondertour
        public List<vmTour> GetTouren()
        {
            using (SqlListReader<vmTour> sqlListRd = new SqlListReader<vmTour>( Mandant.MainDevice.GenericConnection))
            {
                // The inner join drops tours whose MitarbeiterNummer has no employee in the same
                // Mandant; only active tours appear, ordered by tour key.
                sqlListRd.Command.CommandText = @"
                    SELECT t.Tour AS idTour, t.Bezeichnung AS nameTour, mit.Nummer AS idMitarbeiter, mit.Matchcode AS nameMitarbeiter
                    FROM netTour t
                        JOIN KHKMitarbeiter mit ON mit.Nummer=t.MitarbeiterNummer AND mit.Mandant=t.Mandant
                    WHERE t.Mandant=@Mandant AND t.Aktiv=1 ORDER BY t.Tour
                    ";
                sqlListRd.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                return sqlListRd.GetList();
            }
        }

        public List<vmTour> GetTourByMitarbeiter(string _Mitarbeiter)
        {
            using (SqlListReader<vmTour> sqlListRd = new SqlListReader<vmTour>(Mandant.MainDevice.GenericConnection))
            {
                // Same query narrowed to one employee number; a null number matches nothing in
                // SQL.
                sqlListRd.Command.CommandText = @"
                    SELECT t.Tour AS idTour, t.Bezeichnung AS nameTour, mit.Nummer AS idMitarbeiter, mit.Matchcode AS nameMitarbeiter
                    FROM netTour t
                        JOIN KHKMitarbeiter mit ON mit.Nummer=t.MitarbeiterNummer AND mit.Mandant=t.Mandant
                    WHERE t.Mandant=@Mandant AND t.MitarbeiterNummer=@Mitarbeiter AND t.Aktiv=1 ORDER BY t.Tour
                    ";
                sqlListRd.Command.AppendInParameter("Mitarbeiter", typeof(string), _Mitarbeiter);
                sqlListRd.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                return sqlListRd.GetList();
            }
        }

        public string EnsureSondertourExists(string _Mitarbeiter)
        {
            // The Sondertour key is S| followed by the employee number passed through LimitTo(8).
            // The same key is checked and written, which gives one Sondertour per key and Mandant.
            string idTour = $"S|{_Mitarbeiter.LimitTo(8)}";
            try
            {
                // The existence check and the write run in one transaction, which is rolled back
                // on any error.
                Mandant.MainDevice.GenericConnection.BeginTransaction();

                /* ist die Sondertour vorhanden? Wenn nein, anlegen. */
                bool TourVorhanden;
                IGenericCommand cmd = Mandant.CreateCommand();
                cmd.CommandText = "SELECT TOP(1) 1 FROM netTour WHERE Tour=@Tour AND Mandant=@Mandant";
                cmd.AppendInParameter("Tour", typeof(string), idTour);
                cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
                {
                    // Any returned row means the tour exists.
                    TourVorhanden = reader.Read();
                }

                cmd = Mandant.CreateCommand();
                if (TourVorhanden)
                {
                    // An existing Sondertour is only reactivated, and its other columns stay as
                    // they are.
                    cmd.CommandText = "UPDATE netTour SET Aktiv=1 WHERE Tour=@Tour AND Mandant=@Mandant";
                }
                else
                {
                    // A new tour gets fixed values for Monate, Rhythmus, Arbeitstage and
                    // Zusatzinfo, with today's date without time as Startzeitpunkt.
                    cmd.CommandText = @"INSERT INTO netTour (Tour, Mandant, Bezeichnung, Monate, Rhythmus, Startzeitpunkt, MitarbeiterNummer, Arbeitstage, Zusatzinfo) 
                                                VALUES (@Tour, @Mandant, @Bezeichnung, '111111111111', 6, CAST(GETDATE() AS DATE), @Mitarbeiter, -1, 'Sondertour')";
                    cmd.AppendInParameter("Mitarbeiter", typeof(string), _Mitarbeiter);
                }
                // Both statements need Tour and Mandant, so these parameters are added after the
                // branch.
                cmd.AppendInParameter("Tour", typeof(string), idTour);
                cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                cmd.AppendInParameter("Bezeichnung", typeof(string), ("Sondertour für " + _Mitarbeiter.LimitTo(8)));
                cmd.ExecuteNonQuery();

                // The key is returned whether the tour was created or reactivated.
                Mandant.MainDevice.GenericConnection.CommitTransaction();
                return idTour;
            }
            catch (Exception ex)
            {
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                throw ex;
            }
        }
        #endregion Touren/Sondertour

        #region Fuellzettel

        /// <summary>
        /// Builds the search SQL from fixed fragments and binds the user's text only as a
        /// parameter. Each row becomes a vmFuellzettelSuchergebnis built with the given Dispatcher.
        /// </summary>
        public List<vmFuellzettelSuchergebnis> GetFuellzettel(Dispatcher _Dispatcher, ViewModels.vmFuellzettelSuche _vmFuellzettelSuche)
        {
            List<vmFuellzettelSuchergebnis> result = new List<vmFuellzettelSuchergebnis>();

            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand();

            string filterText = "";
            if(!string.IsNullOrWhiteSpace(_vmFuellzettelSuche.FilterText))
            {
                // Asterisks become SQL wildcards and a trailing % is added through EnsureEndsWith,
                // so the text matches as a prefix; for example, AB*12 becomes AB%12%.
                string sFilter = _vmFuellzettelSuche.FilterText.Replace("*", "%").EnsureEndsWith("%");
                switch (_vmFuellzettelSuche.FilterArt)
                {
                    case zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelSuche.FilterArten.Alle:
                        // Alle ORs every searchable column; the Befueller match uses a subquery
                        // for the employee's Matchcode in the same Mandant.
                        filterText = " AND (f.Kennung LIKE @Filtertext OR f.Objektnummer LIKE @Filtertext OR o.Bezeichnung LIKE @Filtertext OR (SELECT Matchcode FROM KHKMitarbeiter WHERE Nummer=f.Befueller AND Mandant=f.Mandant) LIKE @Filtertext OR k.Matchcode LIKE @Filtertext OR f.Kto LIKE @Filtertext)";
                        break;
                    case zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelSuche.FilterArten.Automatenkennung:
                        filterText = " AND f.Kennung LIKE @Filtertext";
                        break;
                    case zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelSuche.FilterArten.Automatennummer:
                        filterText = " AND f.Objektnummer LIKE @Filtertext";
                        break;
                    case zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelSuche.FilterArten.Automatenbezeichnung:
                        filterText = " AND o.Bezeichnung LIKE @Filtertext";
                        break;
                    case zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelSuche.FilterArten.Befüller:
                        filterText = " AND (SELECT Matchcode FROM KHKMitarbeiter WHERE Nummer=f.Befueller AND Mandant=f.Mandant) LIKE @Filtertext";
                        break;
                    case zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelSuche.FilterArten.Kundenbezeichnung:
                        filterText = " AND k.Matchcode LIKE @Filtertext";
                        break;
                    case zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelSuche.FilterArten.Kundennummer:
                        filterText = " AND f.Kto LIKE @Filtertext";
                        break;
                }
                cmd.AppendInParameter("Filtertext", typeof(string), sFilter);
            }
            // Unless settled Fuellzettel are requested, only those without a BelID are shown;
            // likewise Herkunft must be null unless other origins are requested.
            if (!_vmFuellzettelSuche.IsAbgerechnet) filterText += " AND f.BelID IS NULL";
            if (!_vmFuellzettelSuche.IsAndereHerkunft) filterText += " AND f.Herkunft IS NULL";

            // The LEFT JOINs keep Fuellzettel that have no object, customer or address. The
            // address is the Fuellzettel's own, otherwise the customer's, and IstAbgerechnet is 1
            // only for BelID > 0. Max500 keeps the first 500 rows of the descending FuellzettelID
            // order, so the highest IDs come first.
            cmd.CommandText = "SELECT" + (_vmFuellzettelSuche.Max500 ? " TOP(500)" : "") + $@" 
	f.FuellzettelID, f.Objektnummer, f.Kennung, o.Bezeichnung, f.Kto, k.Matchcode AS KtoMatchcode, ISNULL(f.Adresse, k.Adresse) AS Adresse, adr.LieferOrt, adr.LieferPLZ, adr.LieferStrasse, f.Standort, 
    (SELECT Matchcode FROM KHKMitarbeiter WHERE Nummer=f.Befueller AND Mandant=f.Mandant) AS BefuellerMatchcode, 
	CAST(CASE WHEN ISNULL(BelID, 0) > 0 THEN 1 ELSE 0 END AS bit) AS IstAbgerechnet
FROM netObjektTourenplanungFuellzettel f
    LEFT JOIN netSMObjekte o ON o.Objektnummer=f.Objektnummer AND o.Mandant=f.Mandant
	LEFT JOIN KHKKontokorrent k ON k.Kto=f.Kto AND k.Mandant=f.Mandant
	LEFT JOIN KHKAdressen adr ON adr.Adresse=ISNULL(f.Adresse, k.Adresse) AND adr.Mandant=f.Mandant
WHERE f.Mandant=@Mandant" + filterText + " ORDER BY f.FuellzettelID DESC";

            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);

            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read()) result.Add(new vmFuellzettelSuchergebnis(_Dispatcher, reader));
            }

            // Returns an empty list when nothing matches.
            return result;
        }

        #endregion Fuellzettel
    }
}
