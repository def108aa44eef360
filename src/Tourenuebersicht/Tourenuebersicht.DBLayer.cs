/*
 * Data access for the tour overview. It reads visit counts per object, the next calendar day
 * kinds, a technician's daily tour and the fill slips of a day. It also replaces a day's tour,
 * stores week templates, and adds or removes articles on fill slips and on objects. Every method
 * builds a parameterised SQL command on the client connection reached through Mandant, and most
 * statements filter by Mandant.Id. SaveTagestour deletes before it inserts. The object article
 * methods set FuellartikelDirty on the object after a change.
 */
#region Using
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Data;
using System.Collections.ObjectModel;
#endregion

namespace zenlera.Vending.Tourenuebersicht
{
    public partial class DBLayer
    {
        /// <summary>
        /// Gibt alle Objektbesuche im gegebenen Zeitraum zurück
        /// </summary>
        /// <param name="_Mitarbeiter">Der Techniker des Objekts</param>
        /// <param name="_Start">Anfangsdatum des Zeitraums</param>
        /// <param name="_Ende">Enddatum des Zeitraums</param>
        /// <param name="_ArbeitstageImMonat">Anzahl der Arbeitstage in diesem Monat</param>
        /// <returns>Ein Dictionary der Form <Objektnummer, vmObjektBesuche></returns>
        public Dictionary<string, vmObjektBesuche> GetObjektBesuche(string _Mitarbeiter, DateTime _Start, DateTime _Ende, int _ArbeitstageImMonat)
        {
            // The dictionary is keyed by Objektnummer, so Add throws ArgumentException if the
            // query returns the same object number twice.
            Dictionary<string, vmObjektBesuche> ObjektBesuche = new Dictionary<string, vmObjektBesuche>();
            IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            // The CROSS APPLY counts the object's entries on active tours in the period. Because
            // the count is grouped by Objektnummer, an object with no matching entries yields no
            // row at all and is absent from the result instead of appearing with 0 visits.
            Command.CommandText = @"
SELECT o.Objektnummer, o.FuellrhythmusAlleWochen, o.FuellrhythmusJeTage, tmp.AnzahlBesuche
FROM netSMObjekte o
	CROSS APPLY (
		SELECT COUNT(*) AS AnzahlBesuche
		FROM netObjektTourenplanungTagesTouren tt
			JOIN netTour t ON t.Tour=tt.Tour AND t.Mandant=tt.Mandant
		WHERE tt.Datum BETWEEN @DatumStart AND @DatumEnde AND tt.Objektnummer=o.Objektnummer AND tt.Mandant=o.Mandant AND t.Aktiv=1
		GROUP BY tt.Objektnummer
	) tmp
WHERE o.Mandant=@Mandant";
            // BETWEEN includes both bounds. _Start and _Ende are passed with their time parts
            // unchanged, unlike the other methods here, which pass .Date.
            Command.AppendInParameter("DatumStart", typeof(DateTime), _Start);
            Command.AppendInParameter("DatumEnde", typeof(DateTime), _Ende);
            Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            using (IGenericReader Reader = Command.ExecuteReader())
            {
                // Each row is handed to the vmObjektBesuche constructor, which reads the object's
                // fill rhythm columns and its AnzahlBesuche from the current reader position.
                while (Reader.Read())
                    ObjektBesuche.Add(Reader.GetString("Objektnummer"), new vmObjektBesuche(Reader));
            }
            return ObjektBesuche;
        }

