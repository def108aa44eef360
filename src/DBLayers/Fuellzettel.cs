using zenlera.Vending.Automatenstamm;
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Models;
using zenlera.Vending.Fuellzettel.ViewModels;
using zenlera.Vending.Models;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace zenlera.Vending.DBLayers
{
    public class Fuellzettel
    {
        private string spalteArtikelBezeichnung = null;
        public string SpalteArtikelBezeichnung
        {
            get
            {
                if (spalteArtikelBezeichnung == null)
                    spalteArtikelBezeichnung = AppCore.Mandant.MainDevice.GenericConnection.Lookup.GetString("Wert", "netGrundlagen", "Addin='zenlera.Vending.Fuellzettel' AND Eigenschaft='ArtikelBezeichnung' AND Mandant=" + AppCore.Mandant.Id, "Bezeichnung1");

                return spalteArtikelBezeichnung;
            }
        }

        private string spalteArtikelZusatz = null;
        public string SpalteArtikelZusatz
        {
            get
            {
                if (spalteArtikelZusatz == null)
                    spalteArtikelZusatz = AppCore.Mandant.MainDevice.GenericConnection.Lookup.GetString("Wert", "netGrundlagen", "Addin='zenlera.Vending.Fuellzettel' AND Eigenschaft='ArtikelBezeichnungZusatz' AND Mandant=" + AppCore.Mandant.Id, "Bezeichnung2");

                return spalteArtikelZusatz;
            }
        }

        public List<global::zenlera.Vending.Fuellzettel.Models.Fuellartikel> GetFuellartikel(Automatenstamm.Models.Automat _Automat)
        {
            using (var reader = new SqlListReader<global::zenlera.Vending.Fuellzettel.Models.Fuellartikel>(AppCore.Mandant.MainDevice.GenericConnection))
            {
                if (_Automat.ErfassungFuellartikel == ErfassungFuellartikel.ProArtikel)
                {
                    reader.Command.CommandText = @"SELECT ag.FuellartikelSortierung, a.Hauptartikelgruppe, tmp.Artikelnummer, a." + SpalteArtikelBezeichnung + @" AS Bezeichnung, tmp.AnwahlBehaelter,
                            tmp.IstBehaelter, a." + SpalteArtikelZusatz + @" AS Zusatz, tmp.Preis1 AS Einzelpreis, tmp.Kapazitaet
                        FROM netSMObjekte o
                            CROSS APPLY (
                                    SELECT tmp.AnwahlBehaelter, tmp.Kapazitaet, ofa.Artikelnummer, ofa.Basis, ofa.VorschlagMenge, CAST(0 AS bit) AS IstBehaelter, ofa.Preis1
                                    FROM netSMObjekteFuellartikel ofa
			                            CROSS APPLY (
				                            SELECT MIN(oa.Anwahl) AS AnwahlBehaelter, SUM(oa.Kapazitaet) AS Kapazitaet
				                            FROM netSMObjekteFuellartikelAnwahl oa
				                            WHERE oa.Objektnummer=ofa.Objektnummer AND oa.Artikelnummer=ofa.Artikelnummer AND oa.Mandant=ofa.Mandant
					                            AND NOT EXISTS (SELECT 1 FROM KHKArtikelStueckliste stk WHERE stk.Stueckliste=oa.Artikelnummer AND stk.Mandant=oa.Mandant)
				                            GROUP BY oa.Artikelnummer
			                            ) tmp
                                    WHERE ofa.Objektnummer=o.Objektnummer AND ofa.Mandant=o.Mandant
                                UNION
                                    SELECT ob.Behaelter AS AnwahlBehaelter, ob.Kapazitaet, ob.Element AS Artikelnummer, ob.Basis, ob.VorschlagMenge, CAST(1 AS bit) AS IstBehaelter, NULL AS Preis1
                                    FROM netSMObjekteFuellartikelBehaelter ob
                                    WHERE ob.Objektnummer=o.Objektnummer AND ob.Mandant=o.Mandant AND ob.Behaelter IS NOT NULL
                            ) tmp
                            JOIN KHKArtikel a ON a.Artikelnummer=tmp.Artikelnummer AND a.Mandant=o.Mandant
		                    JOIN KHKArtikelgruppen ag ON ag.Hauptartikelgruppe=a.Hauptartikelgruppe AND ag.Artikelgruppe=a.Hauptartikelgruppe AND ag.VaterArtikelgruppe='EMPTY' AND ag.Mandant=a.Mandant
                        WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant";
                }
                else
                {
                    reader.Command.CommandText = @"SELECT ag.FuellartikelSortierung, a.Hauptartikelgruppe, tmp.Artikelnummer, a." + SpalteArtikelBezeichnung + @" AS Bezeichnung, tmp.AnwahlBehaelter, 
                            tmp.IstBehaelter, tmp.Kapazitaet, a." + SpalteArtikelZusatz + @" AS Zusatz, tmp.Preis1 AS Einzelpreis, a.Hauptartikelgruppe, a.Matchcode, a.USER_Pfandartikel
                        FROM netSMObjekte o
	                        CROSS APPLY (
			                        SELECT oa.Anwahl AS AnwahlBehaelter, oa.Kapazitaet, ofa.Artikelnummer, ofa.Basis, ofa.VorschlagMenge, CAST(0 AS bit) AS IstBehaelter, ofa.Preis1
			                        FROM netSMObjekteFuellartikel ofa
				                        LEFT JOIN netSMObjekteFuellartikelAnwahl oa ON oa.Objektnummer=ofa.Objektnummer AND oa.Artikelnummer=ofa.Artikelnummer AND oa.Mandant=ofa.Mandant
			                        WHERE ofa.Objektnummer=o.Objektnummer AND ofa.Mandant=o.Mandant
				                        AND NOT EXISTS (SELECT 1 FROM KHKArtikelStueckliste stk WHERE stk.Stueckliste=oa.Artikelnummer AND stk.Mandant=oa.Mandant)
		                        UNION
			                        SELECT ob.Behaelter AS AnwahlBehaelter, ob.Kapazitaet, ob.Element AS Artikelnummer, ob.Basis, ob.VorschlagMenge, CAST(1 AS bit) AS IstBehaelter, NULL AS Preis1
			                        FROM netSMObjekteFuellartikelBehaelter ob
			                        WHERE ob.Objektnummer=o.Objektnummer AND ob.Mandant=o.Mandant AND ob.Behaelter IS NOT NULL
	                        ) tmp
	                        JOIN KHKArtikel a ON a.Artikelnummer=tmp.Artikelnummer AND a.Mandant=o.Mandant
	                        JOIN KHKArtikelgruppen ag ON ag.Hauptartikelgruppe=a.Hauptartikelgruppe AND ag.Artikelgruppe=a.Hauptartikelgruppe AND ag.VaterArtikelgruppe='EMPTY' AND ag.Mandant=a.Mandant
                        WHERE o.Objektnummer=@Objektnummer AND o.Mandant=@Mandant";
                }

                reader.Command.CommandText += " ORDER BY tmp.IstBehaelter, a.USER_Pfandartikel DESC, ";

                switch (_Automat.FuellartikelSortierung)
                {
                    case FuellartikelSortierung.HauptArtGrpSort:
                        reader.Command.CommandText += "ag.FuellartikelSortierung, a." + SpalteArtikelBezeichnung;
                        break;
                    case FuellartikelSortierung.Hauptartikelgruppe:
                        reader.Command.CommandText += "a.Hauptartikelgruppe, a." + SpalteArtikelBezeichnung;
                        break;
                    default:
                        reader.Command.CommandText += @"CASE
                        		    WHEN ISNUMERIC(tmp.AnwahlBehaelter)=1 THEN CAST(tmp.AnwahlBehaelter as int)
                        		    WHEN PATINDEX('%[^0-9]%', tmp.AnwahlBehaelter) > 1 THEN CAST(LEFT(tmp.AnwahlBehaelter, PATINDEX('%[^0-9]%', tmp.AnwahlBehaelter) - 1) as int)
                        		    ELSE 2147483648
                        	    END, 
                                CASE
                        		    WHEN ISNUMERIC(tmp.AnwahlBehaelter)=1 THEN NULL
                        		    WHEN PATINDEX('%[^0-9]%', tmp.AnwahlBehaelter) > 1 THEN SUBSTRING(AnwahlBehaelter, PATINDEX('%[^0-9]%', tmp.AnwahlBehaelter), 50)
                        		    ELSE tmp.AnwahlBehaelter
                        	    END, a." + SpalteArtikelBezeichnung;
                        break;
                }

                reader.Command.AppendInParameter("Objektnummer", typeof(string), _Automat.Objektnummer);
                reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

                return reader.GetList();
            }
        }

        public List<string> CheckObjektAbrechnungsartGefuellt(List<vmSelectableViewModel> _MitarbeiterListe, List<vmSelectableViewModel> _TourenListe, DateTime? _DatumVon, DateTime? _DatumBis, bool _Bargeld, bool _Rechnung)
        {
            List<string> objektnummern = new List<string>();

            string sql =
#region Select
                      "SELECT o.Objektkennung"
                    + " FROM netObjektTourenplanungTagesTouren ttt"
                    + " 	JOIN netTour tp ON tp.Tour=ttt.Tour AND tp.Mandant=ttt.Mandant"
                    + " 	JOIN netSMObjekte o ON o.Objektnummer=ttt.Objektnummer AND o.Mandant=ttt.Mandant"
                    + " 	LEFT JOIN netSMObjekteAbrechnungsarten oa ON oa.Bezeichnung=o.AbrechnungUeber"
#endregion
                    + " WHERE ttt.Tour IN (" + String.Join(",", _TourenListe.Select(x => x.Key.ToSQL())) + ")"
                    + "   AND tp.MitarbeiterNummer IN (" + String.Join(",", _MitarbeiterListe.Select(x => x.Key.ToSQL())) + ")"
                    + (_DatumVon.HasValue ? " AND ttt.Datum >= @DatumVon" : null)
                    + (_DatumBis.HasValue ? " AND ttt.Datum < @DatumBis" : null)
                    + "     AND ttt.Mandant=@Mandant";

            if (_Bargeld) sql += " AND ISNULL(oa.Bargeldabrechnung, 0)=0";
            if (_Rechnung) sql += " AND ISNULL(oa.Rechnung, 0)=0";

            sql += " GROUP BY o.Objektkennung ORDER BY o.Objektkennung";

            var cmd = AppCore.Mandant.CreateCommand(sql);
            cmd.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon);
            cmd.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis.HasValue ? _DatumBis.GetValueOrDefault().AddDays(1) : (DateTime?)null);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) 
                    objektnummern.Add(reader.GetString("Objektkennung"));
            }

            return objektnummern;
        }

        public List<string> CheckObjektFuellzettelReportGefuellt(List<vmSelectableViewModel> _MitarbeiterListe, List<vmSelectableViewModel> _TourenListe, DateTime? _DatumVon, DateTime? _DatumBis)
        {
            List<string> objektnummern = new List<string>();

            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText =
#region Select
                      "SELECT o.Objektkennung"
                    + " FROM netObjektTourenplanungTagesTouren ttt "
                    + " 	JOIN netTour tp ON tp.Tour=ttt.Tour AND tp.Mandant=ttt.Mandant "
                    + " 	JOIN netSMObjekte o ON o.Objektnummer=ttt.Objektnummer AND o.Mandant=ttt.Mandant"
#endregion
                    + " WHERE ttt.Tour IN (" + String.Join(",", _TourenListe.Select(x => x.Key.ToSQL())) + ")"
                    + "   AND tp.MitarbeiterNummer IN (" + String.Join(",", _MitarbeiterListe.Select(x => x.Key.ToSQL())) + ")"
                    + (_DatumVon.HasValue ? " AND ttt.Datum >= @DatumVon" : null)
                    + (_DatumBis.HasValue ? " AND ttt.Datum < @DatumBis" : null)
                    + "     AND ttt.Mandant=@Mandant"
                    + "     AND (o.FuellzettelReport IN ('Querformat', 'Hochformat') OR ISNULL(o.FuellzettelReport, '')='')"
                    + " GROUP BY o.Objektkennung ORDER BY o.Objektkennung";

            cmd.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon);
            cmd.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis.HasValue ? _DatumBis.GetValueOrDefault().AddDays(1) : (DateTime?)null);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) 
                    objektnummern.Add(reader.GetString("Objektkennung"));
            }

            return objektnummern;
        }

        public void WriteFuellzettelID(TagestourEintrag _TagestourEintrag)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "UPDATE netObjektTourenplanungTagesTouren SET FuellzettelID=ISNULL(FuellzettelID, @FuellzettelID), GedrucktAm=GETDATE() WHERE Tour=@Tour AND Mandant=@Mandant AND Objektnummer=@Objektnummer AND Datum=@Datum";
            cmd.AppendInParameter("FuellzettelID", typeof(int), _TagestourEintrag.FuellzettelID);
            cmd.AppendInParameter("Tour", typeof(string), _TagestourEintrag.Tour);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Objektnummer", typeof(string), _TagestourEintrag.Objektnummer);
            cmd.AppendInParameter("Datum", typeof(DateTime), _TagestourEintrag.Datum);

            cmd.ExecuteNonQuery();
        }

        public List<TagestourEintrag> GetTagestourenEintraege(DateTime _Datum, string _Mitarbeiter, string[] _Touren, string _Sortierung)
        {
            List<TagestourEintrag> tagestourenEintraege = new List<TagestourEintrag>();

            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"SELECT ttt.Objektnummer, ISNULL(ttt.FuellzettelID, fz.FuellzettelID) AS FuellzettelID, tp.MitarbeiterNummer AS Mitarbeiter, ttt.Tour,
                o.AnzahlKontrollzettel, oa.Bargeldabrechnung, oa.Rechnung, o.FuellzettelReport, o.AnzahlFuellzettel, d.DruckerFuellzettel, d.DruckerKontrollzettelKasse
                FROM netObjektTourenplanungTagesTouren ttt
                	JOIN netTour tp ON tp.Tour=ttt.Tour AND tp.Mandant=ttt.Mandant
                	JOIN netSMObjekte o ON o.Objektnummer=ttt.Objektnummer AND o.Mandant=ttt.Mandant
                    LEFT JOIN netObjektFuellzettelDruckerkonfiguration d ON d.ID=o.DruckerKonfigID
                	LEFT JOIN netSMObjekteAbrechnungsarten oa ON oa.Bezeichnung=o.AbrechnungUeber
                	CROSS APPLY (
                		SELECT TOP(1) tf.FuellzettelID
                		FROM netObjektTourenplanungFuellzettel tf
                		WHERE tf.Objektnummer=ttt.Objektnummer AND tf.Mandant=ttt.Mandant
                		ORDER BY tf.FuellzettelID DESC
                    ) fz
                WHERE tp.MitarbeiterNummer=@MitarbeiterNummer AND ttt.Tour IN (" + String.Join(",", _Touren.Select(x => x.ToSQL()).ToArray()) + @") AND ttt.Datum=@Datum AND ttt.Mandant=@Mandant
                " + (!String.IsNullOrWhiteSpace(_Sortierung) ? " ORDER BY " + _Sortierung : null);

            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Datum", typeof(DateTime), _Datum);
            cmd.AppendInParameter("MitarbeiterNummer", typeof(string), _Mitarbeiter);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    tagestourenEintraege.Add(new TagestourEintrag(_Datum, reader));
            }

            return tagestourenEintraege;
        }

        public List<Tuple<int, short>> GetFuellzettelIDs(string _Mitarbeiter, string _Touren, DateTime? _Druckdatum)
        {
            try
            {
                var ids = new List<Tuple<int, short>>();

                var cmd = AppCore.Mandant.CreateCommand();
                cmd.CommandText = @"SELECT ttt.Objektnummer, tmp.FuellzettelID, tp.MitarbeiterNummer AS Mitarbeiter, o.AnzahlFuellzettel
                                        FROM netObjektTourenplanungTagesTouren ttt
                                            JOIN netTour tp ON tp.Tour=ttt.Tour AND tp.Mandant=ttt.Mandant
                                            JOIN netSMObjekte o ON o.Objektnummer=ttt.Objektnummer AND o.Mandant=ttt.Mandant
                                            CROSS APPLY (
                                                SELECT TOP(1) tf.FuellzettelID
                                                FROM netObjektTourenplanungFuellzettel tf
                                                WHERE tf.Objektnummer=ttt.Objektnummer AND tf.Mandant=ttt.Mandant
                                                ORDER BY tf.FuellzettelID DESC
                                            ) tmp
                                        WHERE tp.MitarbeiterNummer IN (" + _Mitarbeiter + ") AND ttt.Tour IN (" + _Touren + ") AND ttt.Datum=@Datum AND ttt.Mandant=@Mandant" + @"
                                        ORDER BY ttt.Datum, ttt.Tour, tp.MitarbeiterNummer, ttt.Reihenfolge";

                cmd.AppendInParameter("Datum", typeof(DateTime), _Druckdatum);
                cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

                using (var reader = cmd.ExecuteReader(GenericReaderBehaviour.ExecuteMultiple))
                {
                    while (reader.Read()) ids.Add(new Tuple<int, short>(reader.GetInt32("FuellzettelID"), reader.GetInt16("AnzahlFuellzettel")));
                }

                return ids;
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex, "zenlera.Etikettierung.Core.DBLayer::GetFuellzettelIDs");
            }

            return null;
        }

        private DataSet FillDataSet(IGenericCommand _Command, string _Name, bool _SingleRow = false, bool _Quiet = false, DataSet _DataSet = null, int _Anzahl = 1, bool _AddIfEmpty = false)
        {
            if (_DataSet == null)
                _DataSet = new DataSet();

            GenericRowSet rowset = new GenericRowSet();

            GenericRowSetAdapter adapter = new GenericRowSetAdapter(AppCore.Mandant.MainDevice);
            adapter.SelectCommand = _Command;
            adapter.Fill(rowset);

            if ((rowset == null || rowset.Rows.Count == 0) && !_AddIfEmpty)
            {
                if (!_Quiet)
                    ShowKeineDatensaetze(_Name);
            }

            _DataSet.AddGenericRowSetAsTable(rowset, _Name, _SingleRow, _Anzahl);

            return _DataSet;
        }

        // eigene Methode, damit FillDataSet ohne WPF (Mono) übersetzt werden kann
        private static void ShowKeineDatensaetze(string _Name)
        {
            MessageBox.Show("Es konnten keine Datensätze gefunden werden.", $"zenlera.Vending.Fuellzettel.Report::FillDataSet ({_Name})", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public DataSet GetDataSetFuellzettel(int _FuellzettelID, bool _SingleRow = false)
        {
            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT * FROM vw_netFuellzettelReportKopf WHERE FuellzettelID=@FuellzettelID";
            cmd.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
            var ds = FillDataSet(cmd, "FuellzettelKopf", _SingleRow);

            cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT * FROM vw_netFuellzettelReport WHERE FuellzettelID=@FuellzettelID";
            cmd.AppendInParameter("FuellzettelID", typeof(int), _FuellzettelID);
            ds = FillDataSet(cmd, "FuellzettelArtikel", _SingleRow, true, ds, 1, true);

            ds.Relations.Add(ds.Tables["FuellzettelKopf"].Columns["FuellzettelID"], ds.Tables["FuellzettelArtikel"].Columns["FuellzettelID"]);

            return ds;
        }

        public DataSet GetDataSetDeckblatt(string _Befueller, int[] _Fuellzettel, bool _SingleRow = false)
        {
            if (_Fuellzettel == null || _Fuellzettel.Length == 0)
                return null;

            var fuellzettel = string.Join(",", _Fuellzettel);

            return GetDataSetDeckblatt(_Befueller, fuellzettel, _SingleRow);
        }

        public DataSet GetDataSetDeckblatt(string _Befueller, DateTime _Datum, string[] _Touren, bool _SingleRow = false)
        {
            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText =
                #region SQL

                "SELECT m.Nummer, m.Matchcode, " +
                "	LEFT(tmpLager.Lagerplatz, CASE WHEN LEN(tmpLager.Lagerplatz) > 2 THEN LEN(tmpLager.Lagerplatz) - 2 ELSE 0 END) AS Lagerplaetze, " +
                "	" + String.Join(", ", _Touren).ToSQL() + " AS Touren" +
                " FROM KHKMitarbeiter m " +
                "	OUTER APPLY ( " +
                "		SELECT ( " +
                "			SELECT l.Platzbezeichnung + '; ' AS [text()] " +
                "			FROM netObjektTourenplanungTagesTouren tt " +
                "				JOIN netSMObjekte o ON o.Objektnummer=tt.Objektnummer AND o.Mandant=tt.Mandant " +
                "				JOIN KHKLagerplaetze l ON l.PlatzID=o.PlatzIDEntnahme AND l.Mandant=o.Mandant " +
                "  			WHERE tt.Tour IN (" + String.Join(",", _Touren.Select(x => x.ToSQL())) + ") AND tt.Datum=@Datum AND tt.Mandant=m.Mandant" +
                "			GROUP BY l.Platzbezeichnung" +
                "			ORDER BY l.Platzbezeichnung" +
                "			FOR XML PATH ('')" +
                "		) AS Lagerplatz " +
                "	) tmpLager" +
                " WHERE m.Nummer=@Befueller AND m.Mandant=@Mandant";

            #endregion

            cmd.AppendInParameter("Befueller", typeof(string), _Befueller);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Datum", typeof(DateTime), _Datum.Date);

            var ds = FillDataSet(cmd, "Deckblatt", _SingleRow, true);

            return ds;
        }

        public DataSet GetDataSetDeckblatt(string _Befueller, string _Fuellzettel, bool _SingleRow = false)
        {
            var cmd = AppCore.Mandant.CreateCommand();
            if (string.IsNullOrWhiteSpace(_Fuellzettel)) return null;
            var fuellzettelIDs = string.Join(",", _Fuellzettel.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x.Trim())));
            if (string.IsNullOrEmpty(fuellzettelIDs)) return null;
            cmd.CommandText = @"SELECT m.Nummer, m.Matchcode, 
                                            LEFT(tmpLager.Lagerplatz, CASE WHEN LEN(tmpLager.Lagerplatz) > 2 THEN LEN(tmpLager.Lagerplatz) - 2 ELSE 0 END) AS Lagerplaetze,
                                            LEFT(tmpTour.Tour, CASE WHEN LEN(tmpTour.Tour) > 2 THEN LEN(tmpTour.Tour) - 2 ELSE 0 END) AS Touren
                                        FROM KHKMitarbeiter m
                                            OUTER APPLY (
                                     	        SELECT (
                                                    SELECT l.Platzbezeichnung + '; ' AS [text()]
                                     	            FROM netObjektTourenplanungFuellzettel f
                                     	            JOIN netSMObjekte o ON o.Objektnummer=f.Objektnummer AND o.Mandant=f.Mandant
                                     	            LEFT JOIN KHKLagerplaetze l ON l.PlatzID=o.PlatzIDEntnahme AND l.Mandant=o.Mandant
                                      	            WHERE f.FuellzettelID IN (" + fuellzettelIDs + @") AND f.Mandant=m.Mandant
                                     	            GROUP BY l.Platzbezeichnung
                                     	            ORDER BY l.Platzbezeichnung
                                     	            FOR XML PATH ('')
                                                ) AS Lagerplatz
                                            ) tmpLager
                                            OUTER APPLY (
                                     	        SELECT (
                                                    SELECT t.Tour + '; ' AS [text()]
                                     	            FROM netObjektTourenplanungFuellzettel f
                                      	            LEFT JOIN netObjektTourenplanungTagesTouren t ON t.Objektnummer=f.Objektnummer AND t.Mandant=f.Mandant
                                      	            WHERE f.FuellzettelID IN (" + fuellzettelIDs + @") AND f.Mandant=m.Mandant
                                     	            GROUP BY t.Tour
                                     	            ORDER BY t.Tour
                                     	            FOR XML PATH ('')
                                                ) AS Tour
                                            ) tmpTour
                                        WHERE m.Nummer=@Befueller AND m.Mandant=@Mandant";

            cmd.AppendInParameter("Befueller", typeof(string), _Befueller);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            var ds = FillDataSet(cmd, "Deckblatt", _SingleRow, true);

            return ds;
        }

        public DataSet GetDataSetKontrollzettel(string _Objektnummer, bool _SingleRow = false)
        {
            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT * FROM netAutomatSuche WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";

            cmd.AppendInParameter("Objektnummer", typeof(string), _Objektnummer);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            var ds = FillDataSet(cmd, "Kontrollzettel", _SingleRow, true);

            return ds;
        }

        public DataSet GetDataSetRuecknahmezettel(string _Befueller, bool _SingleRow = false)
        {
            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT Nummer, Matchcode FROM KHKMitarbeiter WHERE Nummer=@Befueller AND Mandant=@Mandant";

            cmd.AppendInParameter("Befueller", typeof(string), _Befueller);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            var ds = FillDataSet(cmd, "Ruecknahmezettel", _SingleRow, true);

            return ds;
        }

        public DataSet GetDataSetLadevorschlagsliste(string _Befueller, DateTime _DatumStichtag, DateTime _DatumVerbrauchVon, DateTime _DatumVerbrauchBis, string[] _Touren = null, Tuple<string, string, string>[] _Artikelgruppe = null, string[] _Kunden = null, bool _SingleRow = false)
        {
            string artikelgruppeWhere = null;

            if (_Artikelgruppe?.Length > 0)
            {
                artikelgruppeWhere = "(" + String.Join(" OR ", _Artikelgruppe.Select(x => "(ag.Hauptartikelgruppe=" + x.Item1.ToSQL() + " AND ag.Vaterartikelgruppe=" + x.Item2.ToSQL() + " AND ag.Artikelgruppe=" + x.Item3.ToSQL() + ")")) + ")";
            }

            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"SELECT tmp.Tour, tmp.ArtikelnummerElement, tmp.Bezeichnung, a.Verkaufsmengeneinheit, fd.SummeMenge, fd.SummeMengeBasis, fd.Anfahrten,
                                        a.Artikelgruppe, a.Hauptartikelgruppe, a.Vaterartikelgruppe, ag.Bezeichnung AS ArtikelgruppeBezeichnung, hag.Bezeichnung AS HauptartikelgruppeBezeichnung
                                    FROM (
	                                    SELECT f.Tour, tfa.ArtikelnummerElement, tfa.Bezeichnung
	                                    FROM (
		                                    SELECT tt.Tour, ISNULL(tt.FuellzettelID, (SELECT TOP(1) FuellzettelID FROM netObjektTourenplanungFuellzettel WHERE Objektnummer=tt.Objektnummer AND Mandant=tt.Mandant ORDER BY FuellzettelID DESC)) AS FuellzettelID
		                                    FROM netObjektTourenplanungTagesTouren tt
			                                    JOIN netTour p ON p.Tour=tt.Tour AND p.Mandant=tt.Mandant
		                                    WHERE tt.Datum=@Datum AND tt.Mandant=@Mandant AND p.MitarbeiterNummer=@Befueller
                                                " + (!(_Touren == null || _Touren.Length == 0) ? " AND tt.Tour IN (" + String.Join(", ", _Touren.Select(x => x.ToSQL())) + ")" : null) + @"
                                                " + (!(_Kunden == null || _Kunden.Length == 0) ? " AND tt.Kto IN (" + String.Join(", ", _Kunden.Select(x => x.ToSQL())) + ")" : null) + @"
	                                    ) f
                                            JOIN netObjektTourenplanungFuellzettelArtikel tfa ON tfa.FuellzettelID=f.FuellzettelID
                                        GROUP BY tfa.ArtikelnummerElement, tfa.Bezeichnung, f.Tour
                                    ) tmp
                                        OUTER APPLY(
                                            SELECT SUM(tmpSumme.SummeMenge) AS SummeMenge, SUM(tmpSumme.SummeMengeBasis) AS SummeMengeBasis, COUNT(*) AS Anfahrten
                                            FROM(
                                                SELECT SUM(tfea.Menge) AS SummeMenge, SUM(tfea.MengeBasis) AS SummeMengeBasis
                                                FROM netObjektTourenplanungTagesTouren ttt
                                                    JOIN netObjektTourenplanungFuellzettelErfassungAnwahl tfea ON tfea.FuellzettelID=ttt.FuellzettelID AND tfea.Datum=ttt.Datum
                                                WHERE ttt.Tour=tmp.Tour AND tfea.ArtikelnummerElement=tmp.ArtikelnummerElement AND ttt.Mandant=@Mandant AND ttt.Datum >= @DatumVon AND ttt.Datum < @DatumBis
                                                    /* AND ttt.Datum >= DATEADD(MONTH, ISNULL((SELECT CAST(Wert AS int) * -1 FROM netGrundlagen WHERE Addin = 'zenlera.Vending.Fuellzettel' AND Eigenschaft = 'BerechnungPicklisteMonate' AND Mandant = @Mandant), -3), @Datum)
                                                    AND ttt.Datum < @Datum */
                                                GROUP BY ttt.Datum
                                            ) tmpSumme
	                                    ) fd
                                        JOIN KHKArtikel a ON a.Artikelnummer=tmp.ArtikelnummerElement AND a.Mandant=@Mandant
                                        JOIN KHKArtikelgruppen ag ON ag.Hauptartikelgruppe=a.Hauptartikelgruppe AND ag.VaterArtikelgruppe=a.VaterArtikelgruppe AND ag.Artikelgruppe=a.Artikelgruppe AND ag.Mandant=a.Mandant
                                        JOIN KHKArtikelgruppen hag ON hag.Artikelgruppe=a.Hauptartikelgruppe AND hag.Hauptartikelgruppe=a.Hauptartikelgruppe AND hag.VaterArtikelgruppe='EMPTY' AND hag.Mandant=a.Mandant
                                        /*JOIN KHKArtikelgruppen ag ON ag.Artikelgruppe = a.Hauptartikelgruppe AND ag.Hauptartikelgruppe = a.Hauptartikelgruppe AND ag.VaterArtikelgruppe = 'EMPTY' AND ag.Mandant = a.Mandant*/
                                    " + (string.IsNullOrWhiteSpace(artikelgruppeWhere) ? null : "WHERE " + artikelgruppeWhere) + @"
                                    ORDER BY tmp.ArtikelnummerElement";

            cmd.AppendInParameter("Befueller", typeof(string), _Befueller);
            cmd.AppendInParameter("Datum", typeof(DateTime), _DatumStichtag);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("DatumVon", typeof(DateTime), _DatumVerbrauchVon.Date);
            cmd.AppendInParameter("DatumBis", typeof(DateTime), _DatumVerbrauchBis.Date.AddDays(1));

            var ds = FillDataSet(cmd, "Ladevorschlagsliste", _SingleRow, true);

            return ds;
        }

        public DataSet GetDatatableTagesuebersicht(string _Mitarbeiter, DateTime _Datum, string[] _Touren = null, bool _SingleRow = false)
        {
            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT tt.Tour, tt.Objektnummer, tt.Datum, tt.USER_Info, o.Bezeichnung AS Objektmatchcode, " +
                "	a.Adresse AS AdresseId, a.LieferStrasse AS ObjektLieferstrasse, " +
                "	a.LieferPLZ AS ObjektLieferPLZ, a.LieferOrt AS ObjektLieferort,     a.LieferLand AS ObjektLieferland, " +
                "	a.USER_Lat AS AdresseLatitude, a.USER_Lng AS AdresseLongitude, p.MitarbeiterNummer AS Mitarbeiter, " +
                "	o.Objektkennung, o.Standort AS ObjektStandort, o.Besuchsdauer, k.Kto AS KundeId, k.Matchcode AS KundeMatchcode, k.USER_Farbe AS KundeFarbe" +
                " FROM netObjektTourenplanungTagesTouren tt " +
                "	JOIN netTour p ON p.Tour=tt.Tour AND p.Mandant=tt.Mandant " +
                "	JOIN netSMObjekte o ON o.Objektnummer=tt.Objektnummer AND o.Mandant=tt.Mandant " +
                "	JOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant " +
                "	JOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant " +
                "WHERE tt.Datum=@Datum AND tt.Mandant=@Mandant";

            // Nach Mitarbeiter filtern, falls mit angegeben
            if (!String.IsNullOrEmpty(_Mitarbeiter))
                cmd.CommandText += " AND p.MitarbeiterNummer=@Mitarbeiter";
            // Nach Touren filtern
            if (!(_Touren == null || _Touren.Length == 0))
                cmd.CommandText += " AND tt.Tour IN (" + String.Join(", ", _Touren.Select(x => x.ToSQL())) + ")";
            // Sortieren nach Reihenfolge
            cmd.CommandText += " ORDER BY tt.Reihenfolge";

            cmd.AppendInParameter("Mitarbeiter", typeof(string), _Mitarbeiter);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("Datum", typeof(DateTime), _Datum.Date);

            var ds = FillDataSet(cmd, "Tagesuebersicht", _SingleRow, true);

            return ds;
        }

        public void SetErfassungSperrstatus(int[] _ErfassungID, bool _IstGesperrt)
        {
            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "UPDATE netObjektTourenplanungFuellzettelErfassung SET " + (_IstGesperrt ? "GesperrtVon=@Benutzer, GesperrtAm=GETDATE()" : "GesperrtVon=NULL, GesperrtAm=NULL") + " WHERE ErfassungID IN (" + string.Join(", ", _ErfassungID) + ")";

            cmd.AppendInParameter("Benutzer", typeof(string), AppCore.Mandant.Benutzer.Name);

            cmd.ExecuteNonQuery();
        }

        public Dictionary<int, FuellzettelErfassung> GetErfassungenOhneLagerbuchung()
        {
            var erfassungen = new Dictionary<int, FuellzettelErfassung>();

            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"
                SELECT fe.FuellzettelID, fe.ErfassungID, fe.Datum, fe.Tour, o.Objektnummer, o.PlatzIDEntnahme, o.PlatzIDZugang, o.IstKundenlager,
                	fea.Reihenfolge, fea.ArtikelnummerElement AS Artikelnummer, a.PlatzID, a.UmrechnungsFaktorLME, a.USER_Pfandartikel,
                    NULL AS Bezeichnung1, NULL AS Basismengeneinheit, NULL AS Lagermengeneinheit, NULL AS Verkaufsmengeneinheit, NULL AS DezimalstellenBasis, NULL AS DezimalstellenLager,
                    NULL AS DezimalstellenVK, NULL AS UmrechnungsfaktorVK, fe.LagerJobID, NULL AS AnwahlBehaelter, NULL AS IstBehaelter, NULL AS Einzelpreis, NULL AS Kapazitaet,
                    fea.Umrechnungsfaktor, fea.Mengeneinheit, fea.NKS, fea.Mengenart, fea.Menge, fea.MengeRueck
                FROM netObjektTourenplanungFuellzettelErfassung fe
                	JOIN netObjektTourenplanungFuellzettelErfassungAnwahl fea ON fea.ErfassungID=fe.ErfassungID
                	JOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fe.FuellzettelID
                	JOIN KHKArtikel a ON a.Artikelnummer=fea.ArtikelnummerElement AND a.Mandant=f.Mandant
                	JOIN netSMObjekte o ON o.Objektnummer=f.Objektnummer AND o.Mandant=f.Mandant
                WHERE fe.LagerJobID IS NULL AND fe.GesperrtAm IS NULL AND a.Lagerfuehrung=-1 AND f.Mandant=@Mandant
                ORDER BY fe.Datum, fe.ErfassungID, fea.Reihenfolge";

            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var erfassungID = reader.GetInt32("ErfassungID");

                    if (!erfassungen.ContainsKey(erfassungID))
                        erfassungen.Add(erfassungID, new FuellzettelErfassung(reader));

                    var erfassung = erfassungen[erfassungID];

                    erfassung.Anwahlen.Add(new FuellzettelErfassungAnwahl(reader));
                }
            }

            return erfassungen;
        }

        public void WriteErfassungLagerJobID(int _ErfassungID, int? _LagerJobID)
        {
            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "UPDATE netObjektTourenplanungFuellzettelErfassung SET LagerJobID=@LagerJobID WHERE ErfassungID=@ErfassungID";

            cmd.AppendInParameter("LagerJobID", typeof(int), _LagerJobID);
            cmd.AppendInParameter("ErfassungID", typeof(int), _ErfassungID);

            cmd.ExecuteNonQuery();
        }

        public List<vmSelectableViewModel> GetLadevorschlagslisteArtikelgruppen()
        {
            var artikelgruppen = new List<vmSelectableViewModel>();

            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"WITH CTE (Mandant, Hauptartikelgruppe, Vaterartikelgruppe, Artikelgruppe, Depth, RowNumber) AS
                                        (
		                                        SELECT Mandant, Hauptartikelgruppe, VaterArtikelgruppe, Artikelgruppe, 0 AS Depth,
			                                        CAST('/' + CAST(ROW_NUMBER() OVER (ORDER BY Artikelgruppe) AS varchar(max)) + '/' AS hierarchyid) AS RowNumber
		                                        FROM KHKArtikelgruppen
		                                        WHERE Mandant=@Mandant AND VaterArtikelgruppe='EMPTY'
	                                        UNION ALL
		                                        SELECT cte.Mandant, cte.Hauptartikelgruppe, ag.VaterArtikelgruppe, ag.Artikelgruppe, cte.Depth + 1,
			                                        CAST(cte.RowNumber.ToString() + CAST(ROW_NUMBER() OVER (ORDER BY ag.Artikelgruppe) AS varchar(max)) + '/' AS hierarchyid) AS RowNumber
		                                        FROM CTE cte
			                                        JOIN KHKArtikelgruppen ag ON ag.Hauptartikelgruppe=cte.Hauptartikelgruppe AND ag.VaterArtikelgruppe=cte.Artikelgruppe AND ag.Mandant=cte.Mandant
		                                        WHERE cte.Depth < 2
                                        )

                                        SELECT REPLACE(SUBSTRING(RowNumber.ToString(), 2, LEN(RowNumber.ToString()) - 2), '/', '.') AS Nummer, cte.Depth, cte.Hauptartikelgruppe, cte.Vaterartikelgruppe, cte.Artikelgruppe, ag.Bezeichnung
                                        FROM CTE cte
	                                        JOIN KHKArtikelgruppen ag ON ag.Hauptartikelgruppe=cte.Hauptartikelgruppe AND ag.VaterArtikelgruppe=cte.Vaterartikelgruppe AND ag.Artikelgruppe=cte.Artikelgruppe AND ag.Mandant=cte.Mandant
                                        ORDER BY RowNumber";

            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var artikelgruppe = new vmSelectableViewModel();
                    artikelgruppe.Key = reader.GetString("Nummer");
                    artikelgruppe.Content = reader.GetString("Bezeichnung");
                    artikelgruppe.DBKey = new Tuple<string, string, string>(reader.GetString("Hauptartikelgruppe"), reader.GetString("Vaterartikelgruppe"), reader.GetString("Artikelgruppe"));

                    artikelgruppen.Add(artikelgruppe);
                }
            }

            return artikelgruppen;
        }

        public List<vmSelectableViewModel> GetLadevorschlagslisteKunden(vmFuellzetteldruck _vmFuellzetteldruck)
        {
            List<vmSelectableViewModel> kunden = new List<vmSelectableViewModel>();


            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"SELECT tt.Kto AS [Key], k.Matchcode AS Content
                                        FROM netObjektTourenplanungTagesTouren tt
	                                        JOIN netTour t ON t.Tour=tt.Tour AND t.Mandant=tt.Mandant
	                                        JOIN KHKKontokorrent k ON k.Kto=tt.Kto AND k.Mandant=tt.Mandant
                                        WHERE tt.Mandant=@Mandant
                                            " + (!_vmFuellzetteldruck.DatumVon.IsNullOrNotSet() ? @" AND tt.Datum >= @DatumVon" : null) + @"
                                            " + (!_vmFuellzetteldruck.DatumBis.IsNullOrNotSet() ? @" AND tt.Datum < @DatumBis" : null) + @"
                                            " + (_vmFuellzetteldruck.SelectedTouren?.Count > 0 ? " AND tt.Tour IN (" + string.Join(", ", _vmFuellzetteldruck.SelectedTouren.Select(x => x.Key.ToSQL())) + ")" : null) + @"
                                            " + (_vmFuellzetteldruck.SelectedMitarbeiter?.Count > 0 ? " AND t.MitarbeiterNummer IN (" + string.Join(", ", _vmFuellzetteldruck.SelectedMitarbeiter.Select(x => x.Key.ToSQL())) + ")" : null) + @"
                                        GROUP BY tt.Kto, k.Matchcode";

            cmd.AppendInParameter("DatumVon", typeof(DateTime), _vmFuellzetteldruck.DatumVon);
            cmd.AppendInParameter("DatumBis", typeof(DateTime), _vmFuellzetteldruck.DatumBis.HasValue ? _vmFuellzetteldruck.DatumBis.GetValueOrDefault().AddDays(1) : (DateTime?)null);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) kunden.Add(new vmSelectableViewModel(reader));
            }

            return kunden;
        }

        public List<MitarbeiterFZ> GetMitarbeiter(string _WhereClause = null, bool _MitTouren = false)
        {
            var mitarbeiter = new List<MitarbeiterFZ>();

            using (var reader = new SqlListReader<MitarbeiterFZ>(AppCore.Mandant.MainDevice.GenericConnection))
            {
                reader.Command.CommandText = @"SELECT m.Nummer, m.Matchcode 
                    FROM KHKMitarbeiter m
                    JOIN netMitarbeiterModulZuordnung mz ON mz.MitarbeiterNummer=m.Nummer AND mz.Mandant=m.Mandant
                    WHERE m.Aktiv=-1 AND m.Mandant=@Mandant" + (string.IsNullOrWhiteSpace(_WhereClause) ? null : " AND " + _WhereClause) + @"
                    AND mz.ModulID=@ModulID
                    ORDER BY m.Matchcode";

                reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                reader.Command.AppendInParameter("ModulID", typeof(string), ModuleGUID.zenlera.Vending.Tour.Guid.ToString());

                mitarbeiter = reader.GetList();
            }

            if (_MitTouren)
            {
                var cmd = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();

                cmd.CommandText = @"SELECT Tour, Bezeichnung, Rhythmus, Startzeitpunkt FROM netTour WHERE MitarbeiterNummer=@Mitarbeiter AND Aktiv=1 AND Mandant=@Mandant ORDER BY Tour";

                foreach (var mitarbeiterFZ in mitarbeiter)
                {
                    mitarbeiterFZ.Touren.Clear();

                    cmd.ClearParameters();
                    cmd.AppendInParameter("Mitarbeiter", typeof(string), mitarbeiterFZ.Nummer);
                    cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            mitarbeiterFZ.Touren.Add(new Tour(reader));

                        mitarbeiterFZ.Touren.Insert(0, Tour.AlleTouren);
                    }
                }
            }

            return mitarbeiter;
        }

        public List<string> GetObjektnummernOhneFuellzettel(string _Befueller, DateTime _Datum)
        {
            var objektnummern = new List<string>();

            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"SELECT ttt.Objektnummer
                FROM netObjektTourenplanungTagesTouren ttt
                    JOIN netTour tp ON tp.Tour=ttt.Tour AND tp.Mandant=ttt.Mandant
                WHERE tp.MitarbeiterNummer=@MitarbeiterNummer AND ttt.Datum=@Datum AND ttt.FuellzettelID IS NULL AND ttt.Mandant=@Mandant
                GROUP BY ttt.Objektnummer ORDER BY ttt.Objektnummer";

            cmd.AppendInParameter("MitarbeiterNummer", typeof(string), _Befueller);
            cmd.AppendInParameter("Datum", typeof(DateTime), _Datum.Date);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    objektnummern.Add(reader.GetString("Objektnummer"));
            }

            return objektnummern;
        }

        public List<string> GetObjektnummernFuellzettelErstellen(string _TourVon, string _TourBis, string _KundeVon, string _KundeBis, string _ObjektVon, string _ObjektBis, string _BefuellerVon, string _BefuellerBis)
        {
            var objektnummern = new List<string>();

            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"SELECT o.Objektnummer
                FROM netSMObjekte o
                WHERE o.Aktiv=-1 AND o.Mandant=@Mandant"
                + (!string.IsNullOrWhiteSpace(_KundeVon) ? " AND o.Kto >= @KundeVon" : null)
                + (!string.IsNullOrWhiteSpace(_KundeBis) ? " AND o.Kto <= @KundeBis" : null)
                + (!string.IsNullOrWhiteSpace(_ObjektVon) ? " AND o.Objektnummer >= @ObjektVon" : null)
                + (!string.IsNullOrWhiteSpace(_ObjektBis) ? " AND o.Objektnummer <= @ObjektBis" : null)
                + (!string.IsNullOrWhiteSpace(_BefuellerVon) ? " AND o.Befueller >= @BefuellerVon" : null)
                + (!string.IsNullOrWhiteSpace(_BefuellerBis) ? " AND o.Befueller <= @BefuellerBis" : null)
                + (!string.IsNullOrWhiteSpace(_TourVon) || !string.IsNullOrWhiteSpace(_TourBis)
                    ? " AND EXISTS (SELECT 1 FROM netObjektTourenplanungTagesTouren tt WHERE tt.Objektnummer=o.Objektnummer AND tt.Mandant=o.Mandant"
                        + (!string.IsNullOrWhiteSpace(_TourVon) ? " AND tt.Tour >= @TourVon" : null)
                        + (!string.IsNullOrWhiteSpace(_TourBis) ? " AND tt.Tour <= @TourBis" : null) + ")"
                    : null)
                + " ORDER BY o.Objektnummer";

            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            cmd.AppendInParameter("KundeVon", typeof(string), _KundeVon);
            cmd.AppendInParameter("KundeBis", typeof(string), _KundeBis);
            cmd.AppendInParameter("ObjektVon", typeof(string), _ObjektVon);
            cmd.AppendInParameter("ObjektBis", typeof(string), _ObjektBis);
            cmd.AppendInParameter("BefuellerVon", typeof(string), _BefuellerVon);
            cmd.AppendInParameter("BefuellerBis", typeof(string), _BefuellerBis);
            cmd.AppendInParameter("TourVon", typeof(string), _TourVon);
            cmd.AppendInParameter("TourBis", typeof(string), _TourBis);

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    objektnummern.Add(reader.GetString("Objektnummer"));
            }

            return objektnummern;
        }

        public int? InsertFuellzettel(FuellzettelKopf _Fuellzettel)
        {
            AppCore.Mandant.BeginTransaction();
            try
            {
                var cmd = AppCore.Mandant.CreateCommand();
                cmd.CommandText = @"INSERT INTO netObjektTourenplanungFuellzettel (Objektnummer, Mandant, Kennung, Kto, Adresse, Standort, Befueller, AngelegtVon, AngelegtAm, Herkunft)
                    VALUES (@Objektnummer, @Mandant, @Kennung, @Kto, @Adresse, @Standort, @Befueller, @AngelegtVon, GETDATE(), @Herkunft);
                    SELECT CAST(SCOPE_IDENTITY() AS int) AS ID";

                cmd.AppendInParameter("Objektnummer", typeof(string), _Fuellzettel.Automat.Objektnummer);
                cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                cmd.AppendInParameter("Kennung", typeof(string), _Fuellzettel.Automat.Kennung);
                cmd.AppendInParameter("Kto", typeof(string), _Fuellzettel.Automat.Kunde);
                cmd.AppendInParameter("Adresse", typeof(int), _Fuellzettel.Automat.Adresse);
                cmd.AppendInParameter("Standort", typeof(string), _Fuellzettel.Automat.Standort);
                cmd.AppendInParameter("Befueller", typeof(string), _Fuellzettel.Automat.Befueller);
                cmd.AppendInParameter("AngelegtVon", typeof(string), AppCore.Mandant.Benutzer.Name);
                cmd.AppendInParameter("Herkunft", typeof(string), _Fuellzettel.Herkunft);

                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                        _Fuellzettel.ID = reader.GetNullableInt32("ID");
                }

                cmd = AppCore.Mandant.CreateCommand();
                cmd.CommandText = @"INSERT INTO netObjektTourenplanungFuellzettelArtikel (FuellzettelID, Reihenfolge, ArtikelnummerElement, IstBehaelter, Bezeichnung, AnwahlBehaelter, Einzelpreis, Kapazitaet)
                    VALUES (@FuellzettelID, @Reihenfolge, @ArtikelnummerElement, @IstBehaelter, @Bezeichnung, @AnwahlBehaelter, @Einzelpreis, @Kapazitaet)";

                int reihenfolge = 1;
                foreach (var artikel in _Fuellzettel.Fuellartikel ?? new List<global::zenlera.Vending.Fuellzettel.Models.Fuellartikel>())
                {
                    cmd.ClearParameters();
                    cmd.AppendInParameter("FuellzettelID", typeof(int), _Fuellzettel.ID);
                    cmd.AppendInParameter("Reihenfolge", typeof(int), reihenfolge++);
                    cmd.AppendInParameter("ArtikelnummerElement", typeof(string), artikel.Artikelnummer);
                    cmd.AppendInParameter("IstBehaelter", typeof(bool), artikel.IstBehaelter.GetValueOrDefault(false));
                    cmd.AppendInParameter("Bezeichnung", typeof(string), artikel.Bezeichnung);
                    cmd.AppendInParameter("AnwahlBehaelter", typeof(string), artikel.AnwahlBehaelter);
                    cmd.AppendInParameter("Einzelpreis", typeof(decimal), artikel.Einzelpreis);
                    cmd.AppendInParameter("Kapazitaet", typeof(decimal), artikel.Kapazitaet);
                    cmd.ExecuteNonQuery();
                }

                AppCore.Mandant.CommitTransaction();
            }
            catch
            {
                AppCore.Mandant.RollbackTransaction();
                throw;
            }

            return _Fuellzettel.ID;
        }
    }
}
