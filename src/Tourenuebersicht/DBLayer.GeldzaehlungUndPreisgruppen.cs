/*
 * Stores money counts and price-group fill captures for the client held in Mandant, and reads
 * fill-slip data and checklist choices. SaveGeldZaehlungErfassung edits an existing count when
 * SourceGeldzaehlung is set and inserts a new one otherwise. In both cases it first inserts,
 * updates or deletes the linked meter-reading row in netSMObjekteZaehlerStaende, so that row's ID
 * can be written into the count row's ZaehlerstandID. SaveErfassungPG writes one capture header,
 * then one selection row per price group using the header's generated ID. Each method dereferences
 * Mandant, which the constructor leaves null, so it must be assigned before any call.
 */
using Sagede.OfficeLine.Engine.DataSource;
using Sagede.OfficeLine.Wawi.Data;
using Sagede.OfficeLine.Wawi.Interop.Schema;
using zenlera.Vending.Core;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

namespace zenlera.Vending.Tourenuebersicht
{
    public partial class DBLayer
    {
        /// <summary>
        /// Client context used for every connection, command, user name, period and currency lookup
        /// in this class; it stays null until a caller assigns it.
        /// </summary>
        public Sagede.OfficeLine.Engine.Mandant Mandant = null;

        /// <summary>
        /// Performs no setup; Mandant must be set afterwards or every method fails on its first
        /// database call.
        /// </summary>
        public DBLayer()
        {

        }