        /// <summary>
        /// Gibt die Wochentagsarten für die 7 Tage ab dem angegebenen Datum an
        /// </summary>
        /// <param name="_Datum">Datum, ab dem die Arten ausgegeben werden sollen (das Datum selbst ist auch dabei)</param>
        /// <returns>Ein Dictionary der Form <Datum, Art></returns>
        public Dictionary<DateTime, Int16> GetTop7WochentagArten(DateTime _Datum)
        {
            // Maps each calendar date to its Arbeitstag value. The query reads the next seven
            // existing calendar rows, not seven consecutive days. With a gap in the calendar the
            // dates span more than a week, and near the end of the calendar fewer than seven
            // entries come back.
            Dictionary<DateTime, Int16> Arten = new Dictionary<DateTime, Int16>();
            IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            Command.CommandText = "SELECT TOP(7) Datum, Arbeitstag FROM netBetriebskalender WHERE Mandant=@Mandant AND Datum >= @Datum ORDER BY Datum";
            Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            // Only the date part is compared, so a start value of 14:30 on a day still includes
            // that day itself.
            Command.AppendInParameter("Datum", typeof(DateTime), _Datum.Date);
            using (IGenericReader Reader = Command.ExecuteReader())
            {
                // If two rows share a date, only the first one read is kept, so Add cannot throw
                // on a duplicate key.
                while (Reader.Read())
                    if (!Arten.ContainsKey(Reader.GetDateTime("Datum").Date))
                        Arten.Add(Reader.GetDateTime("Datum").Date, Reader.GetInt16("Arbeitstag"));
            }
            return Arten;
        }

        /// <summary>
        /// Gibt alle Toureneinträge für den angegebenen Mitarbeiter am angegebenen Tag zurück
        /// </summary>
        /// <param name="_Mitarbeiter">Nummer des Mitarbeiters</param>
        /// <param name="_Datum">Das Datum des Tages (Zeit wird ignoriert)</param>
        /// <returns>Einträge für die Tagestour</returns>
        public List<vmToureintrag> GetToureintraege(string _Mitarbeiter, DateTime _Datum)
        {
            // A blank employee number gives null, not an empty list. An employee with no entries
            // that day gives an empty list, so callers have to handle both cases.
            if (string.IsNullOrWhiteSpace(_Mitarbeiter))
                return null;
            List<vmToureintrag> Toureintraege = new List<vmToureintrag>();
            IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            // The employee filter sits in the netTour join, so only stops on that employee's tours
            // are returned. The joins to object, customer account and address are inner joins,
            // which drops entries lacking any of these. The address is the object's own, falling
            // back to the customer's via ISNULL, while the object group is optional and may give a
            // null KategorieKuerzel. Rows come in tour order (Reihenfolge).
            Command.CommandText = @"SELECT tt.Tour, tt.Objektnummer, tt.Datum, tt.USER_Info, o.Bezeichnung AS Objektmatchcode, tt.BelID, tt.FuellzettelID, tt.AngelegtAm, tt.GedrucktAm, tt.Kasse,
                     	                        a.Adresse AS AdresseId, a.Matchcode AS AdresseMatchcode, a.Name1 AS AdresseName1, a.Name2 AS AdresseName2, a.LieferStrasse AS ObjektLieferstrasse,
                     	                        a.LieferPLZ AS ObjektLieferPLZ, a.LieferOrt AS ObjektLieferort, a.LieferLand AS ObjektLieferland, og.Kuerzel AS KategorieKuerzel,
                     	                        a.USER_Lat AS AdresseLatitude, a.USER_Lng AS AdresseLongitude, k.Kto AS KundeId, k.Matchcode AS KundeMatchcode, k.USER_Farbe AS KundeFarbe,
                     	                        o.Objektkennung, o.Standort AS ObjektStandort, o.Besuchsdauer, o.Ranking, tt.Checkliste
                                            FROM netObjektTourenplanungTagesTouren tt
                     	                        JOIN netTour t ON t.Tour=tt.Tour AND t.Mandant=tt.Mandant AND t.MitarbeiterNummer=@Mitarbeiter
                     	                        JOIN netSMObjekte o ON o.Objektnummer=tt.Objektnummer AND o.Mandant=tt.Mandant
						                        LEFT JOIN netSMObjekteGruppen og ON og.Objektgruppe=o.Objektgruppe
					 	                        JOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant
                     	                        JOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant
                                             WHERE tt.Datum=@Datum AND tt.Mandant=@Mandant
                                             ORDER BY tt.Reihenfolge";
            Command.AppendInParameter("Mitarbeiter", typeof(string), _Mitarbeiter);
            Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            Command.AppendInParameter("Datum", typeof(DateTime), _Datum.Date);
            using (IGenericReader Reader = Command.ExecuteReader())
            {
                // vmToureintrag reads its fields from the current row, so the result keeps the
                // Reihenfolge order of the query.
                while (Reader.Read())
                    Toureintraege.Add(new vmToureintrag(Reader));
            }
            return Toureintraege;
        }

