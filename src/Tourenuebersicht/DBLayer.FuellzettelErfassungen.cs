/*
 * Reads and deletes the fill-sheet data of vending objects for the view models; each call opens
 * its own command, SqlListReader or SqlObjectReader on Mandant.MainDevice.GenericConnection.
 * GetLatestFuellzettel finds the highest sheet ID of an object and hands it to GetFuellzettel,
 * which loads the head row and then attaches its article lines from GetArtikel and its entries
 * from GetErfassungen. Entries carry their per-selection quantities in a dictionary keyed by
 * vmFuellzettel.AnwahlBehaelterKey, built the same way in GetErfassungen and GetErfassung. Around
 * these sit lookups for meters, machine articles, previous meter readings, inventory date and coin
 * values. DeleteInventur and DeleteErfassung remove detail rows before touching the parent row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using zenlera.Vending.Core;
using Microsoft.Win32;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Data.Brokers;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Interop.StdEnum;
using Sagede.OfficeLine.Wawi.BelegBasic;
using Sagede.OfficeLine.Wawi.BelegBasic.NummernkreisKopfDaten;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.BelegEngine.BelegErzeugung;
using Sagede.OfficeLine.Wawi.BelegEngine.Mails;
using Sagede.OfficeLine.Wawi.LagerEngine;
using Sagede.OfficeLine.Wawi.LagerEngine.Bestand;
using Sagede.OfficeLine.Wawi.LagerEngine.Stuecklisten;

namespace zenlera.Vending.Tourenuebersicht
{
    public partial class DBLayer
    {
        /// <summary>
        /// Lists each meter assigned to the object, sorted by name, with its latest reading dated
        /// before today. OUTER APPLY keeps meters that have no such reading and leaves their LZS
        /// columns null. Ties on the same date go to the higher ZaehlerVersion and then to the
        /// higher ID, so each meter yields one row. Readings dated today are excluded, so a reading
        /// taken today is never used as the previous one.
        /// </summary>
        public List<vmObjektZaehler> GetObjektZaehler(string _Objektnummer)
        {
            using (var reader = new SqlListReader<vmObjektZaehler>(Mandant.MainDevice.GenericConnection))
            {
                reader.Command.CommandText = @"
                    SELECT oz.ZaehlerID, z.Bezeichnung1, z.NKS, oz.ZaehlerVersion, tmpLZS.Stand AS LZSStand, tmpLZS.Datum AS LZSDatum, tmpLZS.ZaehlerVersion AS LZSZaehlerVersion
                    FROM netSMObjekte o
                        JOIN netSMObjekteZaehler oz ON oz.Objektnummer=o.Objektnummer AND oz.Mandant=o.Mandant
                        JOIN netSMZaehler z ON z.ZaehlerID=oz.ZaehlerID
	                    OUTER APPLY (
		                    SELECT TOP(1) Stand, Datum, ZaehlerVersion
		                    FROM netSMObjekteZaehlerStaende ozs
		                    WHERE ozs.Objektnummer=o.Objektnummer AND ozs.Mandant=o.Mandant AND ozs.ZaehlerID=oz.ZaehlerID AND Datum < CAST(GETDATE() AS DATE)
		                    ORDER BY Datum DESC, ZaehlerVersion DESC, ID DESC
	                    ) tmpLZS
                    WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant
                    ORDER BY z.Bezeichnung1";

                // The object number and the client bind the outer query; the OUTER APPLY reuses
                // o's columns and needs no parameter of its own.
                reader.Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
                reader.Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);

                return reader.GetList();
            }
        }

        /// <summary>
        /// Get the latest vmFuellzettel of the specified _Objektnummer.
        /// </summary>
        /// <returns>Returns null, if no vmFuellzettel was found for the specified Objektnummer.</returns>
        public vmFuellzettel GetLatestFuellzettel(string _Objektnummer)
        {
            // The sheet with the highest FuellzettelID, scoped to the object and the client, is
            // taken as the latest one.
            var cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
            cmd.CommandText = "SELECT TOP(1) FuellzettelID FROM netObjektTourenplanungFuellzettel WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant ORDER BY FuellzettelID DESC";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);

            int? fuellzettelId = null;
            // Only the first row is read, and the ORDER BY makes it the highest ID.
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.Read())
                    fuellzettelId = reader.GetInt32("FuellzettelID");
            }

            // With no row the ID stays null, which GetValueOrDefault turns into 0, so the method
            // returns null instead of querying again.
            if (fuellzettelId.GetValueOrDefault() > 0)
                return GetFuellzettel(fuellzettelId);
            else
                return null;
        }

        /// <summary>
        /// Get the specifed fuellzettel.
        /// </summary>
        /// <returns>Returns null, if no vmFuellzettel was found for the specified FuellzettelID.</returns>
        public vmFuellzettel GetFuellzettel(int? _FuellzettelID)
        {
            // Null, zero and negative IDs return null without touching the database.
            if (_FuellzettelID.GetValueOrDefault() <= 0)
                return null;

            vmFuellzettel fz = null;
            using (var reader = new SqlObjectReader<vmFuellzettel>(Mandant.MainDevice.GenericConnection))
            {
                // The object join is inner, so a sheet whose object row is missing yields no
                // result. The account and document joins are LEFT, so sheets without a document
                // still load. OLBelegnummer joins document year and number with a hyphen:
                // Belegjahr Y and Belegnummer 150 give "Y-150".
                reader.Command.CommandText = @"SELECT f.FuellzettelID, f.Objektnummer, o.Objektkennung, f.Mandant, f.Kennung, f.Kto, f.Adresse, f.Standort, f.Befueller, f.AngelegtVon, f.AngelegtAm, f.BearbeitetVon, f.BearbeitetAm, f.Herkunft, f.BelID, f.BelegVon, f.BelegAm, f.Herkunft, k.Matchcode AS KtoMatchcode, b.Belegjahr, b.Belegnummer, o.Bezeichnung AS ObjektBezeichnung, CAST(b.Belegjahr AS varchar(max)) + '-' + CAST(b.Belegnummer AS varchar(max)) AS OLBelegnummer FROM netObjektTourenplanungFuellzettel f     JOIN netSMObjekte o ON o.Objektnummer=f.Objektnummer AND o.Mandant=f.Mandant     LEFT JOIN KHKKontokorrent k ON k.Kto=f.Kto AND k.Mandant=f.Mandant     LEFT JOIN KHKVKBelege b ON b.BelID=f.BelID AND b.Mandant=f.Mandant WHERE f.FuellzettelID=@FuellzettelID AND f.Mandant=@Mandant";
                reader.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
                reader.Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                fz = reader.GetObject();
            }

            // Articles and entries are loaded only when the head row exists.
            if (fz == null)
                return null;

            // Article lines are loaded first and handed to AddArtikel; the entry list then
            // replaces whatever Erfassungen held.
            fz.AddArtikel(GetArtikel(fz.FuellzettelID));
            fz.Erfassungen = GetErfassungen(fz.FuellzettelID);

            return fz;
        }

        /// <summary>
        /// Removes the sheet's inventory counts and clears InventurVon and InventurAm inside one
        /// transaction. Either both changes persist or, on any exception, both are rolled back and
        /// the exception is passed on.
        /// </summary>
        public void DeleteInventur(int? _FuellzettelID)
        {
            if (_FuellzettelID.GetValueOrDefault() <= 0)
                return;

            try
            {
                // The transaction is begun on the shared connection before the commands are
                // created, and the commit comes only after both statements have run.
                Mandant.MainDevice.GenericConnection.BeginTransaction();

                var cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
                cmd.CommandText = "DELETE FROM netObjektTourenplanungFuellzettelInventur WHERE FuellzettelID=@FuellzettelID";
                cmd.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID.Value);
                cmd.ExecuteNonQuery();

                cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
                cmd.CommandText = "UPDATE netObjektTourenplanungFuellzettel SET InventurVon=NULL, InventurAm=NULL WHERE FuellzettelID=@FuellzettelID";
                cmd.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID.Value);
                cmd.ExecuteNonQuery();
                Mandant.MainDevice.GenericConnection.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rolls back both statements before the exception goes back to the caller.
                Mandant.MainDevice.GenericConnection.RollbackTransaction();
                throw ex;
            }
        }

        /// <summary>
        /// Needs both a positive sheet ID and a date, and the date must match the stored Datum
        /// exactly. The entry's per-selection rows are deleted first, then the entry itself.
        /// </summary>
        public void DeleteErfassung(int? _FuellzettelID, DateTime? _Datum)
        {
            if (_FuellzettelID.GetValueOrDefault() <= 0)
                return;

            if (!_Datum.HasValue)
                return;

            var cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
            cmd.CommandText = "DELETE FROM netObjektTourenplanungFuellzettelErfassungAnwahl WHERE FuellzettelID=@FuellzettelID AND Datum=@Datum";
            cmd.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
            cmd.AppendInParameter("Datum", typeof(DateTime), _Datum);
            cmd.ExecuteNonQuery();

            cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
            cmd.CommandText = "DELETE FROM netObjektTourenplanungFuellzettelErfassung WHERE FuellzettelID=@FuellzettelID AND Datum=@Datum";
            cmd.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
            cmd.AppendInParameter("Datum", typeof(DateTime), _Datum);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Blank object numbers return null. The query unions two sources per object. The first is
        /// filling articles reached through their selections: articles that head a bill of
        /// materials (rows in KHKArtikelStueckliste) are skipped, and capacity is summed per
        /// article and proposed quantity. The second is container elements, with capacity summed
        /// per element and proposed quantity and flagged IstBehaelter. Both are joined to the
        /// article master and its base variant (AuspraegungID 0) for available stock, so elements
        /// missing there drop out. UNION removes identical rows.
        /// </summary>
        public List<vmAutomatenartikel> GetAutomatenartikel(string _Objektnummer)
        {
            if (string.IsNullOrWhiteSpace(_Objektnummer))
                return null;

            List<vmAutomatenartikel> artikelList = null;

            using (var reader = new SqlListReader<vmAutomatenartikel>(Mandant.MainDevice.GenericConnection))
            {
                reader.Command.CommandText = @"SELECT 
	tmp.ArtikelnummerElement, a.Bezeichnung1 AS Bezeichnung, tmp.IstBehaelter, tmp.Kapazitaet, tmp.VorschlagMenge, a.Basismengeneinheit, a.DezimalstellenBasis, av.LagerbestandVerfuegbar
FROM netSMObjekte o
	CROSS APPLY (
		SELECT SUM(oa.Kapazitaet) AS Kapazitaet, ofa.Artikelnummer AS ArtikelnummerElement, ofa.VorschlagMenge, CAST(0 AS bit) AS IstBehaelter
		FROM netSMObjekteFuellartikelAnwahl oa
			JOIN netSMObjekteFuellartikel ofa ON ofa.Objektnummer=o.Objektnummer AND ofa.Artikelnummer=oa.Artikelnummer AND ofa.Mandant=o.Mandant
		WHERE oa.Objektnummer=o.Objektnummer AND oa.Mandant=o.Mandant AND oa.Kapazitaet IS NOT NULL
			AND NOT EXISTS (SELECT 1 FROM KHKArtikelStueckliste stk WHERE stk.Stueckliste=oa.Artikelnummer AND stk.Mandant=oa.Mandant)
		GROUP BY ofa.Artikelnummer, ofa.VorschlagMenge
	UNION
		SELECT SUM(ob.Kapazitaet) AS Kapazitaet, ob.Element AS ArtikelnummerElement, ob.VorschlagMenge, CAST(1 AS bit) AS IstBehaelter
		FROM netSMObjekteFuellartikelBehaelter ob
		WHERE ob.Objektnummer=o.Objektnummer AND ob.Mandant=o.Mandant AND ob.Behaelter IS NOT NULL AND ob.Kapazitaet IS NOT NULL
		GROUP BY ob.Element, ob.VorschlagMenge
	) tmp
		JOIN KHKArtikel a ON a.Artikelnummer=tmp.ArtikelnummerElement AND a.Mandant=o.Mandant
		JOIN KHKArtikelVarianten av ON av.Artikelnummer=a.Artikelnummer AND av.Mandant=a.Mandant AND av.AuspraegungID=0
WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant
ORDER BY tmp.ArtikelnummerElement";
                reader.Command.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
                reader.Command.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                artikelList = reader.GetList();
            }

            // A null or empty list is returned unchanged, which skips the per-article queries.
            if (artikelList == null || artikelList.Count == 0)
                return artikelList;

            // Sorts selections in natural order. Whole numbers sort by value, and values with
            // leading digits sort by that number and then by their rest. Values starting with a
            // non-digit come after all numbered ones, ordered by text. Example: "10a", "2", "A1",
            // "10" come back as "2", "10", "10a", "A1", because "10" has a null second key and
            // nulls sort first.
            var cmdArtAnwahl = Mandant.MainDevice.GenericConnection.CreateCommand();
            cmdArtAnwahl.CommandText = @"SELECT Anwahl FROM netSMObjekteFuellartikelAnwahl WHERE Objektnummer=@Objektnummer AND Artikelnummer=@Artikelnummer AND Mandant=@Mandant ORDER BY 
	CASE
	WHEN ISNUMERIC(Anwahl)=1 THEN CAST(Anwahl as int)
	WHEN PATINDEX('%[^0-9]%', Anwahl) > 1 THEN CAST(LEFT(Anwahl, PATINDEX('%[^0-9]%', Anwahl) - 1) as int)
	ELSE 2147483648 END,
	CASE
	WHEN ISNUMERIC(Anwahl)=1 THEN NULL
	WHEN PATINDEX('%[^0-9]%', Anwahl) > 1 THEN SUBSTRING(Anwahl, PATINDEX('%[^0-9]%', Anwahl), 50)
	ELSE Anwahl END";

            // Applies the same ordering to the container names of a container element.
            var cmdArtBeh = Mandant.MainDevice.GenericConnection.CreateCommand();
            cmdArtBeh.CommandText = @"SELECT Behaelter FROM netSMObjekteFuellartikelBehaelter WHERE Objektnummer=@Objektnummer AND Element=@Element AND Mandant=@Mandant ORDER BY 
	CASE
	WHEN ISNUMERIC(Behaelter)=1 THEN CAST(Behaelter as int)
	WHEN PATINDEX('%[^0-9]%', Behaelter) > 1 THEN CAST(LEFT(Behaelter, PATINDEX('%[^0-9]%', Behaelter) - 1) as int)
	ELSE 2147483648 END,
	CASE
	WHEN ISNUMERIC(Behaelter)=1 THEN NULL
	WHEN PATINDEX('%[^0-9]%', Behaelter) > 1 THEN SUBSTRING(Behaelter, PATINDEX('%[^0-9]%', Behaelter), 50)
	ELSE Behaelter END";

            // Runs one query per article, clearing each shared command's parameters before reuse.
            // Non-null names are joined with ", " into AnwahlenBehaelter, e.g. "2, 10, 10a":
            // container names are used when IstBehaelter is set, selections otherwise. With no
            // rows, AnwahlenBehaelter becomes an empty string.
            foreach (var art in artikelList)
            {
                if (art.IstBehaelter)
                {
                    cmdArtBeh.ClearParameters();
                    cmdArtBeh.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
                    cmdArtBeh.AppendInParameter("Element", typeof(string), art.ArtikelnummerElement);
                    cmdArtBeh.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                    List<string> anwList = new List<string>();

                    using (var rdr = cmdArtBeh.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            if (rdr.GetNullableString("Behaelter") != null)
                                anwList.Add(rdr.GetString("Behaelter"));
                        }

                        art.AnwahlenBehaelter = String.Join(", ", anwList);
                    }
                }
                else
                {
                    cmdArtAnwahl.ClearParameters();
                    cmdArtAnwahl.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
                    cmdArtAnwahl.AppendInParameter("Artikelnummer", typeof(string), art.ArtikelnummerElement);
                    cmdArtAnwahl.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                    List<string> anwList = new List<string>();

                    using (var rdr = cmdArtAnwahl.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            if (rdr.GetNullableString("Anwahl") != null)
                                anwList.Add(rdr.GetString("Anwahl"));
                        }

                        art.AnwahlenBehaelter = String.Join(", ", anwList);
                    }
                }
            }

            return artikelList;
        }

        /// <summary>
        /// Returns the sheet's article lines in Reihenfolge. The inner join to KHKArtikel, matched
        /// on the sheet's client, leaves out lines whose article is no longer in the master. Null,
        /// zero and negative IDs return null.
        /// </summary>
        public List<vmArtikel> GetArtikel(int? _FuellzettelID)
        {
            if (_FuellzettelID.GetValueOrDefault() <= 0)
                return null;

            List<vmArtikel> artikelList = null;
            using (var reader = new SqlListReader<vmArtikel>(Mandant.MainDevice.GenericConnection))
            {
                reader.Command.CommandText = @"SELECT 
	fa.Reihenfolge, fa.AnwahlBehaelter, fa.ArtikelnummerElement, fa.IstBehaelter, fa.Bezeichnung, fa.Einzelpreis, fa.Kapazitaet, a.Lagermengeneinheit, a.DezimalstellenBasis, a.UmrechnungsfaktorVK
FROM netObjektTourenplanungFuellzettelArtikel fa
	JOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fa.FuellzettelID
	JOIN KHKArtikel a ON a.Artikelnummer=fa.ArtikelnummerElement AND a.Mandant=f.Mandant
WHERE fa.FuellzettelID=@FuellzettelID
ORDER BY Reihenfolge";
                reader.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
                artikelList = reader.GetList();
            }

            return artikelList;
        }

        /// <summary>
        /// Finds the sheet's newest entry strictly before _Datum that has a meter reading. Entries
        /// without a reading are skipped, so the previous value can lie several entries back.
        /// </summary>
        public vmZaehlerstand GetPreZaehlerstand(int _FuellzettelID, DateTime _Datum)
        {
            using (var reader = new SqlObjectReader<vmZaehlerstand>(Mandant.MainDevice.GenericConnection))
            {
                reader.Command.CommandText = @"SELECT TOP(1) Datum, Zaehlerstand FROM netObjektTourenplanungFuellzettelErfassung WHERE FuellzettelID=@FuellzettelID AND Datum < @Datum AND Zaehlerstand IS NOT NULL ORDER BY Datum DESC";
                reader.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
                reader.Command.AppendInParameter("Datum", typeof(DateTime), _Datum);
                return reader.GetObject();
            }
        }

        /// <summary>
        /// Combines stored entries (IstErfassung 1) with placeholder rows (IstErfassung 0, all
        /// values null). A placeholder is added for each day-tour date of the sheet's object within
        /// the last 31 days that has no stored entry yet. Rows come newest date first.
        /// </summary>
        public List<vmErfassung> GetErfassungen(int? _FuellzettelID)
        {
            if (_FuellzettelID.GetValueOrDefault() <= 0)
                return null;

            List<vmErfassung> erfassungen = null;

            using (var reader = new SqlListReader<vmErfassung>(Mandant.MainDevice.GenericConnection))
            {
                reader.Command.CommandText = @"
	SELECT fe.ErfassungID, fe.FuellzettelID, fe.Datum, fe.IstInventur, fe.Befueller, fe.Bemerkung, fe.Wechselgeld, fe.WechselgeldAusBargeld, 
		fe.Testgeld, fe.TestgeldAusBargeld, fe.Pfandgeld, fe.PfandgeldAusBargeld, fe.GeldEntnommen, fe.AnzahlJeton01, fe.AnzahlJeton02, fe.SummeEntnahme, 
		fe.GeldGezaehlt, fe.KontrolleJeton01, fe.KontrolleJeton02, fe.SummeKontrolle, fe.AngelegtVon, fe.AngelegtAm, fe.GeaendertVon, fe.GeaendertAm, 
		fe.Jeton01Wert, fe.Jeton02Wert, fe.AbgeschlossenVon, fe.AbgeschlossenAm, 
		CAST(1 AS bit) AS IstErfassung
	FROM netObjektTourenplanungFuellzettelErfassung fe
	WHERE fe.FuellzettelID=@FuellzettelID UNION ALL
	SELECT NULL AS ErfassungID, f.FuellzettelID, tt.Datum, CAST(0 AS bit) AS IstInventur, NULL Befueller, NULL AS Bemerkung, NULL AS Wechselgeld, NULL AS WechselgeldAusBargeld, 
		NULL AS Testgeld, NULL AS TestgeldAusBargeld, NULL AS Pfandgeld, NULL AS PfandgeldAusBargeld, NULL AS GeldEntnommen, NULL AS AnzahlJeton01, NULL AS AnzahlJeton02, NULL AS SummeEntnahme, 
		NULL AS GeldGezaehlt, NULL AS KontrolleJeton01, NULL AS KontrolleJeton02, NULL AS SummeKontrolle, NULL AS AngelegtVon, NULL AS AngelegtAm, NULL AS GeaendertVon, NULL AS GeaendertAm, 
		NULL AS Jeton01Wert, NULL AS Jeton02Wert, NULL AS AbgeschlossenVon, NULL AS AbgeschlossenAm, 
		CAST(0 AS bit) AS IstErfassung
	FROM netObjektTourenplanungFuellzettel f
		JOIN netObjektTourenplanungTagesTouren tt ON tt.Objektnummer=f.Objektnummer AND f.Mandant=tt.Mandant
	WHERE f.FuellzettelID=@FuellzettelID AND tt.Datum NOT IN (SELECT fe.Datum FROM netObjektTourenplanungFuellzettelErfassung fe WHERE fe.FuellzettelID=@FuellzettelID)
		AND tt.Datum >= CAST(DATEADD(DAY, -31, GETDATE()) AS DATE)
ORDER BY Datum DESC";

                // Both halves of the UNION use the same @FuellzettelID parameter, which is bound
                // once.
                reader.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID.Value);
                erfassungen = reader.GetList();
            }

            // Each row, placeholders included, then gets its per-selection quantities by sheet and
            // date. One reader is reused, with its parameters cleared for each row.
            if (erfassungen != null)
            {
                using (var reader = new SqlListReader<vmErfassungAnwahl>(Mandant.MainDevice.GenericConnection))
                {
                    reader.Command.CommandText = "SELECT Reihenfolge, ArtikelnummerElement, AnwahlBehaelter, IstBehaelter, Menge, MengeRueck, MengeBasis, MengeBasisRueck, UmrechnungsfaktorVK FROM netObjektTourenplanungFuellzettelErfassungAnwahl WHERE FuellzettelID=@FuellzettelID AND Datum=@Datum ORDER BY Reihenfolge";

                    foreach (var erf in erfassungen)
                    {
                        reader.Command.ClearParameters();
                        reader.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
                        reader.Command.AppendInParameter("Datum", typeof(DateTime), erf.Datum);
                        List<vmErfassungAnwahl> erfassungAnwahlen = reader.GetList();

                        if (erfassungAnwahlen != null)
                        {
                            // Keys combine position, element, selection or container, the
                            // container flag and the conversion factor. Dictionary.Add throws if
                            // two rows produce keys that compare equal.
                            erf.ErfassungAnwahl = new Dictionary<vmFuellzettel.AnwahlBehaelterKey, vmErfassungAnwahl>();

                            foreach (var ea in erfassungAnwahlen)
                                erf.ErfassungAnwahl.Add(new vmFuellzettel.AnwahlBehaelterKey(ea.Reihenfolge, ea.ArtikelnummerElement, ea.AnwahlBehaelter, ea.IstBehaelter, ea.UmrechnungsfaktorVK), ea);
                        }
                    }
                }
            }

            return erfassungen;
        }

        /// <summary>
        /// Returns null for a non-positive ID, for a missing sheet and for a sheet without recorded
        /// inventory.
        /// </summary>
        public DateTime? GetInventurAm(int? _FuellzettelID)
        {
            if (_FuellzettelID.GetValueOrDefault() <= 0)
                return null;

            var cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
            cmd.CommandText = "SELECT TOP(1) InventurAm FROM netObjektTourenplanungFuellzettel WHERE FuellzettelID=@FuellzettelID";
            cmd.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
            // SingleRow reads only the first row. The lookup is by FuellzettelID alone, with no
            // client filter.
            using (var rdr = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (rdr.Read())
                    return rdr.GetNullableDateTime("InventurAm");
            }

            return null;
        }

        /// <summary>
        /// Copies the object's coin values into the entry. When either argument is missing or no
        /// object matches, the entry keeps its current values.
        /// </summary>
        public void LoadObjektJetonWerte(string _Objektnummer, vmErfassung _Erfassung)
        {
            if (_Erfassung == null || string.IsNullOrWhiteSpace(_Objektnummer))
                return;

            var cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
            cmd.CommandText = "SELECT TOP(1) Jeton01Wert, Jeton02Wert FROM netSMObjekte WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            using (var rdr = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (rdr.Read())
                {
                    _Erfassung.Jeton01Wert = rdr.GetNullableDecimal("Jeton01Wert");
                    _Erfassung.Jeton02Wert = rdr.GetNullableDecimal("Jeton02Wert");
                }
            }
        }

        /// <summary>
        /// Returns null when no object row matches; otherwise it returns a pair of coin values,
        /// either of which may be null.
        /// </summary>
        public Tuple<decimal?, decimal?> LoadObjektJetonWerte(string _Objektnummer)
        {
            Tuple<decimal?, decimal?> jetonWerte = null;

            var cmd = Mandant.MainDevice.GenericConnection.CreateCommand();
            cmd.CommandText = "SELECT TOP(1) Jeton01Wert, Jeton02Wert FROM netSMObjekte WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
            using (var rdr = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                if (rdr.Read())
                    jetonWerte = new Tuple<decimal?, decimal?>(rdr.GetNullableDecimal("Jeton01Wert"), rdr.GetNullableDecimal("Jeton02Wert"));
            }

            return jetonWerte;
        }

        /// <summary>
        /// Loads the sheet's single entry at exactly _Datum, then its per-selection rows keyed as
        /// in GetErfassungen. Returns null for a non-positive ID or when no entry exists on that
        /// date.
        /// </summary>
        public vmErfassung GetErfassung(int? _FuellzettelID, DateTime? _Datum)
        {
            if (_FuellzettelID.GetValueOrDefault() <= 0)
                return null;

            vmErfassung erfassung = null;

            using (var reader = new SqlObjectReader<vmErfassung>(Mandant.MainDevice.GenericConnection))
            {
                reader.Command.CommandText = @"SELECT TOP(1) ErfassungID, FuellzettelID, Datum, IstInventur, Befueller, Bemerkung, Wechselgeld, WechselgeldAusBargeld, Testgeld, TestgeldAusBargeld, Pfandgeld, PfandgeldAusBargeld, GeldEntnommen, AnzahlJeton01, AnzahlJeton02, SummeEntnahme, GeldGezaehlt, KontrolleJeton01, KontrolleJeton02, SummeKontrolle, AngelegtVon, AngelegtAm, GeaendertVon, GeaendertAm, Jeton01Wert, Jeton02Wert, CAST(1 AS bit) AS IstErfassung, AbgeschlossenAm, AbgeschlossenVon FROM netObjektTourenplanungFuellzettelErfassung WHERE FuellzettelID=@FuellzettelID AND Datum=@Datum";
                reader.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
                reader.Command.AppendInParameter("Datum", typeof(DateTime), _Datum);
                erfassung = reader.GetObject();
            }

            if (erfassung == null)
                return null;

            var erfassungAnwahlen = new List<vmErfassungAnwahl>();
            using (var reader = new SqlListReader<vmErfassungAnwahl>(Mandant.MainDevice.GenericConnection))
            {
                // tmpSortKey ranks the main article groups 1 to 5 and is null for other groups or
                // missing articles. The LEFT JOIN keeps rows whose article is gone. The rows come
                // back in Reihenfolge.
                reader.Command.CommandText = @"SELECT 
	fea.Reihenfolge, fea.ArtikelnummerElement, fea.AnwahlBehaelter, fea.IstBehaelter, fea.Menge, fea.MengeBasis, fea.MengeRueck, fea.MengeBasisRueck, fea.UmrechnungsfaktorVK, 
	CASE a.Hauptartikelgruppe WHEN 'Sonstiges' THEN 1 WHEN 'Heiß' THEN 2 WHEN 'Snacks' THEN 3 WHEN 'Frisch' THEN 4 WHEN 'Kalt' THEN 5 END AS tmpSortKey
FROM netObjektTourenplanungFuellzettelErfassungAnwahl fea
	JOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fea.FuellzettelID
	LEFT JOIN KHKArtikel a ON a.Artikelnummer=fea.ArtikelnummerElement AND a.Mandant=f.Mandant
WHERE fea.FuellzettelID=@FuellzettelID AND fea.Datum=@Datum
ORDER BY fea.Reihenfolge";
                // The parameters come from the loaded entry, so the rows match its stored sheet
                // and date.
                reader.Command.AppendInParameter("FuellzettelID", typeof(int), erfassung.FuellzettelID);
                reader.Command.AppendInParameter("Datum", typeof(DateTime), erfassung.Datum);
                erfassungAnwahlen = reader.GetList();
            }

            if (erfassungAnwahlen != null)
            {
                erfassung.ErfassungAnwahl = new Dictionary<vmFuellzettel.AnwahlBehaelterKey, vmErfassungAnwahl>();
                foreach (var ea in erfassungAnwahlen)
                {
                    var key = new vmFuellzettel.AnwahlBehaelterKey(ea.Reihenfolge, ea.ArtikelnummerElement, ea.AnwahlBehaelter, ea.IstBehaelter, ea.UmrechnungsfaktorVK);
                    erfassung.ErfassungAnwahl.Add(key, ea);
                }
            }

            return erfassung;
        }

    }
}
