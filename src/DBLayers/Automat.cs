/*
 * Reads and writes the vending-machine object table netSMObjekte and the tables that hang off it:
 * filling articles and their selection slots, counter readings with their log, history rows, price
 * lookups and the object's customer and address assignment. Each method takes its connection,
 * commands and transactions from AppCore.Mandant, and most statements restrict rows with a Mandant
 * condition bound from AppCore.Mandant.Id. The class holds no state of its own, so results depend
 * only on the arguments and the current database contents. Methods that change filling articles or
 * selections also set FuellartikelDirty=1 on the object. SaveObjektAnwahlen and SaveZaehlerstaende
 * open their own transaction, and SaveZaehlerstand does so unless told not to; the other writers
 * run their statements without opening one.
 */
using zenlera.Vending.Automatenstamm;
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Automatenstamm.ViewModels;
using zenlera.Vending.Core;
using zenlera.Vending.Datensatzsuche.Models;
using zenlera.Vending.Datensatzsuche.ViewModels;
using zenlera.Vending.DBLayers;
using zenlera.Vending.Vertragsverwaltung;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.LagerEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Threading;

namespace zenlera.Vending.DBLayers
{
    /// <summary>
    /// Holds no fields, so any instance behaves the same; every call builds fresh commands from
    /// AppCore.Mandant and returns lists, single values or view models built straight from the
    /// reader rows.
    /// </summary>
    public class Automat
    {
        #region ... Automatensuche ...

        #region public List<vmAutomat> GetObjekte(Dispatcher _Dispatcher, vmAutomatensuche _vmAutomatensuche)
        /// <summary>
        /// Builds one SQL search over objects joined to customer, address and article, with
        /// optional filters taken from the search view model, and turns each result row into a
        /// vmAutomat bound to the given dispatcher.
        /// </summary>
        public List<vmAutomat> GetObjekte(Dispatcher _Dispatcher, vmAutomatensuche _vmAutomatensuche)
        {
            List<vmAutomat> retval = new List<vmAutomat>();
            // Created with empty text so that filter parameters can be appended while the WHERE
            // part is assembled; CommandText is assigned only afterwards, once all pieces are
            // known.
            var cmd = ((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection.CreateCommand(default(GenericCommandType), "", false);

            //where filter
            //===============================
            string filterClause = "";
            if (!string.IsNullOrWhiteSpace(_vmAutomatensuche.FilterText))
            {
                // A '*' not preceded by a backslash becomes the SQL wildcard '%', and an escaped
                // '\*' is turned back into a literal '*'. For example "AB*12" becomes "AB%12" and
                // "AB\*1" becomes "AB*1"; EnsureEndsWith is then called with '%' for the end of
                // the pattern.
                var filterText = System.Text.RegularExpressions.Regex.Replace(_vmAutomatensuche.FilterText, @"(?<!\\)" + System.Text.RegularExpressions.Regex.Escape("*"), "%");
                filterText = filterText.Replace(@"\*", "*");
                filterText = ExtensionMethods.EnsureEndsWith(filterText, "%");

                // Exactly one LIKE clause and one matching parameter is added for the chosen
                // filter kind. A FilterArt value not listed here adds no clause, so the filter
                // text then has no effect on the result.
                switch (_vmAutomatensuche.FilterArt)
                {
                    case vmAutomatensuche.FilterArten.Automatenkennung:
                        filterClause = " AND o.Objektkennung LIKE @Objektkennung";
                        cmd.AppendInParameter("Objektkennung", typeof(string), filterText);
                        break;
                    case vmAutomatensuche.FilterArten.Kundenbezeichnung:
                        filterClause = " AND k.Matchcode LIKE @KundeMatchcode";
                        cmd.AppendInParameter("KundeMatchcode", typeof(string), filterText);
                        break;
                    case vmAutomatensuche.FilterArten.Kundennummer:
                        filterClause = " AND k.Kto LIKE @KundeId";
                        cmd.AppendInParameter("KundeId", typeof(string), filterText);
                        break;
                    case vmAutomatensuche.FilterArten.Automatenbezeichnung:
                        filterClause = " AND o.Bezeichnung LIKE @Bezeichnung";
                        cmd.AppendInParameter("Bezeichnung", typeof(string), filterText);
                        break;
                    case vmAutomatensuche.FilterArten.Automatennummer:
                        filterClause = " AND o.Objektnummer LIKE @Objektnummer";
                        cmd.AppendInParameter("Objektnummer", typeof(string), filterText);
                        break;
                    case vmAutomatensuche.FilterArten.Automatenort:
                        filterClause = " AND a.Lieferort LIKE @Lieferort";
                        cmd.AppendInParameter("Lieferort", typeof(string), filterText);
                        break;
                    case vmAutomatensuche.FilterArten.Artikelnummer:
                        filterClause = " AND art.Artikelnummer LIKE @Artikelnummer";
                        cmd.AppendInParameter("Artikelnummer", typeof(string), filterText);
                        break;
                }
            }

            // Restricts the result to one customer account, independent of the text filter. The
            // clause is appended after the text filter, so both conditions apply together.
            if (!string.IsNullOrWhiteSpace(_vmAutomatensuche.Kundennummer))
                filterClause += " AND o.Kto=@Kto";

            // TOP(500) is inserted only when Max500 is set. The inner joins to KHKKontokorrent and
            // KHKAdressen drop objects without a customer, such as those emptied by
            // AutomatAbholung. The address used is the object's own one, or the customer's when
            // the object has none. The article is LEFT JOINed, so objects without an article still
            // appear. WhereClause is placed verbatim after the other conditions, so it has to
            // bring its own leading AND to form valid SQL.
            cmd.CommandText = @"
                SELECT " + (_vmAutomatensuche.Max500 ? " TOP(500)" : "") + @"
                 	o.Objektnummer, o.Objektkennung, o.Bezeichnung, o.Standort, o.Besuchsdauer,
                 	art.Artikelnummer, art.Matchcode AS ArtikelMatchcode,
                	k.Kto AS KundeId, k.Matchcode AS KundeMatchcode, k.USER_Farbe AS KundeFarbe,
                	a.Adresse AS AdresseId, a.LieferStrasse AS Lieferstrasse, a.LieferPLZ AS LieferPLZ, a.LieferOrt AS Lieferort, a.LieferLand AS Lieferland,
                	a.USER_Lat AS AdresseLatitude, a.USER_Lng AS AdresseLongitude
                FROM netSMObjekte o
                	JOIN KHKKontokorrent k ON k.kto=o.Kto AND k.Mandant=o.Mandant
                	JOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant
                	LEFT JOIN KHKArtikel art ON art.Artikelnummer=o.Artikelnummer AND art.Mandant=o.Mandant
                WHERE o.Mandant=@Mandant
                    " + (_vmAutomatensuche.ZeigeNurAktiveObjekte ? " AND o.Aktiv=-1" : "") + @"
                    " + (_vmAutomatensuche.ZeigeNurAktiveKunden ? " AND k.Aktiv=-1" : "") + @"
                    " + (_vmAutomatensuche.ZeigeNurAktiveAdressen ? " AND a.Aktiv=-1" : "") + @"
                    " + filterClause + @"
                    " + _vmAutomatensuche.WhereClause + @"
                 ORDER BY o.Objektkennung";
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            // Kto is bound on every call; the statement only refers to it when Kundennummer is
            // non-blank, because only then was the matching clause added above.
            cmd.AppendInParameter("Kto", typeof(string), _vmAutomatensuche.Kundennummer);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Each row is handed to the vmAutomat constructor together with the
                    // dispatcher, so the view model reads its own columns by the aliases chosen in
                    // the SELECT above.
                    retval.Add(new vmAutomat(_Dispatcher, reader));
                }
            }

            return retval;
        }
        #endregion

        #region public string GetObjektStandort(string _Objektnummer)
        /// <summary>Holt den Standort eines Objekts</summary>
        /// <param name="_Objektnummer">Die Objektnummer.</param>
        public string GetObjektStandort(string _Objektnummer)
        {
            // Returns null when no object with this number exists for the current Mandant; only
            // the first row is read.
            IGenericCommand cmd = AppCore.Mandant.CreateCommand("SELECT Standort FROM netSMObjekte WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant");
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                    return reader.GetString("Standort");
            }

            return null;
        }
        #endregion

        #endregion

        #region ... Anwahlen ...