        /// <summary>
        /// Löscht alle Toureneinträge für den Mitarbeiter am angegebenen Tag und fügt die neuen hinzu
        /// </summary>
        /// <param name="_Mitarbeiter">Nummer des Mitarbeiters</param>
        /// <param name="_Datum">Das Datum des Tages (Zeit wird ignoriert)</param>
        /// <param name="_Toureintraege">Einträge für die Tagestour</param>
        public void SaveTagestour(string _Mitarbeiter, DateTime _Datum, ObservableCollection<vmToureintrag> _Toureintraege)
        {
            // A blank employee leaves the stored tour untouched, not even deleting anything.
            if (string.IsNullOrWhiteSpace(_Mitarbeiter))
                return;
            IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            // The delete joins netTour on MitarbeiterNummer, so it removes only this employee's
            // entries for the date. Other employees' stops on the same day stay.
            Command.CommandText = "DELETE netObjektTourenplanungTagesTouren FROM netObjektTourenplanungTagesTouren tt " +
                        "	JOIN netTour t ON t.Tour=tt.Tour AND t.Mandant=tt.Mandant AND t.MitarbeiterNummer=@Mitarbeiter " +
                        "WHERE tt.Datum=@Datum AND tt.Mandant=@Mandant";
            Command.AppendInParameter("Mitarbeiter", typeof(string), _Mitarbeiter);
            Command.AppendInParameter("Datum", typeof(DateTime), _Datum.Date);
            Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            // The delete always runs before the inserts. Passing null therefore clears the
            // employee's day without writing anything new.
            Command.ExecuteNonQuery();
            if (_Toureintraege == null)
                return;
            // One command is reused for every stop. ClearParameters at the start of each pass
            // keeps the previous stop's values from being appended a second time.
            Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            Command.CommandText = "INSERT INTO netObjektTourenplanungTagesTouren (Tour, Mandant, Objektnummer, Datum, Periode, Kto, Adresse, Reihenfolge, USER_Info, BelID, FuellzettelID, AngelegtAm, GedrucktAm, Kasse, Checkliste) VALUES (@Tour, @Mandant, @Objektnummer, @Datum, @Periode, @Kto, @Adresse, @Reihenfolge, @USER_Info, @BelID, @FuellzettelID, @AngelegtAm, @GedrucktAm, @Kasse, @Checkliste)";
            foreach (vmToureintrag tourstop in _Toureintraege)
            {
                Command.ClearParameters();
                Command.AppendInParameter("Tour", typeof(string), tourstop.Tour);
                Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                Command.AppendInParameter("Objektnummer", typeof(string), tourstop.Objektnummer);
                // Every stop is stored under the method's _Datum.Date, whatever date the entry
                // itself holds.
                Command.AppendInParameter("Datum", typeof(DateTime), _Datum.Date);
                // The accounting period is derived from the tour date through the client's period
                // manager, so every row of one call gets the same Periode.
                Command.AppendInParameter("Periode", typeof(Int32), Mandant.PeriodenManager.Perioden.Date2Periode(_Datum.Date).Value);
                Command.AppendInParameter("Kto", typeof(string), tourstop.KundeId);
                Command.AppendInParameter("Adresse", typeof(Int32), tourstop.AdresseId);
                // The stop's Index becomes Reihenfolge, the column GetToureintraege orders by. The
                // collection order only decides the insert order.
                Command.AppendInParameter("Reihenfolge", typeof(Int32), tourstop.Index);
                Command.AppendInParameter("USER_Info", typeof(string), tourstop.FreieEingabe);
                Command.AppendInParameter("BelID", typeof(Int32), tourstop.BelID);
                Command.AppendInParameter("FuellzettelID", typeof(Int32), tourstop.FuellzettelID);
                Command.AppendInParameter("AngelegtAm", typeof(DateTime), tourstop.AngelegtAm);
                Command.AppendInParameter("GedrucktAm", typeof(DateTime), tourstop.GedrucktAm);
                Command.AppendInParameter("Kasse", typeof(Boolean), tourstop.MitKasse);
                Command.AppendInParameter("Checkliste", typeof(String), tourstop.Checkliste);
                Command.ExecuteNonQuery();
            }
        }

