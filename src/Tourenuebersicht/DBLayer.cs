/*
 * Reads and writes the vending tour data behind this screen. Read methods build parameterised SQL,
 * fill lists of row types through SqlListReader, and hand them back; write methods reuse one
 * command per list and clear its parameters for each row. Open fill-slip entries and cash-count
 * records are those with no AbgeschlossenAm. The Save methods stamp that column, so rows they
 * close drop out of the matching GetOffene queries. Date ranges include the whole end day by
 * filtering on Datum < DATEADD(DAY, 1, end), and many statements are limited to the current
 * Mandant.Id.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Tourenuebersicht.Abrechnungsbeleg;
using zenlera.Vending.Tourenuebersicht.Functions;
using zenlera.Vending.Tourenuebersicht.Geldzaehlung;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegEngine;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace zenlera.Vending.Tourenuebersicht
{
    public partial class DBLayer
    {
        /// <summary>
        /// Returns the period number that the company's period manager maps the given date to.
        /// </summary>
        public int GetPeriode(DateTime _Datum)
        {
            return Mandant.PeriodenManager.Perioden.Date2Periode(_Datum).Value;
        }

        /// <summary>
        /// Reads the IsKapazitaetsPruefung flag for this Mandant from the Wert column of
        /// netGrundlagen, passing false as the last argument to the lookup.
        /// </summary>
        public bool GetIsKapazitaetsPruefung()
        {
            return (Mandant.MainDevice as GenericDevice).GenericConnection.Lookup.GetBoolean("Wert", "netGrundlagen", "Addin='zenlera.Vending.Fuellzettel' AND Eigenschaft='IsKapazitaetsPruefung' AND Mandant="+Mandant.Id, false);
        }

        /// <summary>
        /// Stores a customer's colour on its KHKKontokorrent row, matched by Kto and the current
        /// Mandant. A null colour writes NULL and so clears it; otherwise the colour's ToString
        /// text is stored. If no row matches, nothing changes and no error is raised.
        /// </summary>
        public void SetKundeFarbe(string _KundeId, Color? _KundeFarbe)
        {
            IGenericCommand gc = (Mandant.MainDevice as GenericDevice).GenericConnection.CreateSqlStringCommand();
            gc.CommandText = "UPDATE KHKKontokorrent SET USER_Farbe=@USER_Farbe WHERE Kto=@Kto AND Mandant=@Mandant";
            gc.AppendInParameter("USER_Farbe", typeof(string), _KundeFarbe.HasValue ? _KundeFarbe.ToString() : null);
            gc.AppendInParameter("Kto", typeof(string), _KundeId);
            gc.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            gc.ExecuteNonQuery();
        }

        /// <summary>
        /// Lists the quantities booked on one fill slip, one row per entry date, article and unit
        /// price, ordered by date.
        /// </summary>
        public List<Positionen> GetErfasstePositionen(int _FuellzettelID)
        {
            using (SqlListReader<Positionen> slr = new SqlListReader<Positionen>((Mandant.MainDevice as GenericDevice).GenericConnection))
            {
                // Rows that differ only in AnwahlBehaelter or IstBehaelter are summed together,
                // because grouping ignores those columns. Selections with a NULL Menge are left
                // out rather than counted as zero.
                slr.Command.CommandText = "SELECT fa.ArtikelnummerElement, fea.Datum, SUM(fea.Menge) AS Menge, SUM(fea.MengeBasis) AS MengeBasis, fa.Einzelpreis " +
                                            "FROM netObjektTourenplanungFuellzettelErfassungAnwahl fea " +
                                            "\tJOIN netObjektTourenplanungFuellzettelArtikel fa ON fa.FuellzettelID=fea.FuellzettelID AND fa.ArtikelnummerElement=fea.ArtikelnummerElement AND fa.AnwahlBehaelter=fea.AnwahlBehaelter AND fa.IstBehaelter=fea.IstBehaelter " +
                                            "WHERE fea.FuellzettelID=@FuellzettelID AND fea.Menge IS NOT NULL " +
                                            "GROUP BY fea.Datum, fa.ArtikelnummerElement, fa.Einzelpreis ORDER BY fea.Datum";
                slr.Command.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);

                return slr.GetList();
            }
        }

        /// <summary>
        /// Recalculates the cash split across tax classes 0, 1 and 2 for every object of this
        /// Mandant with AufteilungBargeldDynamisch=1. Each share comes from the base quantities
        /// booked on the object's fill slips within the date range.
        /// </summary>
        public void RecalcDynamischeBargeldAufteilung(DateTime _Start, DateTime _Ende)
        {
            // A reversed range is swapped, so callers may pass the two dates in either order.
            if (_Ende < _Start)
            {
                DateTime tmp = _Ende;
                _Ende = _Start;
                _Start = tmp;
            }

            IGenericCommand gc = (Mandant.MainDevice as GenericDevice).GenericConnection.CreateSqlStringCommand();
            // The CROSS APPLY sums every base quantity per tax class. A zero total keeps the
            // stored shares. Otherwise class 2 takes whatever remains, so the three shares always
            // add up to exactly 1. Example: 1, 1 and 1 units give 0.33, 0.33 and 1 - 0.33 - 0.33 =
            // 0.34.
            gc.CommandText = "UPDATE netSMObjekte " +
                                "\tSET \tAnteilSC0=CASE WHEN ISNULL(tmpTable.MengeGesamt, 0)=0 THEN o.AnteilSC0 ELSE ROUND(1.0 / tmpTable.MengeGesamt * tmpTable.MengeSC0, 2) END, " +
                                "\tAnteilSC1=CASE WHEN ISNULL(tmpTable.MengeGesamt, 0)=0 THEN o.AnteilSC1 ELSE ROUND(1.0 / tmpTable.MengeGesamt * tmpTable.MengeSC1, 2) END, " +
                                "\tAnteilSC2=CASE WHEN ISNULL(tmpTable.MengeGesamt, 0)=0 THEN o.AnteilSC2 ELSE 1.0 - ROUND(1.0 / tmpTable.MengeGesamt * tmpTable.MengeSC0, 2) - ROUND(1.0 / tmpTable.MengeGesamt * tmpTable.MengeSC1, 2) END " +
                                "FROM netSMObjekte o " +
                                "\tCROSS APPLY ( " +
                                "\t\tSELECT " +
                                "\t\t\tSUM(CASE WHEN a.Steuerklasse=0 THEN ISNULL(fea.MengeBasis, 0) ELSE 0 END) AS MengeSC0, " +
                                "\t\t\tSUM(CASE WHEN a.Steuerklasse=1 THEN ISNULL(fea.MengeBasis, 0) ELSE 0 END) AS MengeSC1, " +
                                "\t\t\tSUM(CASE WHEN a.Steuerklasse=2 THEN ISNULL(fea.MengeBasis, 0) ELSE 0 END) AS MengeSC2, " +
                                "\t\t\tSUM(ISNULL(fea.MengeBasis, 0)) AS MengeGesamt " +
                                "\t\tFROM netObjektTourenplanungFuellzettelErfassungAnwahl fea " +
                                "\t\t\tJOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fea.FuellzettelID " +
                                "\t\t\tJOIN KHKArtikel a ON a.Artikelnummer=fea.ArtikelnummerElement AND a.Mandant=f.Mandant " +
                                "\t\tWHERE fea.Datum >= @Start AND fea.Datum < DATEADD(DAY, 1, @Ende) AND f.Objektnummer=o.Objektnummer AND f.Mandant=o.Mandant " +
                                "\t) tmpTable " +
                                "WHERE o.AufteilungBargeldDynamisch=1 " +
                                "AND o.Mandant=@Mandant";

            // Only the date parts are passed, and the SQL adds one day to the end date. So a call
            // with 3rd 14:00 and 5th 09:00 covers 3rd 00:00 up to, but not including, 6th 00:00.
            gc.AppendInParameter("Start", typeof(DateTime), _Start.Date);
            gc.AppendInParameter("Ende", typeof(DateTime), _Ende.Date);
            gc.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            gc.ExecuteNonQuery();
        }

        /// <summary>
        /// Maps each currency code (WKz) to its name, with the query ordered by name.
        /// </summary>
        public Dictionary<string, string> GetWaehrung()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            // Unlike the other methods, the command here comes from Mandant.CreateCommand, and the
            // query reads every row of KHKWaehrungen without a Mandant filter.
            IGenericCommand gc = Mandant.CreateCommand();
            gc.CommandText = @"SELECT WKz, Bezeichnung
                FROM KHKWaehrungen
                ORDER BY /*CASE WKz WHEN 'EUR' THEN 0 WHEN 'CHF' THEN 1 ELSE 2 END,*/ Bezeichnung";
            using (IGenericReader gr = gc.ExecuteReader())
            {
                // Dictionary.Add throws if a currency code occurs twice.
                while (gr.Read())
                    result.Add(gr.GetString("WKz"), gr.GetString("Bezeichnung"));
            }

            return result;
        }

        /// <summary>
        /// Returns the fill-slip entries that are still open (neither closed nor locked) and whose
        /// object bills through an Abrechnungsart with Rechnung=-1. Results are limited to the
        /// inclusive date range and an optional account range, and are sorted by account, address
        /// and object.
        /// </summary>
        public List<Abrechnungsbeleg.Beleg> GetOffeneAbrechnungsbelege(int _Periode, string _KtoVon, string _KtoBis, DateTime _DatumVon, DateTime _DatumBisInkl)
        {
            using (SqlListReader<Abrechnungsbeleg.Beleg> slr = new SqlListReader<Abrechnungsbeleg.Beleg>((Mandant.MainDevice as GenericDevice).GenericConnection))
            {
                // Concatenating null adds nothing, so each Kto bound only enters the SQL when its
                // argument is not blank. The EXISTS clause keeps only entries with at least one
                // selection row.
                slr.Command.CommandText = "SELECT f.FuellzettelID, fe.Datum, f.Kto, f.Adresse, f.Objektnummer, f.Standort, f.Kennung, o.Bezeichnung " +
                    "FROM netObjektTourenplanungFuellzettelErfassung fe " +
                    "    JOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID = fe.FuellzettelID " +
                	"\tJOIN netSMObjekte o ON f.Objektnummer = o.Objektnummer AND f.Mandant = o.Mandant " +
                	"\tJOIN netSMObjekteAbrechnungsarten aa ON o.AbrechnungUeber=aa.Bezeichnung AND aa.Rechnung=-1 " +
                    "WHERE fe.AbgeschlossenAm IS NULL AND fe.GesperrtAm IS NULL AND f.Mandant=@Mandant " +
                    "    AND fe.Datum >= @DatumVon AND fe.Datum < DATEADD(DAY, 1, @DatumBisInkl)" +
                    (!String.IsNullOrWhiteSpace(_KtoVon) ? " AND f.Kto >= @KtoVon" : null) +
                    (!String.IsNullOrWhiteSpace(_KtoBis) ? " AND f.Kto <= @KtoBis" : null) +
                	" \tAND EXISTS (SELECT TOP(1) 1 FROM netObjektTourenplanungFuellzettelErfassungAnwahl WHERE FuellzettelID=f.FuellzettelID) " +
                    "ORDER BY f.Kto, f.Adresse, f.Objektnummer";

                slr.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                // These conditions must match the ones that append the Kto filters to the SQL
                // text. A parameter without its filter, or a filter without its parameter, would
                // break the query.
                if (!String.IsNullOrWhiteSpace(_KtoVon))
                    slr.Command.AppendInParameter("KtoVon", typeof(string), _KtoVon);
                if (!String.IsNullOrWhiteSpace(_KtoBis))
                    slr.Command.AppendInParameter("KtoBis", typeof(string), _KtoBis);

                slr.Command.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon);
                slr.Command.AppendInParameter("DatumBisInkl", typeof(DateTime), _DatumBisInkl);

                return slr.GetList();
            }
        }

        /// <summary>
        /// For sales documents with the given Belegkennzeichen that have no USER_BelIDEndabrechnung
        /// yet, sums the gross position totals per document and article. Only positions with
        /// PosType=1 are counted.
        /// </summary>
        public List<BelegArtikelSumme> GetBelegeOhneEndabrechnung(string _Belegkennzeichen)
        {
            using (SqlListReader<BelegArtikelSumme> slr = new SqlListReader<BelegArtikelSumme>((Mandant.MainDevice as GenericDevice).GenericConnection))
            {
                slr.Command.CommandText = "SELECT " +
                	"\tb.BelID, p.Artikelnummer, SUM(p.GesamtpreisInternBrutto) AS SummeGesamtpreisBrutto FROM KHKVKBelege b " +
                	"\tJOIN KHKVKBelegePositionen p ON p.BelID=b.BelID AND p.Mandant=b.Mandant " +
                	"WHERE b.Belegkennzeichen=@Belegkennzeichen AND b.Mandant=@Mandant AND b.USER_BelIDEndabrechnung IS NULL AND p.PosType=1 " +
                	"GROUP BY b.BelID, p.Artikelnummer";
                slr.Command.AppendInParameter("Belegkennzeichen", typeof(string), _Belegkennzeichen);
                slr.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);

                return slr.GetList();
            }
        }

        /// <summary>
        /// Returns open, unlocked fill-slip entries for objects with Bargeldabrechnung=-1, shaped
        /// like cash-count records. The SummeGesamt column depends on the chosen billing source.
        /// </summary>
        public List<Geldzaehlung.Beleg> GetOffeneKontrollzaehlungen(DateTime? _DatumVon, DateTime? _DatumBis, AbrechnungUeberEnum _AbrechnungUeber, bool _Wechselgeld = false, bool _Testgeld = false, bool _Pfandgeld = false)
        {
            string abrechnungssumme;
            // The switch yields a SQL expression, not a value, and that expression is inserted as
            // the SummeGesamt column.
            switch (_AbrechnungUeber)
            {
                // The three money flags have no effect for this case.
                case AbrechnungUeberEnum.AngabenBefueller:
                    // Entnahme
                    abrechnungssumme = "fe.SummeEntnahme";
                    break;
                // Each enabled flag adds its amount only on entries where the matching AusBargeld
                // column is 1. Example: SummeKontrolle 100 with Wechselgeld 20 and
                // WechselgeldAusBargeld=1 yields 120 when _Wechselgeld is true, and 100 when it is
                // false.
                case AbrechnungUeberEnum.Kontrollzaehlung:
                    abrechnungssumme = "fe.SummeKontrolle";
					if (_Wechselgeld)
					{
                        abrechnungssumme += " + (CASE WHEN fe.WechselgeldAusBargeld=1 THEN ISNULL(fe.Wechselgeld, 0) ELSE 0 END)";
                    }	
					if (_Testgeld)
					{
                        abrechnungssumme += " + (CASE WHEN fe.TestgeldAusBargeld=1 THEN ISNULL(fe.Testgeld, 0) ELSE 0 END)";
                    }	
					if (_Pfandgeld)
					{
                        abrechnungssumme += " + (CASE WHEN fe.PfandgeldAusBargeld=1 THEN ISNULL(fe.Pfandgeld, 0) ELSE 0 END)";
                    }
                    break;
                // Any other enum value stops the method before a query is built.
                default:
                    throw new Exception("Ungültige Abrechnungsart");
            }

            using (SqlListReader<Geldzaehlung.Beleg> slr = new SqlListReader<Geldzaehlung.Beleg>((Mandant.MainDevice as GenericDevice).GenericConnection))
            {
                // The columns match GetOffeneGeldzaehlBelege so both fill Geldzaehlung.Beleg. Here
                // ID is the FuellzettelID, the coin, token and note sums and the counter reading
                // are NULL, and the address falls back from the fill slip to the account.
                slr.Command.CommandText = "SELECT " +
                    "\tf.FuellzettelID AS ID, o.Objektnummer, o.Objektkennung, o.AufteilungBargeldDynamisch, o.AnteilSC0, o.AnteilSC1, o.AnteilSC2, k.Kto, k.Adresse AS KtoAdresse, a.Adresse, f.Befueller, NULL AS Zaehlerstand, " +
                    "\tfe.Datum AS Erfassung, NULL AS SummeMuenzen, NULL AS SummeJetons, NULL AS SummeScheine, " + abrechnungssumme + " AS SummeGesamt, f.FuellzettelID, NULL AS Belegnummer, 'Füllzettel' AS Datenquelle, " +
                    "    fe.Wechselgeld, fe.WechselgeldAusBargeld, fe.Testgeld, fe.TestgeldAusBargeld, fe.Pfandgeld, fe.PfandgeldAusBargeld " +
                    "FROM netObjektTourenplanungFuellzettelErfassung fe " +
                    "\tJOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fe.FuellzettelID " +
                    "\tJOIN netSMObjekte o ON o.Objektnummer=f.Objektnummer AND o.Mandant=f.Mandant " +
                    "\tJOIN netSMObjekteAbrechnungsarten aa ON o.AbrechnungUeber=aa.Bezeichnung AND aa.Bargeldabrechnung=-1 " +
                    "\tJOIN KHKKontokorrent k ON k.Kto=f.Kto AND k.Mandant=f.Mandant " +
                    "\tJOIN KHKAdressen a ON a.Adresse=ISNULL(f.Adresse, k.Adresse) AND a.Mandant=f.Mandant " +
                    "WHERE fe.AbgeschlossenAm IS NULL AND fe.GesperrtAm IS NULL AND f.Mandant=@Mandant" + 
                    (_DatumVon.HasValue ? " AND fe.Datum >= @DatumVon" : null) + (_DatumBis.HasValue ? " AND fe.Datum < DATEADD(DAY, 1, @DatumBis)" : null) + " " +
                    "ORDER BY ID";

                slr.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                // Both date parameters are appended every time, but the SQL only refers to those
                // whose filter was added above.
                slr.Command.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon);
                slr.Command.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis);

                return slr.GetList();
            }
        }

        /// <summary>
        /// Returns open records from netObjektGeldzaehlungBelege whose object has
        /// Bargeldabrechnung=-1, optionally limited to an inclusive range on Erfassung, ordered by
        /// ID.
        /// </summary>
        public List<Geldzaehlung.Beleg> GetOffeneGeldzaehlBelege(DateTime? _DatumVon, DateTime? _DatumBis)
        {
            using (SqlListReader<Geldzaehlung.Beleg> slr = new SqlListReader<Geldzaehlung.Beleg>((Mandant.MainDevice as GenericDevice).GenericConnection))
            {
                // Account and address come from the object here, not from a fill slip. The inner
                // join on ZaehlerstandID leaves out records without a matching counter reading.
                // The fill-slip money columns are returned as NULL.
                slr.Command.CommandText = @"
                    SELECT
                    	b.ID, b.Objektnummer, o.Objektkennung, o.AufteilungBargeldDynamisch, o.AnteilSC0, o.AnteilSC1, o.AnteilSC2, k.Kto, k.Adresse AS KtoAdresse, a.Adresse, b.Befueller, zs.Stand AS Zaehlerstand, b.Erfassung, 
                        b.SummeMuenzen, b.SummeJetons, b.SummeScheine, b.SummeGesamt, b.FuellzettelID, b.Belegnummer, b.Datenquelle, NULL AS Wechselgeld, NULL AS WechselgeldAusBargeld, NULL AS Testgeld, NULL AS TestgeldAusBargeld, 
                        NULL AS Pfandgeld, NULL AS PfandgeldAusBargeld
                    FROM netObjektGeldzaehlungBelege b
                    	JOIN netSMObjekte o ON o.Objektnummer=b.Objektnummer AND o.Mandant=b.Mandant
                    	JOIN netSMObjekteAbrechnungsarten aa ON o.AbrechnungUeber=aa.Bezeichnung AND aa.Bargeldabrechnung=-1
                    	JOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant
                    	JOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant
                        JOIN netSMObjekteZaehlerStaende zs ON zs.ID=b.ZaehlerstandID
                    WHERE b.AbgeschlossenAm IS NULL AND b.Mandant=@Mandant
                    " + (_DatumVon.HasValue ? " AND b.Erfassung >= @DatumVon" : null) + @"
                    " + (_DatumBis.HasValue ? " AND b.Erfassung < DATEADD(DAY, 1, @DatumBis)" : null) + @"
                    ORDER BY ID";

                slr.Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                slr.Command.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon);
                slr.Command.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis);

                return slr.GetList();
            }
        }

        /// <summary>
        /// Closes fill-slip entries read through GetOffeneKontrollzaehlungen by storing the
        /// document ID, the position IDs, the user's name and the server time.
        /// </summary>
        public void SaveErfassungBelPosIDs(int _BelID, List<Geldzaehlung.Beleg> _Belege)
        {
            // A null or empty list returns at once and leaves the database untouched.
            if (_Belege == null || _Belege.Count == 0)
                return;

            IGenericCommand gc = (Mandant.MainDevice as GenericDevice).GenericConnection.CreateSqlStringCommand();
            gc.CommandText = "UPDATE netObjektTourenplanungFuellzettelErfassung " +
                                "SET BelID=@BelID, BelPosIDASC1=@BelPosIDASC1, BelPosIDASC2=@BelPosIDASC2, " +
                                "BelPosIDWSC1=@BelPosIDWSC1, BelPosIDWSC2=@BelPosIDWSC2, BelPosIDTSC1=@BelPosIDTSC1, BelPosIDTSC2=@BelPosIDTSC2, BelPosIDPSC1=@BelPosIDPSC1, BelPosIDPSC2=@BelPosIDPSC2, " +
                                "AbgeschlossenVon=@AbgeschlossenVon, AbgeschlossenAm=GETDATE() WHERE FuellzettelID=@FuellzettelID AND Datum=@Datum";

            // One command serves every row. ClearParameters is needed because appending onto the
            // previous row's parameters would define each name twice.
            foreach (Geldzaehlung.Beleg beleg in _Belege)
            {
                gc.ClearParameters();
                gc.AppendInParameter("BelID", typeof(int), _BelID);
                // A missing position is written as NULL, and any previous ID in that column is
                // overwritten.
                gc.AppendInParameter("BelPosIDASC1", typeof(int), beleg.BelPosASC1 != null ? beleg.BelPosASC1.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDASC2", typeof(int), beleg.BelPosASC2 != null ? beleg.BelPosASC2.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDWSC1", typeof(int), beleg.BelPosWSC1 != null ? beleg.BelPosWSC1.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDWSC2", typeof(int), beleg.BelPosWSC2 != null ? beleg.BelPosWSC2.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDTSC1", typeof(int), beleg.BelPosTSC1 != null ? beleg.BelPosTSC1.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDTSC2", typeof(int), beleg.BelPosTSC2 != null ? beleg.BelPosTSC2.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDPSC1", typeof(int), beleg.BelPosPSC1 != null ? beleg.BelPosPSC1.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDPSC2", typeof(int), beleg.BelPosPSC2 != null ? beleg.BelPosPSC2.Handle : (int?)null);
                gc.AppendInParameter("AbgeschlossenVon", typeof(string), Mandant.Benutzer.Name);
                // For these records, ID holds the FuellzettelID, as aliased in
                // GetOffeneKontrollzaehlungen.
                gc.AppendInParameter("FuellzettelID", typeof(int), beleg.ID);
                // Erfassung is cut to its date so that it matches the entry's Datum.
                gc.AppendInParameter("Datum", typeof(DateTime), beleg.Erfassung.Date);
                gc.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Closes records read through GetOffeneGeldzaehlBelege. It writes the position IDs, the
        /// user and the server time, finding each row by its own ID. No document ID is stored on
        /// these rows.
        /// </summary>
        public void SaveBelPosIDs(List<Geldzaehlung.Beleg> _Belege)
        {
            if (_Belege == null || _Belege.Count == 0)
                return;

            IGenericCommand gc = (Mandant.MainDevice as GenericDevice).GenericConnection.CreateSqlStringCommand();
            gc.CommandText = "UPDATE netObjektGeldzaehlungBelege SET BelPosIDASC1=@BelPosIDASC1, BelPosIDASC2=@BelPosIDASC2, " +
                                "BelPosIDWSC1=@BelPosIDWSC1, BelPosIDWSC2=@BelPosIDWSC2, BelPosIDTSC1=@BelPosIDTSC1, BelPosIDTSC2=@BelPosIDTSC2, BelPosIDPSC1=@BelPosIDPSC1, BelPosIDPSC2=@BelPosIDPSC2, " +
                                "AbgeschlossenVon=@AbgeschlossenVon, AbgeschlossenAm=GETDATE() WHERE ID=@ID";

            foreach (Geldzaehlung.Beleg beleg in _Belege)
            {
                gc.ClearParameters();
                gc.AppendInParameter("BelPosIDASC1", typeof(int), beleg.BelPosASC1 != null ? beleg.BelPosASC1.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDASC2", typeof(int), beleg.BelPosASC2 != null ? beleg.BelPosASC2.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDWSC1", typeof(int), beleg.BelPosWSC1 != null ? beleg.BelPosWSC1.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDWSC2", typeof(int), beleg.BelPosWSC2 != null ? beleg.BelPosWSC2.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDTSC1", typeof(int), beleg.BelPosTSC1 != null ? beleg.BelPosTSC1.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDTSC2", typeof(int), beleg.BelPosTSC2 != null ? beleg.BelPosTSC2.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDPSC1", typeof(int), beleg.BelPosPSC1 != null ? beleg.BelPosPSC1.Handle : (int?)null);
                gc.AppendInParameter("BelPosIDPSC2", typeof(int), beleg.BelPosPSC2 != null ? beleg.BelPosPSC2.Handle : (int?)null);
                gc.AppendInParameter("AbgeschlossenVon", typeof(string), Mandant.Benutzer.Name);
                gc.AppendInParameter("ID", typeof(int), beleg.ID);
                gc.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Closes each fill-slip entry from GetOffeneAbrechnungsbelege by linking it to the given
        /// document and recording the current user and time.
        /// </summary>
        public void SaveBelIDs(List<Abrechnungsbeleg.Beleg> _Belege, int _BelID)
        {
            if (_Belege == null || _Belege.Count == 0)
                return;

            IGenericCommand gc = (Mandant.MainDevice as GenericDevice).GenericConnection.CreateSqlStringCommand();
            gc.CommandText = "UPDATE netObjektTourenplanungFuellzettelErfassung SET BelID=@BelID, AbgeschlossenVon=@AbgeschlossenVon, AbgeschlossenAm=@AbgeschlossenAm WHERE FuellzettelID=@FuellzettelID AND Datum=@Datum";

            foreach (Abrechnungsbeleg.Beleg beleg in _Belege)
            {
                gc.ClearParameters();
                gc.AppendInParameter("BelID", typeof(int), _BelID);
                gc.AppendInParameter("AbgeschlossenVon", typeof(string), Mandant.Benutzer.Name);
                // This timestamp is the local clock's DateTime.Now, not the database server's
                // GETDATE as in the other two Save methods.
                gc.AppendInParameter("AbgeschlossenAm", typeof(DateTime), DateTime.Now);
                gc.AppendInParameter("FuellzettelID", typeof(int), beleg.FuellzettelID);
                // Datum is passed unchanged, not reduced to a date, because it was read straight
                // from the entry's Datum column and so matches it exactly.
                gc.AppendInParameter("Datum", typeof(DateTime), beleg.Datum);
                gc.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Replaces the print flags of type 4000 for one document with the print documents that the
        /// given print process defines for type 4000 and Druckmodus 3. Each new flag carries
        /// Druckkennzeichen 6 and the given date and user.
        /// </summary>
        public void DruckKennzeichenSetzen(int _BelID, int _Druckprozess, DateTime _Datum, string _Benutzer)
        {
            // Druckkennzeichen löschen
            IGenericCommand gc = (Mandant.MainDevice as GenericDevice).GenericConnection.CreateSqlStringCommand();
            // The delete comes first, so repeated calls leave only one set of flags. If the print
            // process has no matching rows, the document simply ends up without flags.
            gc.CommandText = "DELETE FROM KHKDruckbelegeKennzeichen WHERE BelID=@BelID AND Mandant=@Mandant and Typ=4000";
            gc.AppendInParameter("BelID", typeof(int), _BelID);
            gc.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            gc.ExecuteNonQuery();

            // Druckkennzeichen setzen...
            gc = (Mandant.MainDevice as GenericDevice).GenericConnection.CreateSqlStringCommand();
            // INSERT ... SELECT copies Druckbeleg, Druckindex, Warten and Exemplare from each
            // matching print-process row. It runs as a separate command after the delete.
            gc.CommandText = "INSERT INTO KHKDruckbelegeKennzeichen (BelID, Druckbeleg, Mandant, Typ, Druckindex, Warten, Exemplare, Druckkennzeichen, Datum, Mitarbeiter) " +
                               "SELECT @BelID, DruckBeleg, @Mandant, 4000, Druckindex, Warten, Exemplare, 6 AS Druckkennzeichen, @Datum, @USER FROM KHKDruckprozesseDruckbelege " +
                               " WHERE Druckprozess=@DruckProzess AND Typ=4000 AND Druckmodus=3";
            gc.AppendInParameter("BelID", typeof(int), _BelID);
            gc.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            gc.AppendInParameter("Datum", typeof(DateTime), _Datum);
            gc.AppendInParameter("USER", typeof(string), _Benutzer);
            gc.AppendInParameter("DruckProzess", typeof(int), _Druckprozess);
            gc.ExecuteNonQuery();
        }

        /// <summary>
        /// überprüft anzahl der Arbeitstage 
        /// </summary>
        /// <param name="_Start">Start</param>
        /// <param name="_Ende">ENDE</param>
        /// <returns>Arbeitstage in Tage</returns>
        public int GetArbeitstagInZeitraum(DateTime _Start, DateTime _Ende)
        {
            IGenericCommand gc = (Mandant.MainDevice as GenericDevice).GenericConnection.CreateCommand(GenericCommandType.SqlStringCommand, "", false);
            // BETWEEN includes both ends. The bounds are used with their time of day, so an end at
            // 12:00 still counts a row dated at midnight of that day, but one dated later that day
            // does not. Only rows with Arbeitstag=-1 are counted.
            gc.CommandText = "SELECT COUNT(*) AS AnzahlArbeitstage FROM netBetriebskalender WHERE Mandant=@Mandant AND Datum BETWEEN @DatumStart AND @DatumEnde AND Arbeitstag=-1";
            gc.AppendInParameter("DatumStart", typeof(DateTime), _Start);
            gc.AppendInParameter("DatumEnde", typeof(DateTime), _Ende);
            gc.AppendInParameter("Mandant", typeof(short), Mandant.Id);

            using (IGenericReader gr = gc.ExecuteReader())
            {
                // COUNT(*) always returns one row, so an empty calendar gives 0 here.
                if (gr.Read())
                    return gr.GetInt32("AnzahlArbeitstage");
            }
            return 0;
        }
    }
}