        #region internal void SaveObjektAnwahlen(vmAnwahlenBearbeiten _vmAnwahlenBearbeiten)
        /// <summary>
        /// Replaces the complete set of filling articles and selection slots of one object with the
        /// rows held by the view model. Validation runs first, and the delete and insert steps
        /// happen in one transaction.
        /// </summary>
        internal void SaveObjektAnwahlen(vmAnwahlenBearbeiten _vmAnwahlenBearbeiten)
        {
            //Eingaben prüfen
            //=======================================================
            for (int k = 0; k < _vmAnwahlenBearbeiten.Anwahlen.Count; k++)
            {
                var anwa1 = _vmAnwahlenBearbeiten.Anwahlen[k];

                // Validation happens before the transaction starts, so an invalid row aborts the
                // save with a MessageException before anything has been written.
                if (string.IsNullOrWhiteSpace(anwa1.Anwahl))
                    throw new MessageException("Bitte tragen Sie in jeder Zeile eine Anwahl ein");
                if (string.IsNullOrWhiteSpace(anwa1.Artikelnummer))
                    throw new MessageException("Bitte tragen Sie in Anwahl \"" + anwa1.Anwahl + "\" eine Artikelnummer ein");

                //Prüfen, ob im gleichen Artikel die Preise identisch sind
                for (int i = 0; i < _vmAnwahlenBearbeiten.Anwahlen.Count; i++)
                {
                    var anwa2 = _vmAnwahlenBearbeiten.Anwahlen[i];
                    // Rows with different IDs but the same article must carry the same Preis1,
                    // because only one filling-article row per article is written and it takes its
                    // price from the first row of the group. Example: slot 11 and slot 12 both
                    // hold article 100, at 1.50 and 1.60; this throws. Anwahl values are not
                    // compared with each other, so duplicate slot names reach the INSERT.
                    if (anwa1.ID != anwa2.ID && anwa1.Artikelnummer == anwa2.Artikelnummer)
                    {
                        //Preis 1
                        if (anwa1.Preis1 != anwa2.Preis1)
                            throw new MessageException("Das Feld \"Preis 1\" unterscheidet sich im Artikel \"" + anwa1.Artikelnummer + " - " + anwa1.Matchcode + "\"");
                    }
                }
            }

            try
            {
                // Opened only after validation has passed; any exception from here on rolls back
                // every delete, update and insert below.
                AppCore.Mandant.BeginTransaction();

                //Alle bestehenden löschen
                IGenericCommand cmd = AppCore.Mandant.CreateCommand();
                // Selection rows are deleted before the filling-article rows they are joined to by
                // Objektnummer and Artikelnummer. Because the rows are rebuilt from scratch,
                // column values not supplied by the view model are not carried over.
                cmd.CommandText = "DELETE FROM netSMObjekteFuellartikelAnwahl WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                cmd.AppendInParameter("Objektnummer", typeof(string), _vmAnwahlenBearbeiten.Objektnummer);
                cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                cmd.ExecuteNonQuery();
                cmd = AppCore.Mandant.CreateCommand();
                cmd.CommandText = "DELETE FROM netSMObjekteFuellartikel WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                cmd.AppendInParameter("Objektnummer", typeof(string), _vmAnwahlenBearbeiten.Objektnummer);
                cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                cmd.ExecuteNonQuery();

                cmd = AppCore.Mandant.CreateCommand();
                // Marks the object's filling articles as changed, in the same transaction as the
                // rewrite.
                cmd.CommandText = "UPDATE netSMObjekte SET FuellartikelDirty=1 WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                cmd.AppendInParameter("Objektnummer", typeof(string), _vmAnwahlenBearbeiten.Objektnummer);
                cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                cmd.ExecuteNonQuery();

                //Einfügen
                cmd = AppCore.Mandant.CreateCommand();
                cmd.CommandText = @"INSERT INTO netSMObjekteFuellartikel (Objektnummer, Artikelnummer, Mandant, Basis, VorschlagMenge, Preis1, Preis2, Rueckverguetung1, Rueckverguetung2, 
                                                Zuschuss1, Zuschuss2, ProvisionProzent, ProvisionEuro, Pfandbetrag1, Pfandbetrag2) 
                                            VALUES (@Objektnummer, @Artikelnummer, @Mandant, @Basis, @VorschlagMenge, @Preis1, @Preis2, @Rueckverguetung1, @Rueckverguetung2, 
                                                @Zuschuss1, @Zuschuss2, @ProvisionProzent, @ProvisionEuro, @Pfandbetrag1, @Pfandbetrag2)";
                IGenericCommand cmdA = AppCore.Mandant.CreateCommand();
                cmdA.CommandText = @"INSERT INTO netSMObjekteFuellartikelAnwahl (Objektnummer, Artikelnummer, Mandant, Anwahl, Bemerkung, BehaelterTyp, Kapazitaet, ReferenzTelemetrie)
                                                VALUES (@Objektnummer, @Artikelnummer, @Mandant, @Anwahl, @Bemerkung, @BehaelterTyp, @Kapazitaet, @ReferenzTelemetrie)";
                // One filling-article row is written per distinct article, then one selection row
                // for each slot holding that article. Example: slots 11, 12 with article 100 and
                // slot 13 with article 200 give two filling-article rows and three selection rows.
                // An empty list only deletes.
                foreach (var item in _vmAnwahlenBearbeiten.Anwahlen.GroupBy(x => x.Artikelnummer))
                {
                    cmd.ClearParameters();

                    cmd.AppendInParameter("Objektnummer", typeof(string), _vmAnwahlenBearbeiten.Objektnummer);
                    cmd.AppendInParameter("Artikelnummer", typeof(string), item.Key);
                    cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                    // Only Preis1 is taken from the view model; Basis is written as false and
                    // every other amount column as null.
                    cmd.AppendInParameter("Basis", typeof(bool), false);
                    cmd.AppendInParameter("VorschlagMenge", typeof(decimal), null);
                    cmd.AppendInParameter("Preis1", typeof(decimal), item.First().Preis1);
                    cmd.AppendInParameter("Preis2", typeof(decimal), null);
                    cmd.AppendInParameter("Rueckverguetung1", typeof(decimal), null);
                    cmd.AppendInParameter("Rueckverguetung2", typeof(decimal), null);
                    cmd.AppendInParameter("Zuschuss1", typeof(decimal), null);
                    cmd.AppendInParameter("Zuschuss2", typeof(decimal), null);
                    cmd.AppendInParameter("ProvisionProzent", typeof(decimal), null);
                    cmd.AppendInParameter("ProvisionEuro", typeof(decimal), null);
                    cmd.AppendInParameter("Pfandbetrag1", typeof(decimal), null);
                    cmd.AppendInParameter("Pfandbetrag2", typeof(decimal), null);
                    cmd.ExecuteNonQuery();

                    // The same command object is reused for each slot; ClearParameters removes the
                    // previous slot's values before new ones are appended.
                    foreach (var item2 in item)
                    {
                        cmdA.ClearParameters();
                        cmdA.AppendInParameter("Objektnummer", typeof(string), _vmAnwahlenBearbeiten.Objektnummer);
                        cmdA.AppendInParameter("Artikelnummer", typeof(string), item.Key);
                        cmdA.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                        cmdA.AppendInParameter("Anwahl", typeof(string), item2.Anwahl);
                        cmdA.AppendInParameter("Bemerkung", typeof(string), item2.Bemerkung);
                        cmdA.AppendInParameter("BehaelterTyp", typeof(int), item2.BehaelterID);
                        cmdA.AppendInParameter("Kapazitaet", typeof(decimal), item2.Kapazitaet);
                        cmdA.AppendInParameter("ReferenzTelemetrie", typeof(string), item2.ReferenzTelemetrie);
                        cmdA.ExecuteNonQuery();
                    }
                }

                AppCore.Mandant.CommitTransaction();
            }
            catch
            {
                // Rolls back and rethrows with a bare throw, so the caller sees the original
                // exception and its stack trace.
                AppCore.Mandant.RollbackTransaction();
                throw;
            }
        }

        #endregion

        #region public void AutomatAbholung(Beleg _Beleg, BelegPosition _Pos)

        /// <summary>Aktualisiert die Automatendaten bei einer Abholung</summary>
        /// <param name="_Beleg">Das Objekt des Belegs der gerebuht wird</param>
        /// <param name="_Pos">Die Positon des Belegs, welche den Beleg trigert</param>
        public void AutomatAbholung(Beleg _Beleg, BelegPosition _Pos)
        {
            // Called for a document position that records a pickup; the object number and contract
            // come from the position's USER_Objektnummer and USER_Vertrag properties.
            string objektnummer = _Pos.get_UserProperty("USER_Objektnummer").ToString();
            int? vertrag = _Pos.get_UserProperty("USER_Vertrag").ToInt();

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Removes the object's customer, address, contract and location. After this, the inner
            // join on KHKKontokorrent in GetObjekte no longer returns the object.
            cmd.CommandText = "UPDATE netSMObjekte SET Kto=NULL, Adresse=NULL, Vereinbarung=NULL, Standort=NULL WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();

            // A contract history entry is written only for a contract number above zero; a missing
            // or zero contract skips it.
            if(vertrag.GetValueOrDefault(0) > 0)
                AppCore.DBLayerV.WriteVertragHistorie(vertrag.Value, VertragAenderungTyp.AutomatAbholung, "Automat " + objektnummer, null, false, _Pos.Handle);
        }
        #endregion

        #region internal void AutomatAufstellung(Beleg _Beleg, BelegPosition _Pos)
        /// <summary>Aktualisiert die Automatendaten bei einer Aufstellung</summary>
        /// <param name="_Beleg">Das Objekt des Belegs der gerebuht wird</param>
        /// <param name="_Pos">Die Positon des Belegs, welche den Beleg trigert</param>
        internal void AutomatAufstellung(Beleg _Beleg, BelegPosition _Pos)
        {
            // Counterpart of AutomatAbholung: assigns the document's account and delivery address,
            // together with the position's contract and reserve flag, to the object.
            string objektnummer = _Pos.get_UserProperty("USER_Objektnummer").ToString();
            int? vertrag = _Pos.get_UserProperty("USER_Vertrag").ToInt();

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Inbetriebnahme keeps its first value. If it is empty, the document's Liefertermin is
            // stored; an object that was set up before keeps its original date when it is set up
            // again. Standort is not written here.
            cmd.CommandText = "UPDATE netSMObjekte SET Kto=@Kto, Adresse=@Adresse, Vereinbarung=@Vereinbarung, Reserve=@Reserve, Inbetriebnahme=ISNULL(Inbetriebnahme, @Inbetriebnahme) WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Kto", typeof(string), _Beleg.A0Konto);
            cmd.AppendInParameter("Adresse", typeof(int), _Beleg.A1AdressNummer);
            cmd.AppendInParameter("Vereinbarung", typeof(int), vertrag);
            // The USER_Reserve property goes through ToInt and is bound with type bool.
            cmd.AppendInParameter("Reserve", typeof(bool), _Pos.get_UserProperty("USER_Reserve").ToInt());
            cmd.AppendInParameter("Inbetriebnahme", typeof(DateTime), _Beleg.Liefertermin);
            cmd.AppendInParameter("Objektnummer", typeof(string), objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();

            if (vertrag.GetValueOrDefault(0) > 0)
                AppCore.DBLayerV.WriteVertragHistorie(vertrag.Value, VertragAenderungTyp.AutomatAufstellung, "Automat " + objektnummer, null, false, _Pos.Handle);
        }
        #endregion

        #region public void WriteHistorieLagerbewegung(string _Objektnummer, LagerplatzBuchung _Lagerplatzbuchung)
        /// <summary>Fügt einen Eintrag in die Objekte-Historie hinzu, nachdem ein Beleg verbucht wurde</summary>
        public void WriteHistorieLagerbewegung(string _Objektnummer, LagerplatzBuchung _Lagerplatzbuchung)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // INSERT ... SELECT writes one history row per stock-place posting with this
            // BuchungsID, so nothing is inserted when no posting matches. The job number fills
            // both BelID and Belegnummer, the quantity is fixed at 1.0, and the movement type's
            // description becomes Belegart.
            cmd.CommandText = @"INSERT INTO netSMObjekteHistorie (Mandant, Objektnummer, Typ, BelID, Belegdatum, Belegnummer, Artikelnummer, Bezeichnung1, MengeBasis, MengeBasisEinheit, Bearbeiter, Belegart) 
                                        SELECT lb.Mandant, @Objektnummer, 5000, lbj.Job, lbj.Erfassungsdatum, lbj.Job, lb.Artikelnummer, a.Bezeichnung1, 1.0, a.Lagermengeneinheit, lbj.Benutzer, @Belegart
                                        FROM KHKLagerplatzbuchungen lb
	                                        JOIN KHKLagerplatzbuchungenJobs lbj ON lbj.Job=lb.Job AND lbj.Mandant=lb.Mandant
                                            JOIN KHKArtikel a ON a.Artikelnummer=lb.Artikelnummer AND a.Mandant=lb.Mandant
                                        WHERE lb.BuchungsID=@BuchungsID AND lb.Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Belegart", typeof(string), _Lagerplatzbuchung.BewegungsartBezeichnung);
            cmd.AppendInParameter("BuchungsID", typeof(int), _Lagerplatzbuchung.BuchungsHandle);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();
        }
        #endregion

        #endregion
        #region ... Zaehlerstände ...
        internal void SaveZaehlerstand(vmZaehlerstandserfassung _ViewModel, bool _MitTransaktion = true)
        {
            // Returns silently without writing when the object, the counter or the reading value
            // is missing.
            if (_ViewModel.Automat == null || _ViewModel.Zaehler == null || !_ViewModel.Zaehlerstand.HasValue) return;

            try
            {
                // With _MitTransaktion false, the caller is responsible for the transaction, so
                // this insert can be part of a larger unit of work that commits or rolls back as a
                // whole.
                if (_MitTransaktion) AppCore.Mandant.BeginTransaction();

                IGenericCommand cmd = AppCore.Mandant.CreateCommand();
                // The reading is stored under the counter's highest version in
                // netSMObjekteZaehler, or version 1 when the object has no such counter row. This
                // is the same fallback GetZaehlerVersion uses. SCOPE_IDENTITY returns the ID of
                // the row just inserted.
                cmd.CommandText = @"INSERT INTO netSMObjekteZaehlerStaende (Objektnummer, ZaehlerID, Mandant, Datum, Stand, AnzahlTest, Bemerkung, Erfasser, ZaehlerVersion) VALUES
                                                (@Objektnummer, @ZaehlerID, @Mandant, @Datum, @Stand, @AnzahlTest, @Bemerkung, @Erfasser,
                                                (ISNULL((SELECT TOP(1) ZaehlerVersion FROM netSMObjekteZaehler WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant AND ZaehlerID=@ZaehlerID ORDER BY ZaehlerVersion DESC), 1)));
                                            SELECT CAST(SCOPE_IDENTITY() AS int) AS ID";
                cmd.AppendInParameter("Objektnummer", typeof(string), _ViewModel.Objektnummer);
                cmd.AppendInParameter("ZaehlerID", typeof(int), _ViewModel.Zaehler.ZaehlerID);
                cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                cmd.AppendInParameter("Datum", typeof(DateTime), _ViewModel.Datum?.Date);
                cmd.AppendInParameter("Stand", typeof(decimal), _ViewModel.Zaehlerstand);
                cmd.AppendInParameter("AnzahlTest", typeof(decimal), _ViewModel.AnzahlTest);
                cmd.AppendInParameter("Bemerkung", typeof(string), _ViewModel.Bemerkung);
                // The view model's user name takes precedence; the logged-in user is the fallback.
                cmd.AppendInParameter("Erfasser", typeof(string), _ViewModel.UserName ?? AppCore.Mandant.Benutzer.Name);

                // Without a WKV history ID the identity result is not needed, so the command runs
                // without reading it. Otherwise the new reading ID is read and linked.
                if (_ViewModel.WKVVerlaufID.GetValueOrDefault(0) == 0)
                    cmd.ExecuteNonQuery();
                else
                {
                    using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
                    {
                        if (reader.Read())
                        {
                            int zaehlerstandID = reader.GetInt32("ID");

                            //Dirket am WKVVerlauf aktualisieren (ohne Service)
                            cmd = AppCore.Mandant.CreateCommand();
                            // Writes the reading date and the new reading's ID directly into the
                            // WKV history row identified by WKVVerlaufID; nothing is updated if
                            // the insert returned no row.
                            cmd.CommandText = "UPDATE netSMObjekteWKVVerlauf SET Datum=@Datum, ZaehlerstandID=@ZaehlerstandID WHERE ID=@ID";
                            cmd.AppendInParameter("Datum", typeof(DateTime), _ViewModel.Datum?.Date);
                            cmd.AppendInParameter("ZaehlerstandID", typeof(int), zaehlerstandID);
                            cmd.AppendInParameter("ID", typeof(int), _ViewModel.WKVVerlaufID);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                if (_MitTransaktion) AppCore.Mandant.CommitTransaction();
            }
            catch
            {
                if (_MitTransaktion) AppCore.Mandant.RollbackTransaction();
                throw;
            }
        }
        #endregion


        #region internal List<vmAnwahl> GetObjektAnwahlen(vmAnwahlenBearbeiten _Parent)

        internal List<vmAnwahl> GetObjektAnwahlen(vmAnwahlenBearbeiten _Parent)
        {
            // Loads the object's selection slots, each with the article's Matchcode and Preis1
            // from the filling-article row; the view model passed in becomes the parent of every
            // loaded vmAnwahl. Slots without a matching filling-article or article row are not
            // returned.
            using (SqlListReader<vmAnwahl> reader = new SqlListReader<vmAnwahl>(((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection, _Parent))
            {
                reader.Command.CommandText = @"SELECT fa.Artikelnummer, a.Matchcode, f.Preis1, fa.Anwahl, fa.BehaelterTyp, fa.Kapazitaet, fa.Bemerkung, fa.ReferenzTelemetrie
                                                        FROM netSMObjekteFuellartikel f
	                                                        JOIN netSMObjekteFuellartikelAnwahl fa ON fa.Objektnummer=f.Objektnummer AND fa.Artikelnummer=f.Artikelnummer AND fa.Mandant=f.Mandant
	                                                        JOIN KHKArtikel a ON a.Artikelnummer=f.Artikelnummer AND a.Mandant=f.Mandant
                                                        WHERE f.Objektnummer=@Objektnummer AND f.Mandant=@Mandant
                                                        ORDER BY fa.Anwahl";
                reader.Command.AppendInParameter("Objektnummer", typeof(string), _Parent.Objektnummer);
                reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                return reader.GetList();
            }
        }

        #endregion

        #region public List<vmZaehlerstand> GetZaehlerstaende(string _Objektnummer)
        public List<vmZaehlerstand> GetZaehlerstaende(string _Objektnummer)
        {
            List<vmZaehlerstand> retval = new List<vmZaehlerstand>();

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // The left joins keep readings whose counter master row or money-count row is missing.
            // Rows are grouped by counter, with the newest version first and, within a version,
            // the highest reading first. ZaehlerNKS defaults to 0 decimal places.
            cmd.CommandText = @"SELECT zs.ID, zs.ZaehlerID, zs.ZaehlerVersion, z.Bezeichnung1 AS ZaehlerBezeichnung,
	                                        ISNULL(z.NKS, 0) AS ZaehlerNKS, zs.Datum, zs.Erfassungsdatum, zs.Erfasser, zs.Stand, zs.AnzahlTest, zs.Bemerkung,
											gb.AbgeschlossenVon AS GeldzaehlungAbgeschlossenVon, gb.AbgeschlossenAm AS GeldzaehlungAbgeschlossenAm
                                        FROM netSMObjekteZaehlerStaende zs
	                                        LEFT JOIN netSMZaehler z ON z.ZaehlerID=zs.ZaehlerID
											LEFT JOIN netObjektGeldzaehlungBelege gb ON gb.ZaehlerstandID=zs.ID
                                        WHERE zs.Objektnummer=@Objektnummer AND zs.Mandant=@Mandant
                                        ORDER BY zs.ZaehlerID, zs.ZaehlerVersion DESC, Stand DESC";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    retval.Add(new vmZaehlerstand(reader));
                }
            }

            return retval;
        }
        #endregion
        #region public void SaveZaehlerstaende(ObservableCollection<vmZaehlerstand> _Zaehlerstaende)
        public void SaveZaehlerstaende(ObservableCollection<vmZaehlerstand> _Zaehlerstaende)
        {
            // An empty collection returns before any transaction is opened.
            if (_Zaehlerstaende.Count == 0) return;

            try
            {
                AppCore.Mandant.BeginTransaction();

                IGenericCommand cmd = AppCore.Mandant.CreateCommand();
                cmd.CommandText = @"UPDATE netSMObjekteZaehlerStaende SET Stand=@Stand, AnzahlTest=@AnzahlTest, ZaehlerVersion=@ZaehlerVersion WHERE ID=@ID";
                foreach (var item in _Zaehlerstaende)
                {
                    // Only readings flagged Dirty are written and logged; unchanged rows are
                    // skipped.
                    if (!item.Dirty) continue;

                    cmd.ClearParameters();
                    cmd.AppendInParameter("Stand", typeof(decimal), item.Stand);
                    cmd.AppendInParameter("AnzahlTest", typeof(decimal), item.AnzahlTest);
                    cmd.AppendInParameter("ZaehlerVersion", typeof(int), item.ZaehlerVersion);
                    cmd.AppendInParameter("ID", typeof(int), item.ID);
                    cmd.ExecuteNonQuery();

                    // The log row is written inside the same transaction, so an update and its log
                    // entry are committed or rolled back together.
                    writeZaehlerstandLog(item);
                }

                AppCore.Mandant.CommitTransaction();
            }
            catch
            {
                AppCore.Mandant.RollbackTransaction();
                throw;
            }
        }
        #endregion

        private void writeZaehlerstandLog(vmZaehlerstand _Zaehlerstand)
        {
            var sb = new StringBuilder();
            // Old and new values are formatted with the counter's decimal places using the "N"
            // format of the current culture. Example with ZaehlerNKS 2 in an English culture: old
            // 100 and new 105.5 give "Stand: 100.00 => 105.50;".
            sb.Append("Stand: " + _Zaehlerstand.StandAlt.ToString(string.Format("N{0}", _Zaehlerstand.ZaehlerNKS))); 
            sb.Append(" => " + _Zaehlerstand.Stand.ToString(string.Format("N{0}", _Zaehlerstand.ZaehlerNKS)) + ";");
            sb.Append("Anzahl Test: " + _Zaehlerstand.AnzahlTestAlt.ToString(string.Format("N{0}", _Zaehlerstand.ZaehlerNKS)));
            sb.Append(" => " + _Zaehlerstand.AnzahlTest.ToString(string.Format("N{0}", _Zaehlerstand.ZaehlerNKS)));
            // No separator is appended after the AnzahlTest part, so the version text follows it
            // directly, for example "... => 2.00Zählerversion: 1 => 2".
            sb.Append(string.Format("Zählerversion: {0}", _Zaehlerstand.ZaehlerVersionAlt));
            sb.Append(string.Format(" => {0}", _Zaehlerstand.ZaehlerVersion));

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "INSERT INTO netSMObjekteZaehlerStaendeLog (ZaehlerstandID, Benutzer, Text) VALUES (@ZaehlerstandID, @Benutzer, @Text)";
            cmd.AppendInParameter("ZaehlerstandID", typeof(int), _Zaehlerstand.ID);
            cmd.AppendInParameter("Benutzer", typeof(string), AppCore.Mandant.Benutzer.Name);
            cmd.AppendInParameter("Text", typeof(string), sb.ToString());
            cmd.ExecuteNonQuery();
        }
        #region ... WebService ...

        /// <summary>
        /// Resolves free input to one object. It tries a prefix match on Objektkennung first, then
        /// on Objektnummer. Found sets _Objektnummer; FoundMultiple sets _FilterArt to the column
        /// that matched several objects, so a search list can be opened with that filter.
        /// </summary>
        public SearchResult FindAutomat(out string _Objektnummer, out vmAutomatensuche.FilterArten? _FilterArt, string _Matchcode)
        {
            _Objektnummer = null;
            _FilterArt = null;

            //Objektkennung
            IGenericCommand cmd = ((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection.CreateSqlStringCommand();
            // The aggregate always returns one row. With exactly one match, MIN(Objektnummer) is
            // that object's number. '%' and '_' in the input act as LIKE wildcards, and a null
            // input becomes "%" in C#, which matches every object.
            cmd.CommandText = "SELECT MIN(Objektnummer) AS Objektnummer, COUNT(Objektnummer) AS Anzahl FROM netSMObjekte WHERE Objektkennung LIKE @Matchcode AND Mandant=@Mandant";
            cmd.AppendInParameter("Matchcode", typeof(string), _Matchcode + "%");
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                {
                    // Example: input "A1" against kennungen "A10" and "A11" gives Anzahl 2, so the
                    // result is FoundMultiple with Automatenkennung. With Anzahl 0, control falls
                    // through to the Objektnummer lookup. A single kennung match wins even if the
                    // object-number lookup would have matched differently.
                    if (reader.GetInt32("Anzahl") == 1)
                    {
                        _Objektnummer = reader.GetString("Objektnummer");
                        return SearchResult.Found;
                    }
                    else if (reader.GetInt32("Anzahl") > 1)
                    {
                        _FilterArt = vmAutomatensuche.FilterArten.Automatenkennung;
                        return SearchResult.FoundMultiple;
                    }
                }
            }

            //Objektnummer
            cmd = ((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection.CreateSqlStringCommand();
            // Reached only when no Objektkennung matched; the same count logic then applies to the
            // object number.
            cmd.CommandText = "SELECT MIN(Objektnummer) AS Objektnummer, COUNT(Objektnummer) AS Anzahl FROM netSMObjekte WHERE Objektnummer LIKE @Matchcode AND Mandant=@Mandant";
            cmd.AppendInParameter("Matchcode", typeof(string), _Matchcode + "%");
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                {
                    if (reader.GetInt32("Anzahl") == 1)
                    {
                        _Objektnummer = reader.GetString("Objektnummer");
                        return SearchResult.Found;
                    }
                    else if (reader.GetInt32("Anzahl") > 1)
                    {
                        _FilterArt = vmAutomatensuche.FilterArten.Automatennummer;
                        return SearchResult.FoundMultiple;
                    }
                }
            }

            // Neither lookup matched anything; both out values stay null.
            return SearchResult.NotFound;
        }

        public Automatenstamm.Models.Automat GetAutomat(string _Objektnummer, bool _MitFuellartikel = false, bool _MitZaehler = false)
        {
            IGenericCommand cmd = ((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection.CreateSqlStringCommand();
            // The ReadUncommitted hint reads without waiting for locks held by other transactions
            // and can return data they have not committed. The left joins still return objects
            // that have no group or customer.
            cmd.CommandText = @"SELECT o.Objektnummer, o.Objektkennung, o.Bezeichnung, og.Bezeichnung AS Objektgruppe, o.FuellrhythmusAlleWochen, o.FuellrhythmusJeTage, o.Verkaufstage, o.Artikelnummer,
                                            o.Kto, o.Adresse, o.Standort, o.Befueller, o.ErfassungFuellartikel, o.Seriennummer, k.Matchcode AS KundeMatchcode,
                                            o.TelemetrieKennung, o.TelemetrieTyp, o.FuellartikelSortierung
                                        FROM netSMObjekte o WITH (ReadUncommitted)
                                            LEFT JOIN netSMObjekteGruppen og ON og.Objektgruppe=o.Objektgruppe
                                            LEFT JOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant
                                        WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                    return new Automatenstamm.Models.Automat(reader, _MitFuellartikel, _MitZaehler);
            }

            return null;
        }

        public List<Automatenstamm.Models.Automat> GetVensoftAutomaten(string _ObjektkennungVon, string _ObjektkennungBis, bool _MitFuellartikel = false, bool _MitZaehler = false)
        {
            List<Automatenstamm.Models.Automat> retval = new List<Automatenstamm.Models.Automat>();

            IGenericCommand cmd = ((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection.CreateSqlStringCommand();
            // Only active objects whose TelemetrieTyp is the text 'Vensoft' are returned. The
            // bounds are inclusive text comparisons, so Von "A100" and Bis "A199" also include
            // "A1000". A blank bound adds no condition.
            cmd.CommandText = @"SELECT o.Objektnummer, o.Objektkennung, o.Bezeichnung, og.Bezeichnung AS Objektgruppe, o.FuellrhythmusAlleWochen, o.FuellrhythmusJeTage, o.Verkaufstage, o.Artikelnummer,
                                            o.Kto, o.Adresse, o.Standort, o.Befueller, o.ErfassungFuellartikel, o.Seriennummer, k.Matchcode AS KundeMatchcode,
                                            o.TelemetrieKennung, o.TelemetrieTyp, o.FuellartikelSortierung
                                        FROM netSMObjekte o WITH (ReadUncommitted)
                                            LEFT JOIN netSMObjekteGruppen og ON og.Objektgruppe=o.Objektgruppe
                                            LEFT JOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant
                                        WHERE o.Mandant=@Mandant AND o.TelemetrieTyp='Vensoft' AND o.Aktiv=-1
                                            " + (!string.IsNullOrWhiteSpace(_ObjektkennungVon) ? " AND o.Objektkennung >= @ObjektkennungVon" : null) + @"
                                            " + (!string.IsNullOrWhiteSpace(_ObjektkennungBis) ? " AND o.Objektkennung <= @ObjektkennungBis" : null);
            // Both bound parameters are appended on every call, even when their clause was left
            // out because the bound is blank.
            cmd.AppendInParameter("ObjektkennungVon", typeof(string), _ObjektkennungVon);
            cmd.AppendInParameter("ObjektkennungBis", typeof(string), _ObjektkennungBis);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while(reader.Read())
                    retval.Add(new Automatenstamm.Models.Automat(reader, _MitFuellartikel, _MitZaehler));
            }

            return retval;
        }

        public List<Abrechnung.Models.Automat> GetAbrechnungAutomaten(Abrechnung.Zaehlerstandsabrechnung _Abrechnung)
        {
            List<Abrechnung.Models.Automat> retval = new List<Abrechnung.Models.Automat>();

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // The inner join to KHKKontokorrent limits the result to objects with a customer.
            // o.Kto is read a second time as Rechnungsempfaenger. The ORDER BY groups the objects
            // by customer, then address, then object number. Each range bound is optional and
            // inclusive.
            cmd.CommandText = @"SELECT o.Objektnummer, o.Objektkennung, o.Bezeichnung, o.Kto, o.Adresse, o.Standort, o.Befueller, k.Matchcode AS KundeMatchcode,
                                            k.Preiskennzeichen AS PreiskennzeichenZaehlerAbrechnung, o.Kto AS Rechnungsempfaenger
                                        FROM netSMObjekte o
                                            JOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant
                                        WHERE o.Mandant=@Mandant"
                                            + (!string.IsNullOrWhiteSpace(_Abrechnung.KundeVon) ? " AND o.Kto >= @KundeVon" : null)
                                            + (!string.IsNullOrWhiteSpace(_Abrechnung.KundeBis) ? " AND o.Kto <= @KundeBis" : null)
                                            + (_Abrechnung.AdresseVon.HasValue ? " AND o.Adresse >= @AdresseVon" : null)
                                            + (_Abrechnung.AdresseBis.HasValue ? " AND o.Adresse <= @AdresseBis" : null)
                                            + (!string.IsNullOrWhiteSpace(_Abrechnung.ObjektnummerVon) ? " AND o.Objektnummer >= @ObjektnummerVon" : null)
                                            + (!string.IsNullOrWhiteSpace(_Abrechnung.ObjektnummerBis) ? " AND o.Objektnummer <= @ObjektnummerBis" : null)
                                            + " ORDER BY o.Kto, o.Adresse, o.Objektnummer";
            cmd.AppendInParameter("KundeVon", typeof(string), _Abrechnung.KundeVon);
            cmd.AppendInParameter("KundeBis", typeof(string), _Abrechnung.KundeBis);
            cmd.AppendInParameter("AdresseVon", typeof(int), _Abrechnung.AdresseVon);
            cmd.AppendInParameter("AdresseBis", typeof(int), _Abrechnung.AdresseBis);
            cmd.AppendInParameter("ObjektnummerVon", typeof(string), _Abrechnung.ObjektnummerVon);
            cmd.AppendInParameter("ObjektnummerBis", typeof(string), _Abrechnung.ObjektnummerBis);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    retval.Add(new Abrechnung.Models.Automat(reader, _Abrechnung.Datum));
            }

            return retval;
        }

        public void SetZaehlerstandBelPosIDs(Abrechnung.Models.Zaehlerstand _Zaehlerstand)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Stores the three document-position IDs created for one counter reading; a null ID in
            // the model clears the column.
            cmd.CommandText = "UPDATE netSMObjekteZaehlerStaende SET BelPosIDZuschuss=@BelPosIDZuschuss, BelPosIDRueckverguetung=@BelPosIDRueckverguetung, BelPosIDSonstiges=@BelPosIDSonstiges WHERE ID=@ID AND Mandant=@Mandant";
            cmd.AppendInParameter("BelPosIDZuschuss", typeof(int), _Zaehlerstand.BelPosIDZuschuss);
            cmd.AppendInParameter("BelPosIDRueckverguetung", typeof(int), _Zaehlerstand.BelPosIDRueckverguetung);
            cmd.AppendInParameter("BelPosIDSonstiges", typeof(int), _Zaehlerstand.BelPosIDSonstiges);
            cmd.AppendInParameter("ID", typeof(int), _Zaehlerstand.ID);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();
        }

        public List<Automatenstamm.Models.Fuellartikel> GetFuellartikel(Automatenstamm.Models.Automat _Automat)
        {
            using (SqlListReader<Automatenstamm.Models.Fuellartikel> reader = new SqlListReader<Automatenstamm.Models.Fuellartikel>(((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection, _Automat))
            {
                // HatRezeptur is -1 when the article appears as Stueckliste in
                // KHKArtikelStueckliste, otherwise 0. Rows come out ordered by article number.
                reader.Command.CommandText = @"SELECT f.Objektnummer, a.Artikelnummer, a.Bezeichnung1, a.Bezeichnung2, a.Matchcode, a.Basismengeneinheit, a.DezimalstellenBasis,
                                                    	a.Verkaufsmengeneinheit, a.DezimalstellenVK, a.UmrechnungsfaktorVK, f.Basis, f.VorschlagMenge, f.Preis1, f.Preis2,
                                                    	CASE WHEN (SELECT COUNT(*) FROM KHKArtikelStueckliste stk WHERE stk.Stueckliste = f.Artikelnummer AND stk.Mandant = f.Mandant) <> 0 THEN -1 ELSE 0 END AS HatRezeptur
                                                    FROM netSMObjekteFuellartikel f
                                                    	JOIN KHKArtikel a ON a.Artikelnummer=f.Artikelnummer AND a.Mandant=f.Mandant
                                                    WHERE f.Objektnummer=@Objektnummer AND f.Mandant=@Mandant
                                                    ORDER BY a.Artikelnummer";
                reader.Command.AppendInParameter("Objektnummer", typeof(string), _Automat.Objektnummer);
                reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                return reader.GetList();
            }
        }

        public List<Automatenstamm.Models.Anwahl> GetFuellartikelAnwahl(string _Objektnummer, string _Artikelnummer)
        {
            // No parent object is given, so the loaded slots are not linked to a containing model.
            using (SqlListReader<Automatenstamm.Models.Anwahl> reader = new SqlListReader<Automatenstamm.Models.Anwahl>(((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection, null))
            {
                reader.Command.CommandText = @"SELECT Anwahl, BehaelterTyp, Kapazitaet, ReferenzTelemetrie, Bemerkung FROM netSMObjekteFuellartikelAnwahl WHERE Objektnummer=@Objektnummer AND Artikelnummer=@Artikelnummer AND Mandant=@Mandant ORDER BY Anwahl";
                reader.Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
                reader.Command.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
                reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                return reader.GetList();
            }
        }

        public List<Automatenstamm.Models.Behaelter> GetFuellartikelBehaelter(Automatenstamm.Models.Automat _Automat)
        {
            using (SqlListReader<Automatenstamm.Models.Behaelter> reader = new SqlListReader<Automatenstamm.Models.Behaelter>(((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection, _Automat))
            {
                // The container table's Element column is the article. The constant HatRezeptur,
                // Preis1 and Preis2 columns give the rows the same columns that GetFuellartikel
                // delivers. The query reads without waiting for locks.
                reader.Command.CommandText = @"SELECT fb.Objektnummer, a.Artikelnummer, a.Bezeichnung1, a.Bezeichnung2, a.Matchcode, a.Basismengeneinheit, a.DezimalstellenBasis,
		                                        a.Verkaufsmengeneinheit, a.DezimalstellenVK, a.UmrechnungsfaktorVK, fb.Basis, fb.Behaelter, fb.Kapazitaet, fb.VorschlagMenge,
		                                        fb.BehaelterTyp, 0 AS HatRezeptur, NULL AS Preis1, NULL AS Preis2 FROM netSMObjekteFuellartikelBehaelter fb WITH (ReadUncommitted)
		                                        INNER JOIN KHKArtikel a ON a.Artikelnummer = fb.Element AND a.Mandant = fb.Mandant WHERE fb.Objektnummer=@Objektnummer AND fb.Mandant=@Mandant ORDER BY a.Artikelnummer";
                reader.Command.AppendInParameter("Objektnummer", typeof(string), _Automat.Objektnummer);
                reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                return reader.GetList();
            }
        }

        public List<Automatenstamm.Models.Zaehler> GetAutomatZaehler(Automatenstamm.Models.Automat _Automat)
        {
            using (SqlListReader<Automatenstamm.Models.Zaehler> reader = new SqlListReader<Automatenstamm.Models.Zaehler>(((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection, null))
            {
                // OUTER APPLY keeps counters that have no readings; their Stand, Datum and
                // Bemerkung are then null. Only readings of the counter's current version are
                // considered, and the highest Stand among them is taken. Example: readings of 500
                // and later 480 show 500.
                reader.Command.CommandText = @"SELECT z.ZaehlerID, z.Bezeichnung1, z.IntervallTyp, z.Intervall, zs.Stand, zs.Datum, zs.Bemerkung, oz.ZaehlerVersion, oz.Objektnummer, z.NKS
                                                    FROM netSMObjekteZaehler oz
                                                     	JOIN netSMZaehler z ON z.ZaehlerID=oz.ZaehlerID
                                                     	OUTER APPLY (
                                                     		SELECT TOP 1 Stand, Datum, Bemerkung
                                                     		FROM netSMObjekteZaehlerStaende
                                                     		WHERE Objektnummer=oz.Objektnummer AND Mandant=oz.Mandant AND ZaehlerVersion=oz.ZaehlerVersion AND ZaehlerID=oz.ZaehlerID
                                                     		ORDER BY ZaehlerVersion DESC, Stand DESC
                                                     	) zs
                                                    WHERE oz.Objektnummer=@Objektnummer AND oz.Mandant=@Mandant
                                                    ORDER BY Bezeichnung1";
                reader.Command.AppendInParameter("Objektnummer", typeof(string), _Automat.Objektnummer);
                reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                return reader.GetList();
            }
        }

        public int GetZaehlerVersion(string _Objektnummer, int? _ZaehlerID)
        {
            IGenericCommand cmd = ((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection.CreateSqlStringCommand();
            // A null _ZaehlerID binds NULL, and ZaehlerID=NULL matches no row, so the method then
            // returns 1.
            cmd.CommandText = "SELECT TOP(1) ZaehlerVersion FROM netSMObjekteZaehler WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant  AND ZaehlerID=@ZaehlerID ORDER BY ZaehlerVersion DESC";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("ZaehlerID", typeof(int), _ZaehlerID);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                    return reader.GetInt32("ZaehlerVersion");
            }

            // Version 1 is the fallback when the object has no row for this counter, matching the
            // ISNULL default in SaveZaehlerstand.
            return 1;
        }

        public List<Artikel> GetArtikelSucheArtikel(vmArtikelsuche _vmArtikelSuche)
        {
            List<Artikel> retval = new List<Artikel>();
            var cmd = AppCore.Mandant.CreateCommand();

            string filterClause = "";
            if (!string.IsNullOrWhiteSpace(_vmArtikelSuche.FilterText))
            {
                // Same wildcard conversion as in GetObjekte: "ABC*" becomes "ABC%" and "\*"
                // becomes a literal '*'. One @Filter parameter serves every clause below.
                string text = System.Text.RegularExpressions.Regex.Replace(_vmArtikelSuche.FilterText, @"(?<!\\)" + System.Text.RegularExpressions.Regex.Escape("*"), "%");
                text = text.Replace(@"\*", "*");
                text = ExtensionMethods.EnsureEndsWith(text, "%");
                cmd.AppendInParameter("Filter", typeof(string), text);

                switch (_vmArtikelSuche.FilterArt)
                {
                    case vmArtikelsuche.FilterArten.Artikelnummer:
                        filterClause = " AND a.Artikelnummer LIKE @Filter";
                        break;
                    case vmArtikelsuche.FilterArten.Artikelgruppe:
                        filterClause = " AND a.Artikelgruppe LIKE @Filter";
                        break;
                    case vmArtikelsuche.FilterArten.Matchcode:
                        filterClause = " AND a.Matchcode LIKE @Filter";
                        break;
                    case vmArtikelsuche.FilterArten.Bezeichnung:
                        filterClause = " AND a.Bezeichnung1 LIKE @Filter";
                        break;
                    default:
                        // Any other filter kind searches all four columns with the same pattern,
                        // so a row matches if any one of them does.
                        filterClause = " AND (a.Artikelnummer LIKE @Filter OR a.Artikelgruppe LIKE @Filter OR a.Matchcode LIKE @Filter OR a.Bezeichnung1 LIKE @Filter)";
                        break;
                }
            }

            // CustomWhereClause is appended after " AND " without any further processing.
            if (!string.IsNullOrWhiteSpace(_vmArtikelSuche.CustomWhereClause))
                filterClause = filterClause + " AND " + _vmArtikelSuche.CustomWhereClause;

            cmd.CommandText = "SELECT" + (_vmArtikelSuche.Max500 ? " TOP(500)" : "") + @" 
	                            a.Artikelnummer, 0 AS AuspraegungID, a.Matchcode, a.Bezeichnung1, a.Bezeichnung2, a.Artikelgruppe, a.Basismengeneinheit
                            FROM KHKArtikel a
                            WHERE a.Mandant=@Mandant" + (_vmArtikelSuche.NurAktiveArtikel ? " AND a.Aktiv=-1" : "") + @"
                                " + filterClause + @"
                            ORDER BY a.Artikelnummer";
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    retval.Add(new Artikel(reader));
                }
            }

            return retval;
        }

        public List<Automatenstamm.Models.Kategorie> GetAutomatKategorien()
        {
            List<Automatenstamm.Models.Kategorie> retval = new List<Automatenstamm.Models.Kategorie>();
            using (SqlListReader<Automatenstamm.Models.Kategorie> reader = new SqlListReader<Automatenstamm.Models.Kategorie>(((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection, null))
            {
                // The groups table is read without a Mandant condition, the same way GetAutomat
                // joins it only on Objektgruppe.
                reader.Command.CommandText = "SELECT Objektgruppe, Bezeichnung, Kuerzel FROM netSMObjekteGruppen ORDER BY Bezeichnung";
                retval = reader.GetList();
            }
            return retval;
        }

        public List<BehaelterTyp> GetAutomatBehaelterTypen()
        {
            using (SqlListReader<BehaelterTyp> reader = new SqlListReader<BehaelterTyp>(((GenericDevice)AppCore.Mandant.MainDevice).GenericConnection, null))
            {
                reader.Command.CommandText = "SELECT ID, Bezeichnung, Groesse FROM netSMObjekteBehaelterTypen ORDER BY Bezeichnung";
                return reader.GetList(new BehaelterTyp());
            }
        }

        public List<vmAutomatFuellartikel> GetAutomatFuellartikelTauschListe(string _Fuellartikel, string _AutomatKennungVon, string _AutomatKennungBis, Automatenstamm.Models.Kategorie _KategorieVon, Automatenstamm.Models.Kategorie _KategorieBis, List<BehaelterTyp> _BehaelterTypen)
        {
            List<vmAutomatFuellartikel> retval = new List<vmAutomatFuellartikel>();

            var cmd = AppCore.Mandant.CreateCommand();
            // Despite its name, filterClause holds the whole statement. It returns one row per
            // selection slot that holds the given article, together with the article's decimal
            // places as NKS. Range bounds are added only when set.
            string filterClause = @"SELECT o.Objektkennung, o.Objektnummer, o.Bezeichnung, fa.Anwahl, fa.Kapazitaet, fa.BehaelterTyp, a.DezimalstellenBasis AS NKS FROM netSMObjekte o
	                            JOIN netSMObjekteFuellartikelAnwahl fa ON fa.Objektnummer=o.Objektnummer AND fa.Mandant=o.Mandant
                                JOIN KHKArtikel a ON a.Artikelnummer=fa.Artikelnummer AND a.Mandant=fa.Mandant
                                WHERE o.Mandant=@Mandant AND fa.Artikelnummer=@Fuellartikel";
            if (!string.IsNullOrWhiteSpace(_AutomatKennungVon))
                filterClause += " AND o.Objektkennung >= @AutomatKennungVon";
            if (!string.IsNullOrWhiteSpace(_AutomatKennungBis))
                filterClause += " AND o.Objektkennung <= @AutomatKennungBis";
            if (_KategorieVon != null)
                filterClause += " AND o.Objektgruppe >= @KategorieVon";
            if (_KategorieBis != null)
                filterClause += " AND o.Objektgruppe <= @KategorieBis";
            filterClause += " ORDER BY o.Objektkennung, fa.Anwahl";

            cmd.CommandText = filterClause;
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Fuellartikel", typeof(string), _Fuellartikel);
            cmd.AppendInParameter("AutomatKennungVon", typeof(string), _AutomatKennungVon);
            cmd.AppendInParameter("AutomatKennungBis", typeof(string), _AutomatKennungBis);
            // Category bounds compare the object's Objektgruppe with the Gruppe value of the given
            // categories; a null category adds no condition and binds null.
            cmd.AppendInParameter("KategorieVon", typeof(string), _KategorieVon?.Gruppe);
            cmd.AppendInParameter("KategorieBis", typeof(string), _KategorieBis?.Gruppe);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    retval.Add(new vmAutomatFuellartikel(reader, _BehaelterTypen));
                }
            }

            return retval;
        }

        public void UpdateAutomatFuellartikel(string _Objektnummer, string _FuellartikelAlt, string _FuellartikelNeu, string _Anwahl, decimal? _Kapazitaet, BehaelterTyp _BehaelterTyp)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Checked once, before any change. If the new article already has a filling-article
            // row for this object, that row stays as it is, prices included, and the old article's
            // row may be removed.
            if (DbLookup.Exists("netSMObjekteFuellartikel", "Objektnummer=" + _Objektnummer.ToSQL() + " AND Artikelnummer=" + _FuellartikelNeu.ToSQL(), true))
                cmd.CommandText = @"DELETE FROM netSMObjekteFuellartikel WHERE Objektnummer=@Objektnummer AND Artikelnummer=@ArtikelAlt AND Mandant=@Mandant
                                        AND NOT EXISTS (SELECT 1 FROM netSMObjekteFuellartikelAnwahl WHERE Objektnummer=@Objektnummer AND Artikelnummer=@ArtikelAlt AND Mandant=@Mandant AND Anwahl<>@Anwahl)";
            else
                // Liegt der alte Artikel noch in anderen Anwahlen, bekommt der neue eine Kopie der Zeile
                cmd.CommandText = @"IF EXISTS (SELECT 1 FROM netSMObjekteFuellartikelAnwahl WHERE Objektnummer=@Objektnummer AND Artikelnummer=@ArtikelAlt AND Mandant=@Mandant AND Anwahl<>@Anwahl)
                                        INSERT INTO netSMObjekteFuellartikel (Objektnummer, Artikelnummer, Mandant, Basis, VorschlagMenge, Preis1, Preis2, Rueckverguetung1, Rueckverguetung2,
                                                Zuschuss1, Zuschuss2, ProvisionProzent, ProvisionEuro, Pfandbetrag1, Pfandbetrag2)
                                            SELECT Objektnummer, @ArtikelNeu, Mandant, Basis, VorschlagMenge, Preis1, Preis2, Rueckverguetung1, Rueckverguetung2,
                                                Zuschuss1, Zuschuss2, ProvisionProzent, ProvisionEuro, Pfandbetrag1, Pfandbetrag2
                                            FROM netSMObjekteFuellartikel WHERE Objektnummer=@Objektnummer AND Artikelnummer=@ArtikelAlt AND Mandant=@Mandant
                                    ELSE
                                        UPDATE netSMObjekteFuellartikel SET Artikelnummer=@ArtikelNeu WHERE Objektnummer=@Objektnummer AND Artikelnummer=@ArtikelAlt AND Mandant=@Mandant";
            cmd.AppendInParameter("ArtikelNeu", typeof(string), _FuellartikelNeu);
            cmd.AppendInParameter("ArtikelAlt", typeof(string), _FuellartikelAlt);
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Anwahl", typeof(string), _Anwahl);
            cmd.ExecuteNonQuery();

            cmd = AppCore.Mandant.CreateCommand();
            // Moves just this one slot to the new article and overwrites its container type and
            // capacity; a null container type writes null.
            cmd.CommandText = @"UPDATE netSMObjekteFuellartikelAnwahl SET Artikelnummer=@ArtikelNeu, BehaelterTyp=@BehaelterTyp, Kapazitaet=@Kapazitaet WHERE Objektnummer=@Objektnummer AND Artikelnummer=@ArtikelAlt AND Mandant=@Mandant AND Anwahl=@Anwahl";
            cmd.AppendInParameter("ArtikelNeu", typeof(string), _FuellartikelNeu);
            cmd.AppendInParameter("ArtikelAlt", typeof(string), _FuellartikelAlt);
            cmd.AppendInParameter("BehaelterTyp", typeof(int), _BehaelterTyp?.ID);
            cmd.AppendInParameter("Kapazitaet", typeof(decimal), _Kapazitaet);
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Anwahl", typeof(string), _Anwahl);
            cmd.ExecuteNonQuery();

            //Dirty Bit setzen
            cmd = AppCore.Mandant.CreateCommand();
            // Marks the object's filling articles as changed.
            cmd.CommandText = "UPDATE netSMObjekte SET FuellartikelDirty=1 WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();
        }

        public decimal GetAutomatFuellartikelEinzelpreis(string _Artikelnummer, int? _PreislisteID, string _Kto)
        {
            // Returns 0 without a query for a blank article number.
            if (string.IsNullOrWhiteSpace(_Artikelnummer)) return 0;

            // A price list above zero is asked first, including its base lists. A result of null
            // or 0 counts as no price, which leads to the customer price search further down.
            decimal? retval = null;

            //Einzelpreis aus Preisliste laden
            if (_PreislisteID.GetValueOrDefault(0) > 0)
                retval = getAutomatFuellartikelEinzelpreis(_Artikelnummer, _PreislisteID.Value);

            //Falls sich noch kein EP ergibt, ist der EP unbekannt mit der Preisfindung anhand der bestehenden Zuordnung des Objektes zum Kunden, Objekt und Standort
            if (retval.GetValueOrDefault(0) == 0 && !string.IsNullOrWhiteSpace(_Kto))
            {
                decimal epNetto = 0;
                int mwst = 0;
                string waehrung = null;
                bool ptOK = false;
                short ptSATz = 0;
                // The customer search is run with the current time. epNetto is used only when the
                // call reports success; otherwise retval stays as it was, and null or 0 ends as 0.
                if (Sagede.OfficeLine.Wawi.Basic.Preise.GetVKEinzelpreis(AppCore.Mandant, _Artikelnummer, 0, _Kto, DateTime.Now, 1, ref epNetto, ref mwst, ref waehrung, true, ref ptOK, ref ptSATz))
                {
                    retval = epNetto;
                }
            }

            return retval.GetValueOrDefault(0);
        }

        private decimal? getAutomatFuellartikelEinzelpreis(string _Artikelnummer, int _PreislisteID)
        {
            decimal? retval = null;

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // The LEFT JOIN still returns the price list row when the article has no entry, so the
            // base list can be followed. Only entries with AuspraegungID 0 and AbMenge 0 count. A
            // price list ID that does not exist returns null.
            cmd.CommandText = @"
                    SELECT pa.Einzelpreis, p.Basisliste
                    FROM KHKPreislisten p
                        LEFT JOIN KHKPreislistenArtikel pa ON pa.ListeID=p.ID AND pa.Artikelnummer=@Artikelnummer AND pa.AuspraegungID=0 AND pa.Mandant=p.Mandant AND pa.AbMenge=0
                    WHERE p.ID=@PreislisteID AND p.Mandant=@Mandant";
            cmd.AppendInParameter("PreislisteID", typeof(int), _PreislisteID);
            cmd.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                {
                    retval = reader.GetNullableDecimal("Einzelpreis");

                    //Falls der EP 0 ist, in der Basis-Preisliste nachsehen
                    int? idBasisliste = reader.GetNullableInt32("Basisliste");
                    // Example: list 7 has no price or 0 for the article and names list 3 as
                    // Basisliste; list 3 holds 2.40, so 2.40 is returned. The recursion stops at a
                    // list without Basisliste.
                    if (retval.GetValueOrDefault(0) == 0 && idBasisliste.GetValueOrDefault(0) > 0)
                        retval = getAutomatFuellartikelEinzelpreis(_Artikelnummer, idBasisliste.Value);
                }
            }

            return retval;
        }

        #region public string GetObjektnummerBySeriennummer(string _Seriennummer, string _Artikelnummer)
        /// <summary>Holt die Objektnummer anhand von Seriennummer und Artikelnummer</summary>
        public string GetObjektnummerBySeriennummer(string _Seriennummer, string _Artikelnummer)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // When several objects share the serial and article number, the first row the server
            // returns is used; no match gives null.
            cmd.CommandText = "SELECT Objektnummer FROM netSMObjekte WHERE Mandant=@Mandant AND Artikelnummer=@Artikelnummer AND Seriennummer=@Seriennummer";
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            cmd.AppendInParameter("Seriennummer", typeof(string), _Seriennummer);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                    return reader.GetString("Objektnummer");
            }

            return null;
        }
        #endregion

        #region public string GetObjektBezeichnung(string _Objektnummer)
        /// <summary>Holt die Objektbezeichnung anhand der Objektnummer</summary>
        public string GetObjektBezeichnung(string _Objektnummer)
        {
            // A blank object number returns null without touching the database.
            if (string.IsNullOrWhiteSpace(_Objektnummer)) return null;

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT Bezeichnung FROM netSMObjekte WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                    return reader.GetString("Bezeichnung");
            }

            return null;
        }
        #endregion

        #endregion

        #region ... Tools / Rhythmusoptimierung ...

        /// <summary>Holt Objektnummer, Artikelnummer und Preisliste der Füllartikel aller Automaten eines Kunden oder eines Automaten</summary>
        public List<Tuple<string, string, int?>> GetFuellartikelPreisbasis(string _Kto, string _Objektnummer)
        {
            // Each tuple holds Objektnummer, Artikelnummer and the object's PreislisteID, which
            // may be null.
            List<Tuple<string, string, int?>> retval = new List<Tuple<string, string, int?>>();

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // A non-blank object number takes precedence and the account is then ignored.
            // Otherwise all objects of the account are used, and a null account matches no rows.
            cmd.CommandText = @"SELECT f.Objektnummer, f.Artikelnummer, o.PreislisteID
                                FROM netSMObjekteFuellartikel f
                                    JOIN netSMObjekte o ON o.Objektnummer=f.Objektnummer AND o.Mandant=f.Mandant
                                WHERE f.Mandant=@Mandant" + (string.IsNullOrWhiteSpace(_Objektnummer) ? " AND o.Kto=@Kto" : " AND o.Objektnummer=@Objektnummer");
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            if (string.IsNullOrWhiteSpace(_Objektnummer))
                cmd.AppendInParameter("Kto", typeof(string), _Kto);
            else
                cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    retval.Add(Tuple.Create(reader.GetString("Objektnummer"), reader.GetString("Artikelnummer"), reader.GetNullableInt32("PreislisteID")));
            }

            return retval;
        }

        /// <summary>Setzt Preis 1 eines Füllartikels und markiert den Automaten als geändert</summary>
        public void SetFuellartikelPreis1(string _Objektnummer, string _Artikelnummer, decimal _Preis1)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // The dirty flag below is set even when no filling-article row matched this article.
            cmd.CommandText = "UPDATE netSMObjekteFuellartikel SET Preis1=@Preis1 WHERE Objektnummer=@Objektnummer AND Artikelnummer=@Artikelnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Preis1", typeof(decimal), _Preis1);
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();

            cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "UPDATE netSMObjekte SET FuellartikelDirty=1 WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();
        }

        /// <summary>Summe der laut Füllzettel gefüllten Basismenge eines Artikels in einem Automaten im Zeitraum [_Von, _Bis)</summary>
        public decimal? GetArtikelVerbrauch(string _Objektnummer, string _Artikelnummer, DateTime _Von, DateTime _Bis)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // The interval includes _Von and excludes _Bis. With _Von as the first day of a month
            // and _Bis as the first day of the next, entries at any time on the month's last day
            // count. SUM over no rows gives null, not 0.
            cmd.CommandText = @"SELECT SUM(fea.MengeBasis) AS Verbrauch
                                FROM netObjektTourenplanungFuellzettelErfassungAnwahl fea
                                    JOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fea.FuellzettelID
                                WHERE f.Objektnummer=@Objektnummer AND f.Mandant=@Mandant AND fea.ArtikelnummerElement=@Artikelnummer AND fea.Datum >= @Von AND fea.Datum < @Bis";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            cmd.AppendInParameter("Von", typeof(DateTime), _Von);
            cmd.AppendInParameter("Bis", typeof(DateTime), _Bis);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read())
                    return reader.GetNullableDecimal("Verbrauch");
            }

            return null;
        }

        /// <summary>Erhöht die Zählerversion eines Automatenzählers; false, wenn der Automat den Zähler nicht hat</summary>
        public bool ZaehlerVersionErhoehen(string _Objektnummer, int _ZaehlerID)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // The count guard returns false without changing anything when the object does not
            // have this counter.
            cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM netSMObjekteZaehler WHERE Objektnummer=@Objektnummer AND ZaehlerID=@ZaehlerID AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("ZaehlerID", typeof(int), _ZaehlerID);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (!reader.Read() || reader.GetInt32("Anzahl") == 0)
                    return false;
            }

            cmd = AppCore.Mandant.CreateCommand();
            // Incremented in SQL. Readings saved later by SaveZaehlerstand fall under the new
            // version, and GetAutomatZaehler shows no reading for it until one is stored.
            cmd.CommandText = "UPDATE netSMObjekteZaehler SET ZaehlerVersion=ZaehlerVersion+1 WHERE Objektnummer=@Objektnummer AND ZaehlerID=@ZaehlerID AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("ZaehlerID", typeof(int), _ZaehlerID);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();
            return true;
        }

        /// <summary>Legt einen Automaten an; mit Vorlage werden Stammdaten, Füllartikel und Anwahlen des Vorlageautomaten übernommen</summary>
        public void AutomatAnlegen(string _Objektnummer, string _Seriennummer, string _Artikelnummer, string _VorlageObjektnummer, bool _VorlageKundeKopieren)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Objektkennung starts out equal to the object number, and the object is created with
            // Aktiv set to -1. With a template, the descriptive and filling settings are copied
            // from it. Kto and Adresse are copied only when _VorlageKundeKopieren is true;
            // Standort is never copied.
            if (string.IsNullOrWhiteSpace(_VorlageObjektnummer))
                cmd.CommandText = @"INSERT INTO netSMObjekte (Mandant, Objektnummer, Objektkennung, Artikelnummer, Seriennummer, Aktiv)
                                    VALUES (@Mandant, @Objektnummer, @Objektnummer, @Artikelnummer, @Seriennummer, -1)";
            else
                cmd.CommandText = @"INSERT INTO netSMObjekte (Mandant, Objektnummer, Objektkennung, Artikelnummer, Seriennummer, Aktiv, Bezeichnung, Objektgruppe, FuellrhythmusAlleWochen, FuellrhythmusJeTage,
                                        Verkaufstage, Befueller, ErfassungFuellartikel, FuellartikelSortierung, TelemetrieTyp" + (_VorlageKundeKopieren ? ", Kto, Adresse" : "") + @")
                                    SELECT @Mandant, @Objektnummer, @Objektnummer, @Artikelnummer, @Seriennummer, -1, v.Bezeichnung, v.Objektgruppe, v.FuellrhythmusAlleWochen, v.FuellrhythmusJeTage,
                                        v.Verkaufstage, v.Befueller, v.ErfassungFuellartikel, v.FuellartikelSortierung, v.TelemetrieTyp" + (_VorlageKundeKopieren ? ", v.Kto, v.Adresse" : "") + @"
                                    FROM netSMObjekte v WHERE v.Objektnummer=@VorlageObjektnummer AND v.Mandant=@Mandant";
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            cmd.AppendInParameter("Seriennummer", typeof(string), _Seriennummer);
            cmd.AppendInParameter("VorlageObjektnummer", typeof(string), _VorlageObjektnummer);
            cmd.ExecuteNonQuery();

            // Without a template there is nothing to copy. VorlageObjektnummer was still bound
            // above but is not used by the plain INSERT.
            if (string.IsNullOrWhiteSpace(_VorlageObjektnummer)) return;

            cmd = AppCore.Mandant.CreateCommand();
            // Copies every filling-article row of the template with all prices and amounts. If the
            // template does not exist, this and the previous insert write nothing.
            cmd.CommandText = @"INSERT INTO netSMObjekteFuellartikel (Objektnummer, Artikelnummer, Mandant, Basis, VorschlagMenge, Preis1, Preis2, Rueckverguetung1, Rueckverguetung2,
                                    Zuschuss1, Zuschuss2, ProvisionProzent, ProvisionEuro, Pfandbetrag1, Pfandbetrag2)
                                SELECT @Objektnummer, Artikelnummer, Mandant, Basis, VorschlagMenge, Preis1, Preis2, Rueckverguetung1, Rueckverguetung2,
                                    Zuschuss1, Zuschuss2, ProvisionProzent, ProvisionEuro, Pfandbetrag1, Pfandbetrag2
                                FROM netSMObjekteFuellartikel WHERE Objektnummer=@VorlageObjektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("VorlageObjektnummer", typeof(string), _VorlageObjektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();

            cmd = AppCore.Mandant.CreateCommand();
            // Copies the template's selection slots after its filling articles, so each new slot
            // has the article row it is joined to in GetObjektAnwahlen.
            cmd.CommandText = @"INSERT INTO netSMObjekteFuellartikelAnwahl (Objektnummer, Artikelnummer, Mandant, Anwahl, Bemerkung, BehaelterTyp, Kapazitaet, ReferenzTelemetrie)
                                SELECT @Objektnummer, Artikelnummer, Mandant, Anwahl, Bemerkung, BehaelterTyp, Kapazitaet, ReferenzTelemetrie
                                FROM netSMObjekteFuellartikelAnwahl WHERE Objektnummer=@VorlageObjektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("VorlageObjektnummer", typeof(string), _VorlageObjektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.ExecuteNonQuery();
        }

        /// <summary>Holt die Objektnummern der aktiven Automaten in den angegebenen Bereichen (leere Grenzen filtern nicht)</summary>
        public List<string> GetObjektnummernRhythmusoptimierung(string _ObjektVon, string _ObjektBis, string _Objektgruppe, string _KundeVon, string _KundeBis, string _TourVon, string _TourBis, string _MitarbeiterVon, string _MitarbeiterBis, string _ArtikelVon, string _ArtikelBis)
        {
            List<string> retval = new List<string>();

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            string sql = "SELECT o.Objektnummer FROM netSMObjekte o WHERE o.Mandant=@Mandant AND o.Aktiv=-1";
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            // The lambda changes the captured sql string and command. For a non-blank value it
            // appends the condition and binds its parameter; a blank value leaves both unchanged.
            // Only conditions that are used therefore get a parameter.
            Action<string, string, string> filter = (_Wert, _Name, _Bedingung) =>
            {
                if (string.IsNullOrWhiteSpace(_Wert)) return;
                sql += " AND " + _Bedingung;
                cmd.AppendInParameter(_Name, typeof(string), _Wert);
            };
            filter(_ObjektVon, "ObjektVon", "o.Objektnummer >= @ObjektVon");
            filter(_ObjektBis, "ObjektBis", "o.Objektnummer <= @ObjektBis");
            filter(_Objektgruppe, "Objektgruppe", "o.Objektgruppe=@Objektgruppe");
            filter(_KundeVon, "KundeVon", "o.Kto >= @KundeVon");
            filter(_KundeBis, "KundeBis", "o.Kto <= @KundeBis");
            // The order of appends matters: the EXISTS opening comes first, so the tour conditions
            // land inside the subquery before ")" closes it. Example: TourVon "T1" with a blank
            // TourBis gives "AND EXISTS (SELECT 1 ... AND pos.Tour >= @TourVon)".
            if (!string.IsNullOrWhiteSpace(_TourVon) || !string.IsNullOrWhiteSpace(_TourBis))
            {
                sql += " AND EXISTS (SELECT 1 FROM netObjektTourenplanungPositionen pos WHERE pos.Objektnummer=o.Objektnummer AND pos.Mandant=o.Mandant";
                filter(_TourVon, "TourVon", "pos.Tour >= @TourVon");
                filter(_TourBis, "TourBis", "pos.Tour <= @TourBis");
                sql += ")";
            }
            filter(_MitarbeiterVon, "MitarbeiterVon", "o.Befueller >= @MitarbeiterVon");
            filter(_MitarbeiterBis, "MitarbeiterBis", "o.Befueller <= @MitarbeiterBis");
            filter(_ArtikelVon, "ArtikelVon", "o.Artikelnummer >= @ArtikelVon");
            filter(_ArtikelBis, "ArtikelBis", "o.Artikelnummer <= @ArtikelBis");
            // CommandText is assigned only after every condition has been appended, because the
            // lambda keeps changing sql until this point.
            cmd.CommandText = sql + " ORDER BY o.Objektkennung";

            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    retval.Add(reader.GetString("Objektnummer"));
            }

            return retval;
        }

        #endregion
    }
}