        public void SaveWochenVorlage(vmVorlageSpeichern _VmVorlageSpeichern)
        {
            // The template id is drawn from the GetTan counter for the header table before the
            // transaction starts, so it is already taken even if saving later fails.
            Int32 VorlageId = Mandant.MainDevice.GetTan("netObjektTourenplanungVorlagenKopf", Mandant.Id);
            try
            {
                // Header and positions are written inside one transaction on the main connection,
                // so a failing position also removes the header.
                Mandant.MainDevice.GenericConnection.BeginTransaction();
                IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
                // AngelegtAm comes from the database server clock (GETDATE), and AngelegtVon is
                // the logged-in user name.
                Command.CommandText = @"INSERT INTO netObjektTourenplanungVorlagenKopf (idVorlage, Mandant, nameVorlage, Beschreibung, AngelegtVon, AngelegtAm) VALUES (@idVorlage, @Mandant, @nameVorlage, @Beschreibung, @AngelegtVon, GETDATE())";
                Command.AppendInParameter("idVorlage", typeof(Int32), VorlageId);
                Command.AppendInParameter("Mandant", typeof(Int32), Mandant.Id);
                Command.AppendInParameter("nameVorlage", typeof(String), _VmVorlageSpeichern.NameVorlage);
                Command.AppendInParameter("Beschreibung", typeof(String), _VmVorlageSpeichern.Beschreibung);
                Command.AppendInParameter("AngelegtVon", typeof(String), Mandant.MainDevice.UserName);
                Command.ExecuteNonQuery();

                Command = Mandant.MainDevice.GenericConnection.CreateCommand();
                Command.CommandText = "INSERT INTO netObjektTourenplanungVorlagenPositionen (idVorlage, Mandant, DatumOffset, Tour, Objektnummer, Reihenfolge, USER_Info, Kasse, Checkliste) VALUES (@idVorlage, @Mandant, @DatumOffset, @Tour, @Objektnummer, @Reihenfolge, @USER_Info, @Kasse, @Checkliste)";
                // With no positions, only the header is stored, giving an empty template.
                if (_VmVorlageSpeichern.Positionen != null) {
                    foreach (vmToureintrag tourstop in _VmVorlageSpeichern.Positionen)
                    {
                        Command.ClearParameters();
                        Command.AppendInParameter("idVorlage", typeof(Int32), VorlageId);
                        Command.AppendInParameter("Mandant", typeof(Int32), Mandant.Id);
                        // Positions are stored relative to the reference date instead of as
                        // absolute dates. Example: Referenzdatum Monday the 3rd and an entry on
                        // Wednesday the 5th give DatumOffset 2. An entry before the reference date
                        // gives a negative offset.
                        Command.AppendInParameter("DatumOffset", typeof(Int32), (tourstop.Datum.Date - _VmVorlageSpeichern.Referenzdatum.Date).Days);
                        Command.AppendInParameter("Tour", typeof(String), tourstop.Tour);
                        Command.AppendInParameter("Objektnummer", typeof(string), tourstop.Objektnummer);
                        // The stop's Index is stored as Reihenfolge, as in SaveTagestour.
                        Command.AppendInParameter("Reihenfolge", typeof(Int32), tourstop.Index);
                        Command.AppendInParameter("USER_Info", typeof(string), tourstop.FreieEingabe);
                        Command.AppendInParameter("Kasse", typeof(Boolean), tourstop.MitKasse);
                        Command.AppendInParameter("Checkliste", typeof(String), tourstop.Checkliste);
                        Command.ExecuteNonQuery();
                    }
                }

                Mandant.MainDevice.GenericConnection.CommitTransaction();
            }
            catch (Exception e)
            {
                // Any error rolls back the header and all positions already written, and the
                // exception is rethrown to the caller.
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                throw e;
            }
        }

