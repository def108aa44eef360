/*
 * Saves and loads the records behind a fill slip: its inventory rows, a filling entry with its
 * header and per-selection rows, and a money count. Both save methods run all their SQL on the
 * shared Mandant.MainDevice.GenericConnection inside one transaction, commit at the end, and on
 * any exception roll back and rethrow. Each save rewrites its row set by deleting the old rows and
 * inserting one row per entry of _Erfassung.ErfassungAnwahl. A header that has no ID yet is
 * inserted first, and the new ID is read back before the rows that point to it are written.
 * GetGeldZaehlung reads one money count for the current Mandant, joined with the object and
 * counter reading tables.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared;
using System;
using System.Collections.Generic;
using zenlera.Vending.Core;

namespace zenlera.Vending.Tourenuebersicht
{
    public partial class DBLayer
    {
        /// <summary>
        /// Replaces the inventory of the fill slip _Erfassung.FuellzettelID so that it matches
        /// ErfassungAnwahl exactly. With an empty dictionary the slip ends with no inventory rows,
        /// but its header is still stamped with user and date.
        /// </summary>
        public void SaveFuellzettelInventur(vmErfassung _Erfassung)
        {
            // Delete, header stamp and inserts share one transaction, so a failing insert also
            // undoes the delete and leaves the previous inventory in place.
            try
            {
                // Beginn
                Mandant.MainDevice.GenericConnection.BeginTransaction();

                // alle Inventur-Einträge des Füllzettels löschen
                IGenericCommand _Upd = Mandant.MainDevice.GenericConnection.CreateCommand();
                // Deleting before inserting keeps repeated saves of the same slip from doubling
                // the rows.
                _Upd.CommandText = "DELETE FROM netObjektTourenplanungFuellzettelInventur WHERE FuellzettelID=@FuellzettelID";
                _Upd.AppendInParameter("FuellzettelID", typeof(Int32), _Erfassung.FuellzettelID);
                _Upd.AppendInParameter("Datum", typeof(DateTime), _Erfassung.Datum);
                _Upd.ExecuteNonQuery();

                _Upd = Mandant.MainDevice.GenericConnection.CreateCommand();
                // InventurVon takes the logged-in user and InventurAm takes the entry's Datum, not
                // the server clock.
                _Upd.CommandText = "UPDATE netObjektTourenplanungFuellzettel SET InventurVon=@InventurVon, InventurAm=@InventurAm WHERE FuellzettelID=@FuellzettelID";
                _Upd.AppendInParameter("InventurVon", typeof(string), Mandant.MainDevice.UserName);
                _Upd.AppendInParameter("InventurAm", typeof(DateTime), _Erfassung.Datum);
                _Upd.AppendInParameter("FuellzettelID", typeof(Int32), _Erfassung.FuellzettelID);
                _Upd.ExecuteNonQuery();

                // die Inventur-Positionen neu anlegen
                _Upd = Mandant.MainDevice.GenericConnection.CreateCommand();
                // The statement text is set once outside the loop, and only the parameter values
                // change for each row.
                _Upd.CommandText = "INSERT INTO netObjektTourenplanungFuellzettelInventur (FuellzettelID, ArtikelnummerElement, AnwahlBehaelter, IstBehaelter, Menge) " +
                    "VALUES (@FuellzettelID, @ArtikelnummerElement, @AnwahlBehaelter, @IstBehaelter, @Menge)";

                // Writes one row per dictionary entry, in the order the Keys collection yields
                // them.
                foreach (vmFuellzettel.AnwahlBehaelterKey _Key in _Erfassung.ErfassungAnwahl.Keys)
                {
                    vmErfassungAnwahl _Element = _Erfassung.ErfassungAnwahl[_Key];
                    // Parameters are appended by name, so without clearing, each pass would carry
                    // the previous row's parameters along with its own.
                    _Upd.ClearParameters();
                    _Upd.AppendInParameter("FuellzettelID", typeof(Int32), _Erfassung.FuellzettelID);
                    _Upd.AppendInParameter("ArtikelnummerElement", typeof(String), _Element.ArtikelnummerElement);
                    _Upd.AppendInParameter("AnwahlBehaelter", typeof(String), _Element.AnwahlBehaelter);
                    _Upd.AppendInParameter("IstBehaelter", typeof(bool), _Element.IstBehaelter);
                    // The Menge column receives MengeHin, and the return quantities of the entry
                    // are not stored in the inventory.
                    _Upd.AppendInParameter("Menge", typeof(decimal), _Element.MengeHin);
                    _Upd.ExecuteNonQuery();
                }

                //Kommit
                Mandant.MainDevice.GenericConnection.CommitTransaction();
            }
            catch (Exception _ex)
            {
                // Undoes the delete and the header update made so far in this call.
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                throw _ex;
            }
        }

        /// <summary>
        /// Inserts or updates the entry header, then rewrites all its selection rows. After an
        /// insert, the new ID is written back into _Erfassung.ErfassungID, so a later call with the
        /// same object takes the update path.
        /// </summary>
        public void SaveFuellzettelErfassung(vmErfassung _Erfassung)
        {
            try
            {
                Mandant.MainDevice.GenericConnection.BeginTransaction();

                IGenericCommand _Upd = Mandant.MainDevice.GenericConnection.CreateCommand();
                // Null, 0 or negative IDs insert a new header, and positive IDs update it.
                // Example: a null ID becomes 0 and is inserted, while an ID of 17 updates row 17.
                if (_Erfassung.ErfassungID.GetValueOrDefault(0) > 0)
                {
                    // FuellzettelID, Datum, IstInventur, AngelegtVon and AngelegtAm are left out
                    // here, so they keep the values from the insert. GeaendertAm comes from the
                    // server clock.
                    _Upd.CommandText = "UPDATE netObjektTourenplanungFuellzettelErfassung SET Befueller=@Befueller, Bemerkung=@Bemerkung, Wechselgeld=@Wechselgeld, WechselgeldAusBargeld=@WechselgeldAusBargeld, " +
                        " Testgeld=@Testgeld, TestgeldAusBargeld=@TestgeldAusBargeld, Pfandgeld=@Pfandgeld, PfandgeldAusBargeld=@PfandgeldAusBargeld, GeldEntnommen=@GeldEntnommen, AnzahlJeton01=@AnzahlJeton01, " +
                        " AnzahlJeton02=@AnzahlJeton02, SummeEntnahme=@SummeEntnahme, GeldGezaehlt=@GeldGezaehlt, KontrolleJeton01=@KontrolleJeton01, KontrolleJeton02=@KontrolleJeton02, SummeKontrolle=@SummeKontrolle, " +
                        " GeaendertVon=@GeaendertVon, GeaendertAm=GETDATE(), Jeton01Wert=@Jeton01Wert, Jeton02Wert=@Jeton02Wert WHERE ErfassungID=@ErfassungID";

                    _Upd.AppendInParameter("Befueller", typeof(string), _Erfassung.Befueller);
                    _Upd.AppendInParameter("Bemerkung", typeof(string), _Erfassung.Bemerkung);
                    _Upd.AppendInParameter("Wechselgeld", typeof(decimal), _Erfassung.Wechselgeld);
                    _Upd.AppendInParameter("WechselgeldAusBargeld", typeof(bool), _Erfassung.WechselgeldAusBargeld);
                    _Upd.AppendInParameter("Testgeld", typeof(decimal), _Erfassung.Testgeld);
                    _Upd.AppendInParameter("TestgeldAusBargeld", typeof(bool), _Erfassung.TestgeldAusBargeld);
                    _Upd.AppendInParameter("Pfandgeld", typeof(decimal), _Erfassung.Pfandgeld);
                    _Upd.AppendInParameter("PfandgeldAusBargeld", typeof(bool), _Erfassung.PfandgeldAusBargeld);
                    _Upd.AppendInParameter("GeldEntnommen", typeof(decimal), _Erfassung.GeldEntnommen);
                    _Upd.AppendInParameter("AnzahlJeton01", typeof(decimal), _Erfassung.AnzahlJeton01);
                    _Upd.AppendInParameter("AnzahlJeton02", typeof(decimal), _Erfassung.AnzahlJeton02);
                    _Upd.AppendInParameter("SummeEntnahme", typeof(decimal), _Erfassung.SummeEntnahme);
                    _Upd.AppendInParameter("GeldGezaehlt", typeof(decimal), _Erfassung.GeldGezaehlt);
                    _Upd.AppendInParameter("KontrolleJeton01", typeof(decimal), _Erfassung.KontrolleJeton01);
                    _Upd.AppendInParameter("KontrolleJeton02", typeof(decimal), _Erfassung.KontrolleJeton02);
                    _Upd.AppendInParameter("SummeKontrolle", typeof(decimal), _Erfassung.SummeKontrolle);
                    // The editing user comes from the logged-in session, not from the view model.
                    _Upd.AppendInParameter("GeaendertVon", typeof(string), Mandant.MainDevice.UserName);
                    _Upd.AppendInParameter("Jeton01Wert", typeof(Decimal), _Erfassung.Jeton01Wert);
                    _Upd.AppendInParameter("Jeton02Wert", typeof(Decimal), _Erfassung.Jeton02Wert);

                    _Upd.AppendInParameter("ErfassungID", typeof(int), _Erfassung.ErfassungID);
                    _Upd.ExecuteNonQuery();

                    //Löschen aller Anwahlelement für neue Befüllung
                    _Upd = Mandant.MainDevice.GenericConnection.CreateCommand();
                    // All old selection rows go, because the loop below inserts the complete set
                    // again.
                    _Upd.CommandText = "DELETE FROM netObjektTourenplanungFuellzettelErfassungAnwahl WHERE ErfassungID=@ErfassungID";
                    _Upd.AppendInParameter("ErfassungID", typeof(int), _Erfassung.ErfassungID);
                    _Upd.ExecuteNonQuery();
                }
                else
                {
                    // The batch inserts and then returns SCOPE_IDENTITY() as an int column named
                    // ErfassungID. If @AngelegtAm is null, ISNULL stores the server time instead.
                    _Upd.CommandText = "INSERT INTO netObjektTourenplanungFuellzettelErfassung (FuellzettelID, Datum, IstInventur, Befueller, Bemerkung, Wechselgeld, WechselgeldAusBargeld, Testgeld, TestgeldAusBargeld, Pfandgeld, PfandgeldAusBargeld, GeldEntnommen, AnzahlJeton01, AnzahlJeton02, SummeEntnahme, GeldGezaehlt, KontrolleJeton01, KontrolleJeton02, SummeKontrolle, AngelegtVon, AngelegtAm, GeaendertVon, GeaendertAm, Jeton01Wert, Jeton02Wert) " +
                        "VALUES (@FuellzettelID, @Datum, @IstInventur, @Befueller, @Bemerkung, @Wechselgeld, @WechselgeldAusBargeld, @Testgeld, @TestgeldAusBargeld, @Pfandgeld, @PfandgeldAusBargeld, @GeldEntnommen, @AnzahlJeton01, @AnzahlJeton02, @SummeEntnahme, @GeldGezaehlt, @KontrolleJeton01, @KontrolleJeton02, @SummeKontrolle, @AngelegtVon, ISNULL(@AngelegtAm, GETDATE()), @GeaendertVon, GETDATE(), @Jeton01Wert, @Jeton02Wert); SELECT CAST(SCOPE_IDENTITY() AS int) AS ErfassungID";

                    _Upd.AppendInParameter("FuellzettelID", typeof(int), _Erfassung.FuellzettelID);
                    _Upd.AppendInParameter("Datum", typeof(DateTime), _Erfassung.Datum);
                    _Upd.AppendInParameter("IstInventur", typeof(bool), _Erfassung.IstInventur);
                    _Upd.AppendInParameter("Befueller", typeof(string), _Erfassung.Befueller);
                    _Upd.AppendInParameter("Bemerkung", typeof(string), _Erfassung.Bemerkung);
                    _Upd.AppendInParameter("Wechselgeld", typeof(decimal), _Erfassung.Wechselgeld);
                    _Upd.AppendInParameter("WechselgeldAusBargeld", typeof(bool), _Erfassung.WechselgeldAusBargeld);
                    _Upd.AppendInParameter("Testgeld", typeof(decimal), _Erfassung.Testgeld);
                    _Upd.AppendInParameter("TestgeldAusBargeld", typeof(bool), _Erfassung.TestgeldAusBargeld);
                    _Upd.AppendInParameter("Pfandgeld", typeof(decimal), _Erfassung.Pfandgeld);
                    _Upd.AppendInParameter("PfandgeldAusBargeld", typeof(bool), _Erfassung.PfandgeldAusBargeld);
                    _Upd.AppendInParameter("GeldEntnommen", typeof(decimal), _Erfassung.GeldEntnommen);
                    _Upd.AppendInParameter("AnzahlJeton01", typeof(decimal), _Erfassung.AnzahlJeton01);
                    _Upd.AppendInParameter("AnzahlJeton02", typeof(decimal), _Erfassung.AnzahlJeton02);
                    _Upd.AppendInParameter("SummeEntnahme", typeof(decimal), _Erfassung.SummeEntnahme);
                    _Upd.AppendInParameter("GeldGezaehlt", typeof(decimal), _Erfassung.GeldGezaehlt);
                    _Upd.AppendInParameter("KontrolleJeton01", typeof(decimal), _Erfassung.KontrolleJeton01);
                    _Upd.AppendInParameter("KontrolleJeton02", typeof(decimal), _Erfassung.KontrolleJeton02);
                    _Upd.AppendInParameter("SummeKontrolle", typeof(decimal), _Erfassung.SummeKontrolle);
                    _Upd.AppendInParameter("AngelegtVon", typeof(string), _Erfassung.AngelegtVon);
                    _Upd.AppendInParameter("AngelegtAm", typeof(DateTime), _Erfassung.AngelegtAm);
                    _Upd.AppendInParameter("GeaendertVon", typeof(string), Mandant.MainDevice.UserName);
                    _Upd.AppendInParameter("Jeton01Wert", typeof(Decimal), _Erfassung.Jeton01Wert);
                    _Upd.AppendInParameter("Jeton02Wert", typeof(Decimal), _Erfassung.Jeton02Wert);

                    // A reader is needed here, not ExecuteNonQuery, because the batch ends with a
                    // SELECT that returns the new ID.
                    using (IGenericReader _rdr = _Upd.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                    { 
                        if (_rdr.Read())
                        {
                            // The value can be null if the SELECT yields a null identity, and the
                            // check below turns that into an error.
                            _Erfassung.ErfassungID = _rdr.GetNullableInt32("ErfassungID");
                        }
                    }
                }

                // After an insert that did not return a positive ID, this throws inside the try
                // block. The catch then rolls back the header insert, so no rows are written that
                // point to a missing header.
                if (_Erfassung.ErfassungID.GetValueOrDefault(0) <= 0)
                    throw new Exception("Die Kopfdaten konnten nicht in netObjektTourenplanungFuellzettelErfassung eingefügt werden.");

                // jetzt die Anwahlpositionen anlegen
                _Upd = Mandant.MainDevice.GenericConnection.CreateCommand();
                // Each row repeats FuellzettelID and Datum from the header, and it stores both the
                // outgoing and return quantities in plain and base units, together with the
                // conversion factor.
                _Upd.CommandText = "INSERT INTO netObjektTourenplanungFuellzettelErfassungAnwahl (ErfassungID, Reihenfolge, FuellzettelID, Datum, ArtikelnummerElement, AnwahlBehaelter, IstBehaelter, Menge, MengeBasis, MengeRueck, MengeBasisRueck, UmrechnungsfaktorVK) " +
                    "VALUES (@ErfassungID, @Reihenfolge, @FuellzettelID, @Datum, @ArtikelnummerElement, @AnwahlBehaelter, @IstBehaelter, @Menge, @MengeBasis, @MengeRueck, @MengeBasisRueck, @UmrechnungsfaktorVK)";

                foreach (vmFuellzettel.AnwahlBehaelterKey _Key in _Erfassung.ErfassungAnwahl.Keys)
                {
                    vmErfassungAnwahl _Element = _Erfassung.ErfassungAnwahl[_Key];
                    _Upd.ClearParameters();
                    // Uses the ID from the update path or the one just read back from the insert.
                    _Upd.AppendInParameter("ErfassungID", typeof(int), _Erfassung.ErfassungID);
                    _Upd.AppendInParameter("Reihenfolge", typeof(int), _Element.Reihenfolge);
                    _Upd.AppendInParameter("FuellzettelID", typeof(Int32), _Erfassung.FuellzettelID);
                    _Upd.AppendInParameter("Datum", typeof(DateTime), _Erfassung.Datum);
                    _Upd.AppendInParameter("ArtikelnummerElement", typeof(String), _Element.ArtikelnummerElement);
                    _Upd.AppendInParameter("AnwahlBehaelter", typeof(String), _Element.AnwahlBehaelter);
                    _Upd.AppendInParameter("IstBehaelter", typeof(bool), _Element.IstBehaelter);
                    _Upd.AppendInParameter("Menge", typeof(decimal), _Element.MengeHin);
                    _Upd.AppendInParameter("MengeBasis", typeof(decimal), _Element.MengeBasisHin);
                    _Upd.AppendInParameter("MengeRueck", typeof(decimal), _Element.MengeRueck);
                    _Upd.AppendInParameter("MengeBasisRueck", typeof(decimal), _Element.MengeBasisRueck);
                    _Upd.AppendInParameter("UmrechnungsfaktorVK", typeof(decimal), _Element.UmrechnungsfaktorVK);
                    _Upd.ExecuteNonQuery();
                }

                //Kommit
                Mandant.MainDevice.GenericConnection.CommitTransaction();
            }
            catch (Exception)
            {
                // Rolls back the header change and any rows inserted so far.
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                // Rethrows the caught exception unchanged so the caller sees the original error.
                throw;
            }
        }

        /// <summary>
        /// Loads one money count row by ID, limited to the current Mandant. The LEFT JOINs still
        /// return the count when no matching object or counter reading exists, with Kto and the
        /// counter columns then empty.
        /// </summary>
        public zenlera.Vending.Tourenuebersicht.ViewModels.vmGeldzaehlung GetGeldZaehlung(int _ID)
        {
            using (var _DBReader = new SqlObjectReader<zenlera.Vending.Tourenuebersicht.ViewModels.vmGeldzaehlung>(Mandant.MainDevice.GenericConnection))
            {
                _DBReader.Command.CommandText = @"
                    SELECT gb.ID, gb.Objektnummer, zs.Stand, zs.ZaehlerID, zs.ZaehlerVersion, zs.AnzahlTest, gb.ZaehlerstandID, gb.Erfassung, gb.SummeScheine, gb.SummeMuenzen, gb.Befueller, gb.Jeton01, gb.Jeton02, gb.AbgeschlossenAm, o.Kto,
                        gb.SummeBargeldlos, gb.SummeRechnung, gb.SummeZuschuss, gb.SummeRueckverguetung, gb.WKz, gb.Kontrollzettelnummer, gb.M001, gb.M002, gb.M005, gb.M010, gb.M020, gb.M050, gb.M100, gb.M200, gb.M500
                    FROM netObjektGeldzaehlungBelege gb
                        LEFT JOIN netSMObjekte o ON o.Objektnummer=gb.Objektnummer AND o.Mandant=gb.Mandant
                        LEFT JOIN netSMObjekteZaehlerstaende zs ON zs.ID=gb.ZaehlerstandID
                    WHERE gb.ID=@ID AND gb.Mandant=@Mandant";
                // Together with the Mandant filter, an ID that belongs to another Mandant matches
                // no row.
                _DBReader.Command.AppendInParameter("ID", typeof(Int32), _ID);
                // The Mandant ID is passed as a short.
                _DBReader.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);

                // GetObject runs inside the using block, so the reader is disposed only after the
                // object has been built.
                return _DBReader.GetObject();
            }
        }
    }
}
