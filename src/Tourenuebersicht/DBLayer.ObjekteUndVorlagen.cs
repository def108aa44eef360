/*
 * Loads vending objects, customers, visit details, weekly templates, staff with their tours, and
 * object counters for the tour overview view models. It also updates suggested fill quantities and
 * deletes templates. The object and customer lists share one SELECT over netSMObjekte, joined with
 * group, customer, address, article, first tour and filler. Optional filters are appended as SQL
 * fragments whose values are bound as parameters. The staff member in AppCore.VMTourenuebersicht
 * chooses which tour counts as an object's first tour. Template positions become dated tour
 * entries by adding their day offset to a reference date.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace zenlera.Vending.Tourenuebersicht
{
    public partial class DBLayer
    {
        /// <summary>
        /// Returns the objects taking part in tour planning, filtered by the picker. A null picker
        /// means no TOP limit and none of the staff-member or active-flag restrictions.
        /// </summary>
        public List<vmObjekt> GetObjekte(Dispatcher _Dispatcher, vmObjektPicker _vmObjektPicker = null)
        {
            List<vmObjekt> result = new List<vmObjekt>();

            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");

            string filterfeld_where = "";

            if (_vmObjektPicker == null) _vmObjektPicker = new vmObjektPicker() { Max500 = false, ZeigeNurMitarbeiterObjekte = false, ZeigeNurAktiveAdressen = false, ZeigeNurAktiveKunden = false, ZeigeNurAktiveObjekte = false };

            if (!string.IsNullOrWhiteSpace(_vmObjektPicker.FilterText))
            {
                // An unescaped * becomes the SQL wildcard %, and an escaped \* becomes a literal
                // *, before EnsureEndsWith("%") is applied. For example, "AB*12" becomes "AB%12"
                // and "A\*B" becomes "A*B" before that last step.
                string filtertext = Regex.Replace(_vmObjektPicker.FilterText, @"(?<!\\)" + Regex.Escape("*"), "%").Replace(@"\*", "*").EnsureEndsWith("%");

                // Each filter type adds exactly one LIKE condition and binds one parameter. A
                // filter type not listed here leaves the query unfiltered by text.
                switch (_vmObjektPicker.FilterArt)
                {
                    case vmObjektPicker.FilterArten.Automatenkennung:
                        filterfeld_where = " AND o.Objektkennung LIKE @Objektkennung";
                        cmd.AppendInParameter("Objektkennung", typeof(string), filtertext);
                        break;
                    case vmObjektPicker.FilterArten.Kundenbezeichnung:
                        filterfeld_where = " AND k.Matchcode LIKE @KundeMatchcode";
                        cmd.AppendInParameter("KundeMatchcode", typeof(string), filtertext);
                        break;
                    case vmObjektPicker.FilterArten.Kundennummer:
                        filterfeld_where = " AND k.Kto LIKE @KundeId";
                        cmd.AppendInParameter("KundeId", typeof(string), filtertext);
                        break;
                    case vmObjektPicker.FilterArten.Automatenbezeichnung:
                        filterfeld_where = " AND o.Bezeichnung LIKE @Bezeichnung";
                        cmd.AppendInParameter("Bezeichnung", typeof(string), filtertext);
                        break;
                    case vmObjektPicker.FilterArten.Automatennummer:
                        filterfeld_where = " AND o.Objektnummer LIKE @Objektnummer";
                        cmd.AppendInParameter("Objektnummer", typeof(string), filtertext);
                        break;
                    case vmObjektPicker.FilterArten.Automatenort:
                        filterfeld_where = " AND a.Lieferort LIKE @Lieferort";
                        cmd.AppendInParameter("Lieferort", typeof(string), filtertext);
                        break;
                    case vmObjektPicker.FilterArten.Artikelnummer:
                        filterfeld_where = " AND art.Artikelnummer LIKE @Artikelnummer";
                        cmd.AppendInParameter("Artikelnummer", typeof(string), filtertext);
                        break;
                }
            }

            // Objekte, die einerseits in aktiven Touren dieses Mitarbeiters liegen, oder die vom Mitarbeiter befüllt werden (auch wenn sie in keiner Tour liegen)

            // ACHTUNG: wenn sich query_SM_Objekte_auflisten ändert, muss auch GetObjekt() hier im DBLayer angepasst werden!
            cmd.CommandText =
                @"
SELECT" + (_vmObjektPicker.Max500 ? " TOP(500)" : "") + @"
	o.Objektnummer, o.Objektkennung, o.Bezeichnung, o.Standort, o.Besuchsdauer, o.Jeton01Wert, o.Jeton02Wert, o.ZaehlerVersion, o.Befueller AS Befueller, m.Matchcode AS BefuellerMatchcode, o.Ranking,
	art.Artikelnummer, art.Matchcode AS ArtikelMatchcode, k.Kto AS KundeId, k.Matchcode AS KundeMatchcode, k.USER_Farbe AS KundeFarbe, tmpErsteTour.ErsteTour, og.Kuerzel AS KategorieKuerzel,
	a.Adresse AS AdresseId, a.Matchcode AS AdresseMatchcode, a.Name1 AS AdresseName1, a.Name2 AS AdresseName2, a.LieferStrasse AS Lieferstrasse, a.LieferPLZ AS LieferPLZ, a.LieferOrt AS Lieferort, a.LieferLand AS Lieferland,
	a.USER_Lat AS AdresseLatitude, a.USER_Lng AS AdresseLongitude, t.MitarbeiterNummer AS Mitarbeiter, o.FuellrhythmusAlleWochen, o.FuellrhythmusJeTage
FROM netSMObjekte o
	LEFT JOIN netSMObjekteGruppen og ON og.Objektgruppe=o.Objektgruppe
	JOIN KHKKontokorrent k ON k.kto=o.Kto AND k.Mandant=o.Mandant
	JOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant
	LEFT JOIN KHKArtikel art ON art.Artikelnummer=o.Artikelnummer AND art.Mandant=o.Mandant
	OUTER APPLY (
		SELECT TOP(1) pos.Tour AS ErsteTour, pos.Mandant
		FROM netObjektTourenplanungPositionen pos
			JOIN netTour t2 ON t2.Tour=pos.Tour AND t2.Mandant=pos.Mandant
		WHERE pos.Objektnummer=o.Objektnummer AND pos.Mandant=o.Mandant AND t2.MitarbeiterNummer=@Mitarbeiter
		ORDER BY pos.Reihenfolge
		) tmpErsteTour
	LEFT JOIN netTour t ON t.Tour=tmpErsteTour.ErsteTour AND t.Mandant=tmpErsteTour.Mandant
    LEFT JOIN KHKMitarbeiter m ON m.Nummer=o.Befueller AND m.Mandant=o.Mandant
WHERE o.Mandant=@Mandant AND o.TeilnahmeTourenplanung=1
    " + (_vmObjektPicker.ZeigeNurMitarbeiterObjekte ? @" AND(t.MitarbeiterNummer=@Mitarbeiter OR o.Befueller=@Mitarbeiter)" : "") + @"
    " + (_vmObjektPicker.ZeigeNurAktiveObjekte ? " AND o.Aktiv=-1" : "") + @"
    " + (_vmObjektPicker.ZeigeNurAktiveKunden ? " AND k.Aktiv=-1" : "") + @"
    " + (_vmObjektPicker.ZeigeNurAktiveAdressen ? " AND a.Aktiv=-1" : "") + @"
    " + filterfeld_where + @"
ORDER BY o.Objektkennung";

            // @Mitarbeiter is used twice: in the OUTER APPLY that picks this staff member's tour
            // position with the lowest Reihenfolge as ErsteTour, and in the optional
            // ZeigeNurMitarbeiterObjekte condition. Max500 inserts TOP(500) right after SELECT.
            cmd.AppendInParameter("Mitarbeiter", typeof(String), AppCore.VMTourenuebersicht.Mitarbeiter);
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);


            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Nur Objekt aufnehmen, wenn es in einer aktiven Tour vorkommt
                    if (reader.GetString("ErsteTour") == null) continue;

                    // Reaching this line requires a non-null ErsteTour, which exists only if the
                    // OUTER APPLY found a position on a tour of the current staff member. Every
                    // returned object therefore has such a position.
                    result.Add(new vmObjekt(_Dispatcher, reader));
                }
            }

            return result;
        }

        /// <summary>
        /// Loads one object by number with the same column list as GetObjekte, so vmObjekt can read
        /// both results alike. The first tour here is looked up through the object's own
        /// Mitarbeiter column instead of the current staff member, and no ErsteTour check is made.
        /// </summary>
        public vmObjekt GetObjekt(string _Objektnummer, bool _MitZaehler)
        {
            using (SqlObjectReader<vmObjekt> reader = new SqlObjectReader<vmObjekt>(Mandant.MainDevice.GenericConnection))
            {
                reader.Command.CommandText =
                    @"
SELECT TOP(1)
	o.Objektnummer, o.Objektkennung, o.Bezeichnung, o.Standort, o.Besuchsdauer, o.Jeton01Wert, o.Jeton02Wert, o.ZaehlerVersion, o.Befueller AS Befueller, m.Matchcode AS BefuellerMatchcode, o.Ranking,
	art.Artikelnummer, art.Matchcode AS ArtikelMatchcode, k.Kto AS KundeId, k.Matchcode AS KundeMatchcode, k.USER_Farbe AS KundeFarbe, tmpErsteTour.ErsteTour, og.Kuerzel AS KategorieKuerzel,
	a.Adresse AS AdresseId, a.Matchcode AS AdresseMatchcode, a.Name1 AS AdresseName1, a.Name2 AS AdresseName2, a.LieferStrasse AS Lieferstrasse, a.LieferPLZ AS LieferPLZ, a.LieferOrt AS Lieferort, a.LieferLand AS Lieferland,
	a.USER_Lat AS AdresseLatitude, a.USER_Lng AS AdresseLongitude, t.MitarbeiterNummer AS Mitarbeiter, o.FuellrhythmusAlleWochen, o.FuellrhythmusJeTage
FROM netSMObjekte o
	LEFT JOIN netSMObjekteGruppen og ON og.Objektgruppe=o.Objektgruppe
	JOIN KHKKontokorrent k ON k.kto=o.Kto AND k.Mandant=o.Mandant
	JOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant
	LEFT JOIN KHKArtikel art ON art.Artikelnummer=o.Artikelnummer AND art.Mandant=o.Mandant
	OUTER APPLY (SELECT TOP(1) pos.Tour AS ErsteTour, pos.Mandant
		FROM netObjektTourenplanungPositionen pos
			JOIN netTour t2 ON t2.Tour=pos.Tour AND t2.Mandant=pos.Mandant
		WHERE pos.Objektnummer=o.Objektnummer AND pos.Mandant=o.Mandant AND t2.MitarbeiterNummer=o.Mitarbeiter ORDER BY pos.Reihenfolge
		) tmpErsteTour
	LEFT JOIN netTour t ON t.Tour=tmpErsteTour.ErsteTour AND t.Mandant=tmpErsteTour.Mandant
    LEFT JOIN KHKMitarbeiter m ON m.Nummer=o.Befueller AND m.Mandant=o.Mandant
WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant";

                reader.Command.AppendInParameter("Objektnummer", typeof(String), _Objektnummer);
                reader.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                // GetObject can return null for an unknown number, which is why the counter load
                // below checks for it first.
                vmObjekt result = reader.GetObject();

                // Counters are loaded only on request, so callers that do not need them avoid the
                // extra database work.
                if (result != null && _MitZaehler) result.LoadZaehler();

                return result;
            }
        }

        /// <summary>
        /// Lists objects by customer with the same columns and ErsteTour rule as GetObjekte. Only
        /// customer name or number can be filtered, and there is no TeilnahmeTourenplanung or
        /// active-object condition. The picker is dereferenced without a null check.
        /// </summary>
        public List<vmObjekt> GetKunden(Dispatcher _Dispatcher, vmKundePicker _vmObjektPicker)
        {
            List<vmObjekt> result = new List<vmObjekt>();

            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");

            string filterfeld_where = "";

            if (!string.IsNullOrWhiteSpace(_vmObjektPicker.FilterText))
            {
                switch (_vmObjektPicker.FilterArt)
                {
                    case vmKundePicker.FilterArten.Kundenbezeichnung:
                        filterfeld_where = " AND k.Matchcode LIKE @KundeMatchcode";
                        // Here * is not translated; the text is used as typed, with only
                        // EnsureEndsWith("%") applied.
                        cmd.AppendInParameter("KundeMatchcode", typeof(string), _vmObjektPicker.FilterText.EnsureEndsWith("%"));
                        break;
                    case vmKundePicker.FilterArten.Kundennummer:
                        filterfeld_where = " AND k.Kto LIKE @KundeId";
                        cmd.AppendInParameter("KundeId", typeof(string), _vmObjektPicker.FilterText.EnsureEndsWith("%"));
                        break;
                }
            }

            // - Objekte, die einerseits in aktiven Touren dieses Mitarbeiters liegen, oder die vom Mitarbeiter befüllt werden (auch wenn sie in keiner Tour liegen)
            cmd.CommandText = @"
SELECT " + (_vmObjektPicker.Max500 ? " TOP(500)" : "") + @"
    o.Objektnummer, o.Objektkennung, o.Bezeichnung, o.Standort, o.Besuchsdauer, o.Jeton01Wert, o.Jeton02Wert, o.ZaehlerVersion, o.Befueller AS Befueller, m.Matchcode AS BefuellerMatchcode, o.Ranking,
    art.Artikelnummer, art.Matchcode AS ArtikelMatchcode, k.Kto AS KundeId, k.Matchcode AS KundeMatchcode, k.USER_Farbe AS KundeFarbe, tmpErsteTour.ErsteTour, og.Kuerzel AS KategorieKuerzel,
    a.Adresse AS AdresseId, a.Matchcode AS AdresseMatchcode, a.Name1 AS AdresseName1, a.Name2 AS AdresseName2, a.LieferStrasse AS Lieferstrasse, a.LieferPLZ AS LieferPLZ, a.LieferOrt AS Lieferort, a.LieferLand AS Lieferland,
    a.USER_Lat AS AdresseLatitude, a.USER_Lng AS AdresseLongitude, t.MitarbeiterNummer AS Mitarbeiter, o.FuellrhythmusAlleWochen, o.FuellrhythmusJeTage
FROM netSMObjekte o
	LEFT JOIN netSMObjekteGruppen og ON og.Objektgruppe=o.Objektgruppe
	JOIN KHKKontokorrent k ON k.kto=o.Kto AND k.Mandant=o.Mandant
    JOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant
    LEFT JOIN KHKArtikel art ON art.Artikelnummer=o.Artikelnummer AND art.Mandant=o.Mandant
    OUTER APPLY (SELECT TOP(1) pos.Tour AS ErsteTour, pos.Mandant
        FROM netObjektTourenplanungPositionen pos
            JOIN netTour t2 ON t2.Tour=pos.Tour AND t2.Mandant=pos.Mandant
        WHERE pos.Objektnummer=o.Objektnummer AND pos.Mandant=o.Mandant AND t2.MitarbeiterNummer=@Mitarbeiter ORDER BY pos.Reihenfolge
        ) tmpErsteTour
    LEFT JOIN netTour t ON t.Tour=tmpErsteTour.ErsteTour AND t.Mandant=tmpErsteTour.Mandant
    LEFT JOIN KHKMitarbeiter m ON m.Nummer=o.Befueller AND m.Mandant=o.Mandant
WHERE o.Mandant=@Mandant
" + (_vmObjektPicker.ZeigeNurAktiveKunden ? " AND k.Aktiv=-1" : "") + @"
" + (_vmObjektPicker.ZeigeNurAktiveAdressen ? " AND a.Aktiv=-1" : "") + @"
" + filterfeld_where + @"
ORDER BY o.Objektkennung";

            cmd.AppendInParameter("Mitarbeiter", typeof(String), AppCore.VMTourenuebersicht.Mitarbeiter);
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);

            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Nur Objekt aufnehmen, wenn es in einer aktiven Tour vorkommt
                    if (reader.GetString("ErsteTour") == null) continue;

                    // As in GetObjekte, rows without a first tour of the current staff member have
                    // already been skipped by this point.
                    result.Add(new vmObjekt(_Dispatcher, reader));
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the suggested quantity for one article of an object. Containers are stored in
        /// netSMObjekteFuellartikelBehaelter and matched on Element; other articles are stored in
        /// netSMObjekteFuellartikel and matched on Artikelnummer. A missing row simply updates
        /// nothing.
        /// </summary>
        public void SetVorschlagMenge(string _Objektnummer, bool _IstBehaelter, string _Artikelnummer, decimal? _VorschlagMenge)
        {
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            if (_IstBehaelter)
                cmd.CommandText = @"UPDATE netSMObjekteFuellartikelBehaelter SET VorschlagMenge=@VorschlagMenge WHERE Objektnummer=@Objektnummer AND Element=@Artikelnummer AND Mandant=@Mandant";
            else
                cmd.CommandText = @"UPDATE netSMObjekteFuellartikel SET VorschlagMenge=@VorschlagMenge WHERE Objektnummer=@Objektnummer AND Artikelnummer=@Artikelnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("VorschlagMenge", typeof(decimal), _VorschlagMenge);
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds visit details for a tour entry. LetzterBesuch is the latest day-tour date for the
        /// object strictly before the entry's date. GesamtGewicht and Anzahl are returned as NULL
        /// placeholders. An unknown object still yields details built from the tour entry alone.
        /// </summary>
        public vmBesuchsdetails GetBesuchsdetails(vmToureintrag _Toureintrag)
        {
            vmBesuchsdetails result = null;

            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");

            // Es wird immer der letzte Besuch geholt
            cmd.CommandText = @"SELECT TOP(1) 
	o.Objektnummer, o.AbrechnungUeber, o.FuellrhythmusAlleWochen, o.FuellrhythmusJeTage, NULL AS GesamtGewicht, NULL AS Anzahl, 
	(SELECT TOP(1) tt.Datum FROM netObjektTourenplanungTagesTouren tt WHERE tt.Objektnummer=o.Objektnummer AND tt.Mandant=o.Mandant AND tt.Datum < @AbDatum ORDER BY tt.Datum DESC) AS LetzterBesuch, 
    o.Besuchsdauer
FROM netSMObjekte o WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant";

            // Dropping the time means that tours earlier on the same day are not counted as a
            // previous visit.
            cmd.AppendInParameter("AbDatum", typeof(DateTime), _Toureintrag.Datum.Date);
            cmd.AppendInParameter("Objektnummer", typeof(string), _Toureintrag.Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);

            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (reader.Read()) result = new vmBesuchsdetails(_Toureintrag, reader);
                else result = new vmBesuchsdetails(_Toureintrag);
            }

            // Automatenartikel und Füllsollwerte holen
            if (result != null && result.Toureintrag != null && !string.IsNullOrWhiteSpace(result.Toureintrag.Objektnummer))
                result.Automatenartikel = AppCore.DBLayer.GetAutomatenartikel(result.Toureintrag.Objektnummer);

            // Automatenartikel is filled through AppCore.DBLayer, not through this instance, and
            // only when the tour entry has an object number.
            return result;
        }

        /// <summary>
        /// Lists weekly templates sorted by name, each with two counts: all of its positions, and
        /// the positions on active tours of the current staff member. The Eigene filter limits the
        /// list to templates created by the logged-in user name.
        /// </summary>
        public List<vmWochenVorlage> GetWochenVorlagen(vmVorlageLaden _vmVorlageLaden)
        {
            List<vmWochenVorlage> result = new List<vmWochenVorlage>();

            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");

            string sqlwhereFilter = "";
            switch (_vmVorlageLaden.FilterArt)
            {
                case vmVorlageLaden.FilterArten.Eigene:
                    sqlwhereFilter += " AND AngelegtVon=@AngelegtVon";
                    cmd.AppendInParameter("AngelegtVon", typeof(string), Mandant.MainDevice.UserName);
                    break;
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(_vmVorlageLaden.FilterText))
            {
                sqlwhereFilter += " AND (nameVorlage LIKE @nameVorlage OR Beschreibung LIKE @nameVorlage)";
                // A trailing % is added only if missing, so "Nord" matches names or descriptions
                // starting with "Nord", while "Nord%" is used unchanged.
                cmd.AppendInParameter("nameVorlage", typeof(string), _vmVorlageLaden.FilterText.EndsWith("%") ? _vmVorlageLaden.FilterText : _vmVorlageLaden.FilterText + "%");
            }

            cmd.CommandText = @"SELECT idVorlage, nameVorlage, Beschreibung, AngelegtVon, AngelegtAm, GeaendertVon, GeaendertAm,
                                            (SELECT COUNT(*) FROM netObjektTourenplanungVorlagenPositionen WHERE idVorlage=netObjektTourenplanungVorlagenKopf.idVorlage AND Mandant=netObjektTourenplanungVorlagenKopf.Mandant) AS AnzahlPositionen,
                                            (
	                                            SELECT COUNT(*)
    	                                        FROM netObjektTourenplanungVorlagenPositionen
	                                            WHERE idVorlage=netObjektTourenplanungVorlagenKopf.idVorlage AND Mandant=netObjektTourenplanungVorlagenKopf.Mandant AND
	                                            Tour IN
	                                            (
		                                            SELECT Tour AS idTour
		                                            FROM netTour
		                                            WHERE MitarbeiterNummer=@Mitarbeiter AND Mandant=netObjektTourenplanungVorlagenPositionen.Mandant AND Aktiv=1
	                                            )
	                                            AND Mandant=netObjektTourenplanungVorlagenKopf.Mandant
                                            ) AS AnzahlPositionenInTouren
                                        FROM netObjektTourenplanungVorlagenKopf WHERE Mandant=@Mandant
                                        " + sqlwhereFilter + @"
                                        ORDER BY nameVorlage";

            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            cmd.AppendInParameter("Mitarbeiter", typeof(string), AppCore.VMTourenuebersicht.Mitarbeiter);


            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) result.Add(new vmWochenVorlage(reader));
            }

            return result;
        }
        /// <summary>
        /// Deletes a template's positions and then its head row in one transaction, so an error
        /// leaves both in place.
        /// </summary>
        public void DeleteWochenVorlage(vmWochenVorlage _WochenVorlage)
        {
            try
            {
                Mandant.MainDevice.GenericConnection.BeginTransaction();

                IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
                cmd.CommandText = @"DELETE FROM netObjektTourenplanungVorlagenPositionen WHERE idVorlage=@idVorlage AND Mandant=@Mandant";
                cmd.AppendInParameter("idVorlage", typeof(int), _WochenVorlage.Id);
                cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                cmd.ExecuteNonQuery();

                cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
                cmd.CommandText = @"DELETE FROM netObjektTourenplanungVorlagenKopf WHERE idVorlage=@idVorlage AND Mandant=@Mandant";
                cmd.AppendInParameter("idVorlage", typeof(int), _WochenVorlage.Id);
                cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                cmd.ExecuteNonQuery();

                Mandant.MainDevice.GenericConnection.CommitTransaction();
            }
            catch (Exception ex)
            {
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                throw ex;
            }
        }
        /// <summary>
        /// Turns template positions into unsaved tour entries. Each Datum is the reference date
        /// plus the position's DatumOffset in days, so an offset of 2 gives the day two days after
        /// the reference date. Positions on inactive tours are left out. BelID, FuellzettelID and
        /// GedrucktAm are NULL, and AngelegtAm is the query time.
        /// </summary>
        public List<vmToureintrag> GetWochenVorlagePositionen(vmWochenVorlage _WochenVorlage, DateTime _ReferenzDatum)
        {
            List<vmToureintrag> result = new List<vmToureintrag>();
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            cmd.CommandText = @"
SELECT pos.Tour, pos.Objektnummer, DATEADD(DAY, pos.DatumOffset, @Datum) AS Datum, pos.USER_Info, NULL AS BelID, NULL AS FuellzettelID, GETDATE() AS AngelegtAm, NULL AS GedrucktAm,
    o.Bezeichnung AS Objektmatchcode, o.Objektkennung, o.Standort AS ObjektStandort, o.Besuchsdauer, o.Ranking, pos.Kasse, pos.Checkliste,
    a.Adresse AS AdresseId, a.Matchcode AS AdresseMatchcode, a.Name1 AS AdresseName1, a.Name2 AS AdresseName2, a.LieferStrasse AS ObjektLieferstrasse,
    a.LieferPLZ AS ObjektLieferPLZ, a.LieferOrt AS ObjektLieferort, a.LieferLand AS ObjektLieferland, og.Kuerzel AS KategorieKuerzel,
    a.USER_Lat AS AdresseLatitude, a.USER_Lng AS AdresseLongitude, k.Kto AS KundeId, k.Matchcode AS KundeMatchcode, k.USER_Farbe AS KundeFarbe
FROM netObjektTourenplanungVorlagenPositionen pos
    JOIN netTour t ON t.Tour=pos.Tour AND t.Mandant=pos.Mandant
    JOIN netSMObjekte o ON o.Objektnummer=pos.Objektnummer AND o.Mandant=pos.Mandant
	    LEFT JOIN netSMObjekteGruppen og ON og.Objektgruppe=o.Objektgruppe
    JOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant
    JOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant
WHERE pos.idVorlage=@idVorlage AND pos.Mandant=@Mandant AND t.Aktiv=1 ORDER BY DatumOffset, Reihenfolge";


            cmd.AppendInParameter("idVorlage", typeof(int), _WochenVorlage.Id);
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            cmd.AppendInParameter("Datum", typeof(DateTime), _ReferenzDatum.Date);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) result.Add(new vmToureintrag(reader));
            }

            return result;
        }

        /// <summary>
        /// Returns the active staff members assigned to the tour module, ordered by Matchcode. Each
        /// one's TourenListe is refilled with their active tours, and a leading "--- Alle ---"
        /// entry is added.
        /// </summary>
        public List<vmMitarbeiter> GetMitarbeiter()
        {
            List<vmMitarbeiter> result = new List<vmMitarbeiter>();
            using (SqlListReader<vmMitarbeiter> reader = new SqlListReader<vmMitarbeiter>(Mandant.MainDevice.GenericConnection, null))
            {
                reader.Command.CommandText = "SELECT m.Nummer AS idMitarbeiter, m.Matchcode AS nameMitarbeiter " +
                                                "FROM KHKMitarbeiter m " +
                                                    "JOIN netMitarbeiterModulZuordnung mz ON mz.MitarbeiterNummer=m.Nummer AND mz.Mandant=m.Mandant " +
                                                "WHERE m.Mandant=@Mandant AND m.Aktiv=-1 AND mz.ModulID=@ModulID ORDER BY m.Matchcode";
                reader.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                // The module assignment is matched by the module GUID in its string form.
                reader.Command.AppendInParameter("ModulID", typeof(string), ModuleGUID.zenlera.Vending.Tour.Guid.ToString());
                result = reader.GetList();
            }

            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            cmd.CommandText = "SELECT Tour FROM netTour WHERE MitarbeiterNummer=@Mitarbeiter AND Aktiv=1 AND Mandant=@Mandant ORDER BY Tour";

            // A single command is reused for every staff member, with its parameters cleared each
            // time; TourenListe is emptied first so repeated calls do not duplicate tours.
            foreach (vmMitarbeiter m in result)
            {
                m.TourenListe.Clear();

                cmd.ClearParameters();
                cmd.AppendInParameter("Mitarbeiter", typeof(string), m.IdMitarbeiter);
                cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                using (IGenericReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read()) m.TourenListe.Add(reader.GetString("Tour"));

                    // Die Auswahlmöglichkeit "--- Alle ---" einfügen
                    m.TourenListe.Insert(0, "--- Alle ---");
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps the list from the Objektnummer overload in an ObservableCollection for binding,
        /// and passes a null list through as null.
        /// </summary>
        public ObservableCollection<vmObjektZaehler> GetObjektZaehler(vmObjekt _Objekt)
        {
            List<vmObjektZaehler> liste = GetObjektZaehler(_Objekt.Objektnummer);
            if (liste == null) return null;
            else return new ObservableCollection<vmObjektZaehler>(liste);
        }
    }
}