        /// <summary>
        /// Gibt alle Füllzettel zurück, die mit angegebener Tour am angegebenen Tag in Verbindung stehen (mit NULL für die Tour werden alle Füllzettel für den Tag zurück gegeben)
        /// </summary>
        /// <param name="_Datum">Tourdatum, das gelesen werden soll</param>
        /// <param name="_Tour">Tour, oder NULL wenn für den gesamten Tag alle Einträge gelesen werden sollen</param>
        /// <returns>Die Listeneinträge</returns>
        public List<vmFuellzettelToureintrag> GetFuellzettelToureintrag(DateTime _Datum, string _Tour)
        {
            // SqlListReader maps the result columns onto vmFuellzettelToureintrag objects and is
            // disposed once the list has been read.
            using (SqlListReader<vmFuellzettelToureintrag> SqlListReader = new SqlListReader<vmFuellzettelToureintrag>(Mandant.MainDevice.GenericConnection, null))
            {
                // Tour and employee are LEFT JOINed, so stops without a tour record still appear
                // with empty names. Object, account and address are inner joins, matched through
                // the Kto and Adresse stored on the tour entry. If the entry has no FuellzettelID,
                // the object's fill slip with the highest FuellzettelID is used. The capture row
                // must match that slip, the tour and the date. Each ...AusBargeld flag takes the
                // captured value, else the first matching netGrundlagen setting, else 0, cast to
                // bit. DISTINCT removes duplicate rows the joins may produce.
                SqlListReader.Command.CommandText = "SELECT DISTINCT " +
                        "	tt.Reihenfolge, tt.Tour, tt.Datum, (SELECT Bezeichnung FROM netTour WHERE Tour=tt.Tour AND Mandant=tt.Mandant) AS TourName, " +
                        "	tp.MitarbeiterNummer AS MitarbeiterID, m.Matchcode AS MitarbeiterName, " +
                        "	fe.ErfassungID, tf.FuellzettelID, k.Matchcode AS KundeMatchcode, o.Objektnummer, o.Standort, " +
                        "    fe.GeldEntnommen AS EntnommenBargeld, fe.AnzahlJeton01 AS EntnommenJeton1, fe.AnzahlJeton02 AS EntnommenJeton2, fe.Wechselgeld AS EinlageWechselgeld, " +
                        "    CAST(COALESCE(fe.WechselgeldAusBargeld, (SELECT TOP(1) Wert FROM netGrundlagen WHERE Addin='zenlera.Vending.Fuellzettel' AND Eigenschaft='EinlageWechselgeldAusBargeld' AND Mandant=tt.Mandant), 0) AS bit) AS EinlageWechselgeldAusBargeld, " +
                        "    fe.Testgeld AS EinlageTestgeld, " +
                        "    CAST(COALESCE(fe.TestgeldAusBargeld, (SELECT TOP(1) Wert FROM netGrundlagen WHERE Addin='zenlera.Vending.Fuellzettel' AND Eigenschaft='EinlageTestgeldAusBargeld' AND Mandant=tt.Mandant), 0) AS bit) AS EinlageTestgeldAusBargeld, " +
                        "    fe.Pfandgeld AS EinlagePfandgeld, " +
                        "    CAST(COALESCE(fe.PfandgeldAusBargeld, (SELECT TOP(1) Wert FROM netGrundlagen WHERE Addin='zenlera.Vending.Fuellzettel' AND Eigenschaft='EinlagePfandgeldAusBargeld' AND Mandant=tt.Mandant), 0) AS bit) AS EinlagePfandgeldAusBargeld, " +
                        "    fe.GeldGezaehlt AS BargeldKontrolle, fe.KontrolleJeton01 AS Jeton1Kontrolle, fe.KontrolleJeton02 AS Jeton2Kontrolle, fe.Jeton01Wert, fe.Jeton02Wert, fe.AbgeschlossenAm, fe.AbgeschlossenVon, " +
                        "    fe.GesperrtAm, fe.GesperrtVon, fe.LagerJobID, a.Matchcode AS AdresseMatchcode, o.PlatzIDEntnahme, o.PlatzIDZugang, o.IstKundenlager, tt.GedrucktAm, fe.BelID " +
                        "FROM netObjektTourenplanungTagesTouren tt " +
                        "	LEFT JOIN netTour tp ON tp.Tour=tt.Tour AND tp.Mandant=tt.Mandant " +
                        "    LEFT JOIN KHKMitarbeiter m ON m.Nummer=tp.MitarbeiterNummer AND m.Mandant=tp.Mandant " +
                        "	JOIN netSMObjekte o ON o.Objektnummer=tt.Objektnummer AND o.Mandant=tt.Mandant " +
                        "	JOIN KHKKontokorrent k ON k.Kto=tt.Kto AND k.Mandant=tt.Mandant " +
                        "    JOIN KHKAdressen a ON a.Adresse=tt.Adresse AND a.Mandant=tt.Mandant " +
                        "	LEFT JOIN netObjektTourenplanungFuellzettel tf ON tf.FuellzettelID=ISNULL(tt.FuellzettelID, (SELECT TOP(1) FuellzettelID FROM netObjektTourenplanungFuellzettel WHERE Objektnummer=tt.Objektnummer AND Mandant=tt.Mandant ORDER BY FuellzettelID DESC)) AND tf.Objektnummer=o.Objektnummer " +
                        "    LEFT JOIN netObjektTourenplanungFuellzettelErfassung fe ON fe.FuellzettelID=tf.FuellzettelID AND fe.Tour=tt.Tour AND fe.Datum=tt.Datum " +
                        "WHERE" + (_Tour != null ? " tt.Tour=@Tour AND" : "") + " tt.Mandant=@Mandant AND tt.Datum=@Datum " +
                        "ORDER BY tt.Tour, tt.Reihenfolge";
                // The Tour parameter is appended in both cases. When _Tour is null the SQL does
                // not reference it.
                SqlListReader.Command.AppendInParameter("Tour", typeof(string), _Tour);
                SqlListReader.Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                // Unlike the other date filters in this class, _Datum is not reduced to .Date
                // here. tt.Datum is compared for equality with the value as passed.
                SqlListReader.Command.AppendInParameter("Datum", typeof(DateTime), _Datum);
                return SqlListReader.GetList();
            }
        }