        /// <summary>
        /// Saves one money-count entry and its optional meter reading inside a single transaction
        /// on the MainDevice connection. The edit path runs when SourceGeldzaehlung holds the
        /// loaded values, and the insert path runs when it is null. Both paths settle the
        /// meter-reading row first, because the count row stores that row's ID.
        /// </summary>
        public void SaveGeldZaehlungErfassung(vmGeldzaehlungErfassung _GeldzaehlungErfassung)
        {
            // Any failure after BeginTransaction rolls back the whole save, including reading rows
            // already written, and the bare throw passes the original exception on to the caller.
            try
            {
                Mandant.MainDevice.GenericConnection.BeginTransaction();

                Sagede.OfficeLine.Data.IGenericCommand cmd;

                // ID of the meter-reading row that the count row should reference; null means the
                // count is stored without a reading.
                int? zaehlerstandID = null;

                // A non-null source means the entry already exists in netObjektGeldzaehlungBelege
                // and is updated by ID rather than inserted.
                if(_GeldzaehlungErfassung.SourceGeldzaehlung != null)
                {
                    zaehlerstandID = _GeldzaehlungErfassung.SourceGeldzaehlung.ZaehlerstandID;

                    // The reading row is touched only if the reading, counter, test count or
                    // object number differ from the loaded values, with a null source ZaehlerID
                    // compared as 0. If nothing differs, the loaded zaehlerstandID is written back
                    // unchanged.
                    if (_GeldzaehlungErfassung.Zaehlerstand != _GeldzaehlungErfassung.SourceGeldzaehlung.Zaehlerstand
                        || _GeldzaehlungErfassung.ZaehlerID != (_GeldzaehlungErfassung.SourceGeldzaehlung.ZaehlerID ?? 0)
                        || _GeldzaehlungErfassung.AnzahlTest != _GeldzaehlungErfassung.SourceGeldzaehlung.AnzahlTest
                        || _GeldzaehlungErfassung.Objekt.Objektnummer != _GeldzaehlungErfassung.SourceGeldzaehlung.Objektnummer)
                    {
                        // A positive ID means a reading row already exists and is either updated
                        // or deleted here; null or 0 means no row exists, so one may be inserted
                        // instead.
                        if(zaehlerstandID.GetValueOrDefault() > 0)
                        {
                            cmd = Mandant.CreateCommand();
                            // A reading is kept only if a counter is selected and the reading is
                            // above 0. For example, clearing the reading to 0 deletes the existing
                            // row.
                            if (_GeldzaehlungErfassung.SelectedObjektZaehler != null && _GeldzaehlungErfassung.Zaehlerstand > 0)
                            {
                                cmd.CommandText = "UPDATE netSMObjekteZaehlerStaende SET Objektnummer=@Objektnummer, ZaehlerID=@ZaehlerID, ZaehlerVersion=@ZaehlerVersion, Stand=@Stand, AnzahlTest=@AnzahlTest, Erfasser=@Erfasser WHERE ID=@ID";
                                cmd.AppendInParameter("Objektnummer", typeof(string), _GeldzaehlungErfassung.Objekt.Objektnummer);
                                cmd.AppendInParameter("ZaehlerID", typeof(int), _GeldzaehlungErfassung.ZaehlerID);
                                cmd.AppendInParameter("ZaehlerVersion", typeof(int), _GeldzaehlungErfassung.SelectedObjektZaehler?.ZaehlerVersion ?? 0);
                                cmd.AppendInParameter("Stand", typeof(decimal), _GeldzaehlungErfassung.Zaehlerstand);
                                cmd.AppendInParameter("AnzahlTest", typeof(decimal), _GeldzaehlungErfassung.AnzahlTest);
                                cmd.AppendInParameter("ID", typeof(int), zaehlerstandID);
                                cmd.AppendInParameter("Erfasser", typeof(string), Mandant.Benutzer.Name);

                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                // Removing the reading row also unlinks it from the count, because
                                // zaehlerstandID is reset to null below and written into the count
                                // row.
                                cmd.CommandText = "DELETE FROM netSMObjekteZaehlerStaende WHERE ID=@ID";
                                cmd.AppendInParameter("ID", typeof(int), zaehlerstandID);

                                cmd.ExecuteNonQuery();

                                zaehlerstandID = null;
                            }
                        }
                        else
                        {
                            if (_GeldzaehlungErfassung.SelectedObjektZaehler != null && _GeldzaehlungErfassung.Zaehlerstand > 0)
                            {
                                // No reading row existed for this count, so a new one is created,
                                // again only if a counter is selected and the reading is positive.
                                cmd = Mandant.MainDevice.GenericConnection.CreateCommand(Sagede.OfficeLine.Data.GenericCommandType.Text, "", false);
                                // SCOPE_IDENTITY in the same batch returns the identity of the row
                                // just inserted, which the trailing SELECT hands back as column
                                // ID.
                                cmd.CommandText = @"
                                INSERT INTO netSMObjekteZaehlerStaende (Objektnummer, ZaehlerID, Mandant, Datum, Stand, AnzahlTest, ZaehlerVersion, Erfasser) VALUES
                        	        (@Objektnummer, @ZaehlerID, @Mandant, @Datum, @Stand, @AnzahlTest, @ZaehlerVersion, @Erfasser);
                                SELECT CAST(SCOPE_IDENTITY() AS int) AS ID";

                                cmd.AppendInParameter("Objektnummer", typeof(string), _GeldzaehlungErfassung.Objekt.Objektnummer);
                                cmd.AppendInParameter("ZaehlerID", typeof(int), _GeldzaehlungErfassung.ZaehlerID);
                                cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                                cmd.AppendInParameter("Datum", typeof(DateTime), _GeldzaehlungErfassung.Datum);
                                cmd.AppendInParameter("Stand", typeof(decimal), _GeldzaehlungErfassung.Zaehlerstand);
                                cmd.AppendInParameter("AnzahlTest", typeof(decimal), _GeldzaehlungErfassung.AnzahlTest ?? 0);
                                cmd.AppendInParameter("ZaehlerVersion", typeof(int), _GeldzaehlungErfassung.SelectedObjektZaehler?.ZaehlerVersion ?? 1);
                                cmd.AppendInParameter("Erfasser", typeof(string), Mandant.Benutzer.Name);

                                // If the batch returns no row, zaehlerstandID stays null and the
                                // count is saved without a reading link.
                                using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SequentialAccess))
                                {
                                    if (reader.Read())
                                        zaehlerstandID = reader.GetInt32("ID");
                                }
                            }
                        }
                    }

                    // The count row itself is always updated on the edit path, whether or not the
                    // reading changed.
                    cmd = Mandant.MainDevice.GenericConnection.CreateCommand(Sagede.OfficeLine.Data.GenericCommandType.Text, "", false);

                    // A closed count keeps its stored amounts, token values and currency data.
                    // Only the object, the filler, the reading link and the control slip number
                    // can still change.
                    if (_GeldzaehlungErfassung.IsAbgeschlossen)
                    {
                        cmd.CommandText = @"
                            UPDATE netObjektGeldzaehlungBelege SET
                                Objektnummer=@Objektnummer, Befueller=@Befueller, ZaehlerstandID=@ZaehlerstandID, Kontrollzettelnummer=@Kontrollzettelnummer
                            WHERE ID=@ID AND Mandant=@Mandant";
                    }
                    else
                    {
                        cmd.CommandText = @"
                            UPDATE netObjektGeldzaehlungBelege SET
                                Objektnummer=@Objektnummer, Befueller=@Befueller, SummeMuenzen=@SummeMuenzen, SummeScheine=@SummeScheine, SummeJetons=@SummeJetons, SummeGesamt=@SummeGesamt,
                                Jeton01=@Jeton01, Jeton02=@Jeton02, Jeton01Wert=@Jeton01Wert, Jeton02Wert=@Jeton02Wert, SummeBargeldlos=@SummeBargeldlos, SummeRechnung=@SummeRechnung, SummeZuschuss=@SummeZuschuss, 
                                SummeRueckverguetung=@SummeRueckverguetung, ZaehlerstandID=@ZaehlerstandID, Kontrollzettelnummer=@Kontrollzettelnummer, WKz=@WKz, WKzKursFw=@WKzKursFw, SummeGesamtEW=@SummeGesamtEW
                            WHERE ID=@ID AND Mandant=@Mandant";

                        cmd.AppendInParameter("SummeMuenzen", typeof(decimal), _GeldzaehlungErfassung.SummeMuenzen);
                        cmd.AppendInParameter("SummeScheine", typeof(decimal), _GeldzaehlungErfassung.SummeScheine);
                        cmd.AppendInParameter("SummeJetons", typeof(decimal), _GeldzaehlungErfassung.SummeJetons);
                        cmd.AppendInParameter("SummeGesamt", typeof(decimal), _GeldzaehlungErfassung.SummeGesamt);
                        cmd.AppendInParameter("Jeton01", typeof(int), _GeldzaehlungErfassung.Jeton01Anzahl);
                        cmd.AppendInParameter("Jeton02", typeof(int), _GeldzaehlungErfassung.Jeton02Anzahl);
                        cmd.AppendInParameter("Jeton01Wert", typeof(decimal), _GeldzaehlungErfassung.Jeton01Wert);
                        cmd.AppendInParameter("Jeton02Wert", typeof(decimal), _GeldzaehlungErfassung.Jeton02Wert);
                        cmd.AppendInParameter("SummeBargeldlos", typeof(decimal), _GeldzaehlungErfassung.SummeBargeldlos);
                        cmd.AppendInParameter("SummeRechnung", typeof(decimal), _GeldzaehlungErfassung.SummeRechnung);
                        cmd.AppendInParameter("SummeZuschuss", typeof(decimal), _GeldzaehlungErfassung.SummeZuschuss);
                        cmd.AppendInParameter("SummeRueckverguetung", typeof(decimal), _GeldzaehlungErfassung.SummeRueckverguetung);
                        cmd.AppendInParameter("WKz", typeof(string), _GeldzaehlungErfassung.WKz);

                        // The home-currency total starts as the entered total and stays equal to
                        // it when WKz is the home currency for the period.
                        decimal summeGesamtEW = _GeldzaehlungErfassung.SummeGesamt;
                        // The period derived from the count date drives both the foreign-currency
                        // test and the rate lookup.
                        int periode = Mandant.PeriodenManager.Perioden.Date2Periode(_GeldzaehlungErfassung.Datum).Value;
                        double? wkzKurs = null;

                        // For a foreign currency, the period rate is fetched and the total is
                        // converted. If no rate is found, the conversion uses 1, while WKzKursFw
                        // still receives the null rate.
                        if (Mandant.WaehrungsManager.IsFremdwaehrung(_GeldzaehlungErfassung.WKz, periode))
                        {
                            var waehrungFW = Mandant.WaehrungsManager.GetWaehrung(_GeldzaehlungErfassung.WKz);

                            wkzKurs = waehrungFW.GetRate(Mandant.Id, periode);

                            summeGesamtEW = Mandant.WaehrungsManager.ConvertToEigenwaehrung(summeGesamtEW, waehrungFW, wkzKurs ?? 1, periode);
                        }

                        // WKzKursFw stays null whenever WKz is the home currency, so a stored null
                        // rate means no conversion took place.
                        cmd.AppendInParameter("WKzKursFw", typeof(double), wkzKurs);
                        cmd.AppendInParameter("SummeGesamtEW", typeof(decimal), summeGesamtEW);
                    }

                    // These parameters are shared by both UPDATE variants, which is why they are
                    // appended after the branch.
                    cmd.AppendInParameter("Objektnummer", typeof(string), _GeldzaehlungErfassung.Objekt.Objektnummer);
                    cmd.AppendInParameter("Befueller", typeof(string), _GeldzaehlungErfassung.Befueller);
                    cmd.AppendInParameter("ZaehlerstandID", typeof(int), zaehlerstandID);
                    cmd.AppendInParameter("Kontrollzettelnummer", typeof(string), _GeldzaehlungErfassung.Kontrollzettelnummer);
                    // Matching on ID and Mandant limits the update to this count within the
                    // current client.
                    cmd.AppendInParameter("ID", typeof(int), _GeldzaehlungErfassung.ID);
                    cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);

                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // On a new count, a reading row is inserted only if a counter is selected and
                    // the reading is positive; a null reading counts as 0 and is skipped.
                    if (_GeldzaehlungErfassung.SelectedObjektZaehler != null && (_GeldzaehlungErfassung.Zaehlerstand ?? 0) > 0)
                    {
                        cmd = Mandant.MainDevice.GenericConnection.CreateCommand(Sagede.OfficeLine.Data.GenericCommandType.Text, "", false);
                        // A reading date in the future is replaced by the server's current time,
                        // so no reading is stored with a later timestamp than now.
                        cmd.CommandText = @"
                            INSERT INTO netSMObjekteZaehlerStaende (Objektnummer, ZaehlerID, Mandant, Datum, Stand, AnzahlTest, ZaehlerVersion, Erfasser) VALUES
                        	    (@Objektnummer, @ZaehlerID, @Mandant, CASE WHEN @Datum > GETDATE() THEN GETDATE() ELSE @Datum END, @Stand, @AnzahlTest, @ZaehlerVersion, @Erfasser);
                            SELECT CAST(SCOPE_IDENTITY() AS int) AS ID";

                        cmd.AppendInParameter("Objektnummer", typeof(string), _GeldzaehlungErfassung.Objekt.Objektnummer);
                        cmd.AppendInParameter("ZaehlerID", typeof(int), _GeldzaehlungErfassung.ZaehlerID);
                        cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        cmd.AppendInParameter("Datum", typeof(DateTime), _GeldzaehlungErfassung.Datum);
                        cmd.AppendInParameter("Stand", typeof(decimal), _GeldzaehlungErfassung.Zaehlerstand ?? 0m);
                        cmd.AppendInParameter("AnzahlTest", typeof(decimal), _GeldzaehlungErfassung.AnzahlTest ?? 0);
                        cmd.AppendInParameter("ZaehlerVersion", typeof(int), _GeldzaehlungErfassung.SelectedObjektZaehler?.ZaehlerVersion ?? 1);
                        cmd.AppendInParameter("Erfasser", typeof(string), Mandant.Benutzer.Name);

                        using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SequentialAccess))
                        {
                            if (reader.Read())
                                zaehlerstandID = reader.GetInt32("ID");
                        }
                    }

                    cmd = Mandant.MainDevice.GenericConnection.CreateCommand(Sagede.OfficeLine.Data.GenericCommandType.Text, "", false);
                    // The new count gets Erfassung reduced to a date and capped at today. All coin
                    // columns from M001 to M500 are stored as 0, and Datenquelle is fixed to
                    // 'MANUELL'.
                    cmd.CommandText = @"
                        INSERT INTO netObjektGeldzaehlungBelege (
	                        Objektnummer, Mandant, Befueller, Erfassung, M001, M002, M005, M010, M020, M050, M100, M200, M500, SummeMuenzen, SummeScheine, SummeJetons, SummeGesamt,
	                        Jeton01, Jeton02, Jeton01Wert, Jeton02Wert, Datenquelle, SummeBargeldlos, SummeRechnung, SummeZuschuss, SummeRueckverguetung, ZaehlerstandID, Kontrollzettelnummer, WKz, WKzKursFw, SummeGesamtEW, Periode) VALUES (
	                        @Objektnummer, @Mandant, @Befueller, CASE WHEN @Datum > CAST(GETDATE() AS DATE) THEN CAST(GETDATE() AS DATE) ELSE CAST(@Datum AS DATE) END, 0, 0, 0, 0, 0, 0, 0, 0, 0, @SummeMuenzen, @SummeScheine, @SummeJetons, @SummeGesamt,
	                        @Jeton01, @Jeton02, @Jeton01Wert, @Jeton02Wert, 'MANUELL', @SummeBargeldlos, @SummeRechnung, @SummeZuschuss, @SummeRueckverguetung, @ZaehlerstandID, @Kontrollzettelnummer, @WKz, @WKzKursFw, @SummeGesamtEW, @Periode)";

                    cmd.AppendInParameter("Objektnummer", typeof(string), _GeldzaehlungErfassung.Objekt.Objektnummer);
                    cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                    cmd.AppendInParameter("Befueller", typeof(string), _GeldzaehlungErfassung.Befueller);
                    cmd.AppendInParameter("Datum", typeof(DateTime), _GeldzaehlungErfassung.Datum);
                    cmd.AppendInParameter("SummeMuenzen", typeof(decimal), _GeldzaehlungErfassung.SummeMuenzen);
                    cmd.AppendInParameter("SummeScheine", typeof(decimal), _GeldzaehlungErfassung.SummeScheine);
                    cmd.AppendInParameter("SummeJetons", typeof(decimal), _GeldzaehlungErfassung.SummeJetons);
                    cmd.AppendInParameter("SummeGesamt", typeof(decimal), _GeldzaehlungErfassung.SummeGesamt);
                    cmd.AppendInParameter("Jeton01", typeof(int), _GeldzaehlungErfassung.Jeton01Anzahl);
                    cmd.AppendInParameter("Jeton02", typeof(int), _GeldzaehlungErfassung.Jeton02Anzahl);
                    cmd.AppendInParameter("Jeton01Wert", typeof(decimal), _GeldzaehlungErfassung.Jeton01Wert);
                    cmd.AppendInParameter("Jeton02Wert", typeof(decimal), _GeldzaehlungErfassung.Jeton02Wert);
                    cmd.AppendInParameter("SummeBargeldlos", typeof(decimal), _GeldzaehlungErfassung.SummeBargeldlos);
                    cmd.AppendInParameter("SummeRechnung", typeof(decimal), _GeldzaehlungErfassung.SummeRechnung);
                    cmd.AppendInParameter("SummeZuschuss", typeof(decimal), _GeldzaehlungErfassung.SummeZuschuss);
                    cmd.AppendInParameter("SummeRueckverguetung", typeof(decimal), _GeldzaehlungErfassung.SummeRueckverguetung);
                    // zaehlerstandID is null here unless the reading insert above returned an ID.
                    cmd.AppendInParameter("ZaehlerstandID", typeof(int), zaehlerstandID);
                    cmd.AppendInParameter("Kontrollzettelnummer", typeof(string), _GeldzaehlungErfassung.Kontrollzettelnummer);
                    cmd.AppendInParameter("WKz", typeof(string), _GeldzaehlungErfassung.WKz);

                    // The same period and currency conversion as on the edit path is used. Here
                    // the period is also stored in the Periode column.
                    decimal summeGesamtEW = _GeldzaehlungErfassung.SummeGesamt;
                    int periode = Mandant.PeriodenManager.Perioden.Date2Periode(_GeldzaehlungErfassung.Datum).Value;
                    double? wkzKurs = null;

                    cmd.AppendInParameter("Periode", typeof(int), periode);

                    if (Mandant.WaehrungsManager.IsFremdwaehrung(_GeldzaehlungErfassung.WKz, periode))
                    {
                        var waehrungFW = Mandant.WaehrungsManager.GetWaehrung(_GeldzaehlungErfassung.WKz);

                        wkzKurs = waehrungFW.GetRate(Mandant.Id, periode);

                        summeGesamtEW = Mandant.WaehrungsManager.ConvertToEigenwaehrung(summeGesamtEW, waehrungFW, wkzKurs ?? 1, periode);
                    }

                    cmd.AppendInParameter("WKzKursFw", typeof(double), wkzKurs);
                    cmd.AppendInParameter("SummeGesamtEW", typeof(decimal), summeGesamtEW);

                    cmd.ExecuteNonQuery();
                }

                // The commit is reached only after every statement on the chosen path has
                // succeeded, so the reading row and the count row are persisted together.
                Mandant.MainDevice.GenericConnection.CommitTransaction();
            }
            catch
            {
                // Rolling back also undoes any inserted, updated or deleted reading row from
                // earlier in this call.
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                throw;
            }
        }

        

        /// <summary>
        /// Returns the filler stored on the given fill slip, or null when no slip with that
        /// FuellzettelID exists. No client filter is applied to this query.
        /// </summary>
        public string GetFuellzettelBefueller(int _FuellzettelID)
        {
            Sagede.OfficeLine.Data.IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(Sagede.OfficeLine.Data.GenericCommandType.Text, string.Empty, false);
            cmd.CommandText = "SELECT Befueller FROM netObjektTourenplanungFuellzettel WHERE FuellzettelID=@FuellzettelID";
            cmd.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);

            using (Sagede.OfficeLine.Data.IGenericReader reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SequentialAccess))
            {
                if (!reader.Read())
                    return null;

                return reader.GetString("Befueller");
            }
        }


        /// <summary>
        /// Lists the non-container articles of a fill slip in Reihenfolge order. The inner join to
        /// KHKArtikel on the slip's client drops articles without a master record.
        /// UmrechnungsfaktorVK defaults to 1, and the sales unit falls back to the base unit.
        /// </summary>
        public List<vmFuellzettelArtikel> GetFuellzettelArtikel(int _FuellzettelID)
        {
            using (var list = new SqlListReader<vmFuellzettelArtikel>(Mandant.MainDevice.GenericConnection))
            {
                list.Command.CommandText = @"
                    SELECT fa.FuellzettelID, fa.Reihenfolge, fa.ArtikelnummerElement, fa.AnwahlBehaelter, fa.Bezeichnung, fa.Einzelpreis, fa.Kapazitaet,
                        ISNULL(a.UmrechnungsfaktorVK, 1) AS UmrechnungsfaktorVK, ISNULL(Verkaufsmengeneinheit, Basismengeneinheit) AS Verkaufsmengeneinheit
                    FROM netObjektTourenplanungFuellzettelArtikel fa
                        JOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fa.FuellzettelID
                        JOIN KHKArtikel a ON a.Artikelnummer=fa.ArtikelnummerElement AND a.Mandant=f.Mandant
                    WHERE fa.FuellzettelID=@FuellzettelID AND f.Mandant=@Mandant AND ISNULL(fa.IstBehaelter, 0)=0
                    ORDER BY fa.Reihenfolge
                    ";

                list.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
                list.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);

                // The list is built before the using block disposes the reader, so the returned
                // list stays valid.
                return list.GetList();
            }
        }


        /// <summary>
        /// Saves a price-group capture as one header row plus one selection row per price group in
        /// a single transaction. Errors are rolled back and shown in a message box, not rethrown,
        /// so the caller cannot tell whether the save succeeded.
        /// </summary>
        public void SaveErfassungPG(vmFuellzettelErfassungPG _VmFuellzettelErfassungPG)
        {
            // The transaction starts outside the try block, so a failure to begin it propagates to
            // the caller without the message box.
            Mandant.MainDevice.GenericConnection.BeginTransaction();

            try
            {
                // Erfassung
                var cmd = Mandant.MainDevice.GenericConnection.CreateCommand(Sagede.OfficeLine.Data.GenericCommandType.Text, string.Empty, false);
                // The header is dated today and marked as a non-inventory capture with the fixed
                // remark 'Preisgruppen-Erfassung'. GeldEntnommen and SummeEntnahme both receive
                // BargeldEntnommen, while GeldGezaehlt and SummeKontrolle both receive
                // BargeldBerechnet.
                cmd.CommandText = @"
                INSERT INTO netObjektTourenplanungFuellzettelErfassung
                    (FuellzettelID, Datum, IstInventur, Befueller, Bemerkung, WechselgeldAusBargeld, TestgeldAusBargeld, PfandgeldAusBargeld,
                    GeldEntnommen, SummeEntnahme, GeldGezaehlt, SummeKontrolle, AngelegtVon, AngelegtAm)
                VALUES
                    (@FuellzettelID, CAST(GETDATE() AS DATE), 0, @Befueller, 'Preisgruppen-Erfassung', 0, 0, 0,
                    @GeldEntnommen, @SummeEntnahme, @GeldGezaehlt, @SummeKontrolle, @AngelegtVon, GETDATE());
                SELECT CAST(SCOPE_IDENTITY() AS int) AS ID
                ";
                cmd.AppendInParameter("FuellzettelID", typeof(int), _VmFuellzettelErfassungPG.FuellzettelID);
                cmd.AppendInParameter("Befueller", typeof(string), _VmFuellzettelErfassungPG.Befueller);
                cmd.AppendInParameter("GeldEntnommen", typeof(decimal), _VmFuellzettelErfassungPG.BargeldEntnommen);
                cmd.AppendInParameter("SummeEntnahme", typeof(decimal), _VmFuellzettelErfassungPG.BargeldEntnommen);
                cmd.AppendInParameter("GeldGezaehlt", typeof(decimal), _VmFuellzettelErfassungPG.BargeldBerechnet);
                cmd.AppendInParameter("SummeKontrolle", typeof(decimal), _VmFuellzettelErfassungPG.BargeldBerechnet);
                cmd.AppendInParameter("AngelegtVon", typeof(string), Mandant.MainDevice.UserName);

                // The generated header ID is written back to the view model, and each selection
                // row below uses it as ErfassungID.
                using (var reader = cmd.ExecuteReader(Sagede.OfficeLine.Data.GenericReaderBehaviour.SequentialAccess))
                {
                    if(reader.Read())
                        _VmFuellzettelErfassungPG.ErfassungID = reader.GetInt32("ID");
                }

                // Preisgruppen
                cmd = Mandant.MainDevice.GenericConnection.CreateCommand(Sagede.OfficeLine.Data.GenericCommandType.Text, string.Empty, false);
                // One command is reused for every price group, with its parameters cleared at the
                // start of each pass so names do not accumulate.
                cmd.CommandText = @"
                INSERT INTO netObjektTourenplanungFuellzettelErfassungAnwahl
	                (ErfassungID, Reihenfolge, FuellzettelID, Datum, ArtikelnummerElement, AnwahlBehaelter, IstBehaelter, Menge, MengeRueck, UmrechnungsfaktorVK, MengeBasis, MengeBasisRueck)
                VALUES
	                (@ErfassungID, @Reihenfolge, @FuellzettelID, CAST(GETDATE() AS DATE), @ArtikelnummerElement, @AnwahlBehaelter, @IstBehaelter, @Menge, @MengeRueck, @UmrechnungsfaktorVK, @MengeBasis, @MengeBasisRueck)
                ";

                foreach (var pg in _VmFuellzettelErfassungPG.Preisgruppen)
                {
                    // Each price group is stored under its first article's position and numbers. A
                    // group with no articles makes First() throw, which rolls back the header as
                    // well.
                    var pge = pg.FuellzettelArtikel.First();

                    cmd.ClearParameters();
                    cmd.AppendInParameter("ErfassungID", typeof(int), _VmFuellzettelErfassungPG.ErfassungID);
                    cmd.AppendInParameter("Reihenfolge", typeof(int), pge.Reihenfolge);
                    cmd.AppendInParameter("FuellzettelID", typeof(int), _VmFuellzettelErfassungPG.FuellzettelID);
                    cmd.AppendInParameter("ArtikelnummerElement", typeof(string), pge.ArtikelnummerElement);
                    cmd.AppendInParameter("AnwahlBehaelter", typeof(string), pge.AnwahlBehaelter);
                    cmd.AppendInParameter("IstBehaelter", typeof(bool), false);
                    // The quantity difference goes into both Menge and MengeBasis with a factor of
                    // 1, so the base quantity equals the entered quantity; both return quantities
                    // stay null.
                    cmd.AppendInParameter("Menge", typeof(decimal), pg.MengeDifferenz);
                    cmd.AppendInParameter("MengeRueck", typeof(decimal), null);
                    cmd.AppendInParameter("UmrechnungsfaktorVK", typeof(decimal), 1m);
                    cmd.AppendInParameter("MengeBasis", typeof(decimal), pg.MengeDifferenz);
                    cmd.AppendInParameter("MengeBasisRueck", typeof(decimal), null);
                    cmd.ExecuteNonQuery();
                }

                Mandant.MainDevice.GenericConnection.CommitTransaction();
            }
            catch (Exception ex)
            {
                // The rollback runs before the message box, so the database is reset by the time
                // the user sees the error.
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                zenlera.Vending.ExMessageBox.Show(ex);
            }
        }

        /// <summary>
        /// Builds checklist choices as (Kuerzel, Bezeichnung1) pairs. The first entry is always
        /// (null, "&lt;Keine&gt;"), followed by the client's checklists whose Aktiv flag is -1, in
        /// database order.
        /// </summary>
        public List<Tuple<string, string>> GetChecklistenTuple()
        {
            var chklist = new List<Tuple<string, string>>
            {
                new Tuple<string, string>(null, "<Keine>")
            };

            Sagede.OfficeLine.Data.IGenericCommand cmd = Mandant.CreateCommand();
            cmd.CommandText = "SELECT Kuerzel, Bezeichnung1 FROM netSMChecklisten WHERE Mandant=@Mandant AND Aktiv=-1";
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);

            using (var reader = cmd.ExecuteReader())
            {

                while (reader.Read())
                    chklist.Add(new Tuple<string, string>(reader.GetString("Kuerzel"), reader.GetString("Bezeichnung1")));
            }

            return chklist;
        }

        /// <summary>
        /// Numeric codes for the AbrechnungUeber values; Undefiniert uses -1, which lies outside
        /// the 0 to 2 range of the named sources.
        /// </summary>
        public enum AbrechnungUeberEnum
        {
            Undefiniert = -1,
            AngabenBefueller = 0,
            Kontrollzaehlung = 1,
            Geldzaehlmaschine = 2
        }
    }
}