        /// <summary>
        /// ruft die Anwahlfächer-Daten ab, die zum Artikelnummer gehören
        /// </summary>
        /// <param name="_NewIndex">Index für die neu anzuwählende Reihe</param>
        public vmAnwahlFaecherErfassung GetAnwahlFaecherErfassungByArtikelnummer(Int32 _NewIndex, string _Artikelnummer)
        {
            using (SqlObjectReader<vmAnwahlFaecherErfassung> _SqlObjectReader = new SqlObjectReader<vmAnwahlFaecherErfassung>(Mandant.MainDevice.GenericConnection))
            {
                // One article row is shaped like a dispenser slot entry. Reihenfolge is the
                // caller's @NewIndex, IstBehaelter is always false, and the columns the article
                // table does not provide come back as NULL. The ORDER BY refers to the constant
                // Reihenfolge alias, so it has no effect on which row TOP(1) takes.
                _SqlObjectReader.Command.CommandText = @"
                    SELECT TOP(1)
                    	@NewIndex AS Reihenfolge, NULL AS AnwahlBehaelter, a.Artikelnummer, CAST(0 AS bit) AS IstBehaelter, a.Bezeichnung1, NULL AS Einzelpreis, NULL Kapazitaet,
                        a.Basismengeneinheit, a.Lagermengeneinheit, a.Verkaufsmengeneinheit, a.DezimalstellenBasis, a.DezimalstellenLager, a.DezimalstellenVK, a.UmrechnungsfaktorVK, 
                        NULL AS UmrechnungsFaktorLME, a.PlatzID, NULL AS Umrechnungsfaktor, NULL AS Mengeneinheit, NULL AS NKS, NULL AS Mengenart, NULL AS Menge, NULL AS MengeRueck
                    FROM KHKArtikel a
                    WHERE a.Artikelnummer=@Artikelnummer AND a.Mandant=@Mandant
                    ORDER BY Reihenfolge";
                _SqlObjectReader.Command.AppendInParameter("NewIndex", typeof(int), _NewIndex);
                _SqlObjectReader.Command.AppendInParameter("Artikelnummer", typeof(String), _Artikelnummer);
                _SqlObjectReader.Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                return _SqlObjectReader.GetObject();
            }
        }

        /// <summary>
        /// Fügt den Artikel zum angegebenen Füllzettel hinzu
        /// </summary>
        public void SaveFuellzettelArtikel(int _FuellzettelID, int _Reihenfolge, string _Artikelnummer, string _Bezeichnung, string _Anwahl)
        {
            // A non-positive slip id or a blank article number is ignored without writing
            // anything.
            if (_FuellzettelID <= 0 || string.IsNullOrWhiteSpace(_Artikelnummer))
                return;
            IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            // IstBehaelter is fixed to 0, so this always adds a plain article, never a container,
            // at the given position.
            Command.CommandText = "INSERT INTO netObjektTourenplanungFuellzettelArtikel (FuellzettelID, Reihenfolge, ArtikelnummerElement, IstBehaelter, Bezeichnung, AnwahlBehaelter) VALUES (@FuellzettelID, @Reihenfolge, @ArtikelnummerElement, 0, @Bezeichnung, @AnwahlBehaelter)";
            Command.AppendInParameter("FuellzettelID", typeof(Int32), _FuellzettelID);
            Command.AppendInParameter("Reihenfolge", typeof(Int32), _Reihenfolge);
            Command.AppendInParameter("ArtikelnummerElement", typeof(string), _Artikelnummer);
            Command.AppendInParameter("Bezeichnung", typeof(string), _Bezeichnung);
            Command.AppendInParameter("AnwahlBehaelter", typeof(string), _Anwahl);
            Command.ExecuteNonQuery();
        }

        public void DeleteFuellzettelArtikel(int _FuellzettelID, int _Reihenfolge, string _Artikelnummer)
        {
            // Uses the same guard as SaveFuellzettelArtikel. The delete must match slip, position
            // and article number together, so a row at a different position is kept.
            if (_FuellzettelID <= 0 || string.IsNullOrWhiteSpace(_Artikelnummer))
                return;
            IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            Command.CommandText = "DELETE FROM netObjektTourenplanungFuellzettelArtikel WHERE FuellzettelID=@FuellzettelID AND Reihenfolge=@Reihenfolge AND ArtikelnummerElement=@ArtikelnummerElement";
            Command.AppendInParameter("FuellzettelID", typeof(Int32), _FuellzettelID);
            Command.AppendInParameter("Reihenfolge", typeof(Int32), _Reihenfolge);
            Command.AppendInParameter("ArtikelnummerElement", typeof(string), _Artikelnummer);
            Command.ExecuteNonQuery();
        }

        public bool ExistsObjektArtikelnummer(string _Objektnummer, string _Artikelnummer)
        {
            IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            // This is an existence check. Reader.Read() returns true when at least one row
            // matches, and the selected value itself is never used.
            Command.CommandText = "SELECT 1 FROM netSMObjekteFuellartikel WHERE Objektnummer=@Objektnummer AND Artikelnummer=@Artikelnummer AND Mandant=@Mandant";
            Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            Command.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            // DontCloseConnection keeps the shared connection open after the reader is disposed,
            // so later commands on it still work.
            using (IGenericReader Reader = Command.ExecuteReader(GenericReaderBehaviour.DontCloseConnection))
                return Reader.Read();
        }

        public void RemoveObjektArtikel(string _Objektnummer, string _Artikelnummer)
        {
            // Both keys are required, and a blank one turns the call into a no-op.
            if (string.IsNullOrWhiteSpace(_Objektnummer) || string.IsNullOrWhiteSpace(_Artikelnummer))
                return;
            IGenericCommand Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            Command.CommandText = "DELETE FROM netSMObjekteFuellartikel WHERE Objektnummer=@Objektnummer AND Artikelnummer=@Artikelnummer AND Mandant=@Mandant";
            Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            Command.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            // The object is only marked with FuellartikelDirty=1 when a fill article row was
            // actually deleted. Removing an article the object does not have changes nothing.
            if (Command.ExecuteNonQuery() == 0)
                return;
            Command = Mandant.MainDevice.GenericConnection.CreateCommand();
            Command.CommandText = "UPDATE netSMObjekte SET FuellartikelDirty=1 WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
            Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            Command.ExecuteNonQuery();
        }

        public void SaveObjektArtikel(string _Objektnummer, string _Artikelnummer, string _Anwahl = null)
        {
            // Both keys are required, and a blank one turns the call into a no-op.
            if (string.IsNullOrWhiteSpace(_Objektnummer) || string.IsNullOrWhiteSpace(_Artikelnummer))
                return;
            try
            {
                // These commands run through Mandant's own transaction and CreateCommand, not
                // through MainDevice.GenericConnection as in the methods above.
                Mandant.BeginTransaction();
                IGenericCommand Command = Mandant.CreateCommand();
                // New fill articles are inserted with Basis set to 0.
                Command.CommandText = "INSERT INTO netSMObjekteFuellartikel (Objektnummer, Artikelnummer, Mandant, Basis) VALUES (@Objektnummer, @Artikelnummer, @Mandant, 0)";
                Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
                Command.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
                Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                if (Command.ExecuteNonQuery() == 0)
                    return;
                // A selection row is written only when _Anwahl has content. It carries a fixed
                // remark saying it was added from fill slip capture.
                if (!string.IsNullOrWhiteSpace(_Anwahl))
                {
                    Command = Mandant.CreateCommand();
                    Command.CommandText = "INSERT INTO netSMObjekteFuellartikelAnwahl (Objektnummer, Artikelnummer, Mandant, Anwahl, Bemerkung) VALUES (@Objektnummer, @Artikelnummer, @Mandant, @Anwahl, 'Aus Füllzettelerfassung hinzugefügt')";
                    Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
                    Command.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
                    Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                    Command.AppendInParameter("Anwahl", typeof(string), _Anwahl);
                    Command.ExecuteNonQuery();
                }
                // Adding an article also sets FuellartikelDirty=1 on the object, the same flag
                // RemoveObjektArtikel sets.
                Command = Mandant.CreateCommand();
                Command.CommandText = "UPDATE netSMObjekte SET FuellartikelDirty=1 WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
                Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                Command.ExecuteNonQuery();
                Mandant.CommitTransaction();
            }
            catch
            {
                // On any error the transaction is rolled back and the exception rethrown with
                // `throw;`, which keeps its original stack trace.
                Mandant.RollbackTransaction();
                throw;
            }
        }
    }
}
