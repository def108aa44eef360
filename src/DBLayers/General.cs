/*
 * Database access for the add-in, with no state of its own. Each method creates a command on the
 * current client held in AppCore.Mandant, binds its values as named parameters, runs the SQL and
 * maps the rows into strings, dictionaries, model objects or a stream. Most queries are limited to
 * the current client through a Mandant parameter taken from AppCore.Mandant.Id. The label methods
 * read and write netEtikett rows keyed by add-in, category, label name and client. ClearProtocol
 * and WriteProtocol work on tKHKProtokoll rows keyed by the connection ID and a protocol type.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Datensatzsuche.Models;
using zenlera.Vending.Datensatzsuche.ViewModels;
using zenlera.Vending.Models;
using zenlera.Vending.Pfanderfassung.Models;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace zenlera.Vending.DBLayers
{
	/// <summary>
	/// Every method reads AppCore.Mandant when it is called, so results follow whichever client and
	/// connection are active at that moment.
	/// </summary>
	public class General
	{
		/// <summary>
		/// Takes the time from the database server's clock through GETDATE(), not from the local
		/// machine. A SELECT without FROM always returns exactly one row, so the result of Read is
		/// not checked.
		/// </summary>
		public DateTime GetServerDateTime()
		{
			IGenericCommand _Command = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
			_Command.CommandText = $@"SELECT GETDATE()";

			using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
			{
				_Reader.Read();

				return _Reader.GetDateTime(0);
			}
		}

		/// <summary>
		/// Returns the Wert of the first row matching add-in, property and current client. Returns
		/// null when no row matches.
		/// </summary>
		public string GetNetGrundlagenWert(string _Addin, string _Eigenschaft)
		{
			IGenericCommand _Command = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
			_Command.CommandText = $@"SELECT TOP(1) Wert FROM netGrundlagen WHERE Addin=@Addin AND Eigenschaft=@Eigenschaft AND Mandant=@Mandant";

			_Command.AppendInParameter("Addin", typeof(string), _Addin);
			_Command.AppendInParameter("Eigenschaft", typeof(string), _Eigenschaft);
			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

			using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
			{
				if (_Reader.Read())
					return _Reader.GetString("Wert");
			}

			return null;
		}

		/// <summary>
		/// Loads every property of one add-in for the current client, keyed by Eigenschaft, with
		/// Wert kept as the raw object. No rows gives an empty dictionary. Two rows with the same
		/// Eigenschaft make Dictionary.Add throw an ArgumentException.
		/// </summary>
		public Dictionary<string, object> GetGrundlagen(string _AddIn)
		{
			Dictionary<string, object> _Grundlagen = new Dictionary<string, object>();

			IGenericCommand _Command = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
			_Command.CommandText = "SELECT Eigenschaft, Wert FROM netGrundlagen WHERE AddIn=@AddIn AND Mandant=@Mandant";
			_Command.AppendInParameter("AddIn", typeof(string), _AddIn);
			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

			using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
			{
				while (_Reader.Read())
					_Grundlagen.Add(_Reader.GetString("Eigenschaft"), _Reader.GetValue("Wert"));
			}

			return _Grundlagen;
		}

		public List<Adresse> GetAdressen(vmAdressensuche _vmAdressensuche)
		{
			List<Adresse> _Adressen = new List<Adresse>();

			IGenericCommand _Command = AppCore.Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.SqlString, "", false);

			string _AddWhere = "";
			if (!string.IsNullOrWhiteSpace(_vmAdressensuche.FilterText))
			{
                // Turns user wildcards into LIKE wildcards. Each * not preceded by a backslash
                // becomes %, and each \* then becomes a literal *. For example, "Mül*er" becomes
                // "Mül%er" before EnsureEndsWith("%") is applied.
                string _SuchText = Regex.Replace(_vmAdressensuche.FilterText, @"(?<!\\)" + Regex.Escape("*"), "%").Replace(@"\*", "*").EnsureEndsWith("%");

                // Only the Matchcode and Adresse filter kinds add a condition. For any other
                // FilterArt, _AddWhere stays empty, no search parameter is bound, and the filter
                // text has no effect.
                switch (_vmAdressensuche.FilterArt)
                {
                    case vmAdressensuche.FilterArten.Matchcode:
                        _AddWhere = " AND a.Matchcode LIKE @Matchcode";
                        _Command.AppendInParameter("Matchcode", typeof(string), _SuchText);
                        break;
                    case vmAdressensuche.FilterArten.Adresse:
                        _AddWhere = " AND a.Adresse LIKE @Adresse";
                        _Command.AppendInParameter("Adresse", typeof(string), _SuchText);
                        break;
                }
			}

			// Max500 adds TOP(500), and ZeigeNurAktiveAdressen keeps only rows with Aktiv=-1.
			// WhereClause is pasted into the SQL verbatim after the other conditions, so it must
			// be empty or begin with AND. The LEFT JOIN keeps addresses that have no matching
			// group, with Gruppe returned as null.
			_Command.CommandText = $@"SELECT {(_vmAdressensuche.Max500 ? " TOP(500)" : "")} a.Adresse, a.Matchcode, a.Name1, a.Name2, a.LieferStrasse, a.LieferOrt, a.LieferPLZ, a.LieferLand, g.Bezeichnung AS Gruppe
                                        FROM KHKAdressen a
                                            LEFT JOIN KHKGruppen g ON g.Gruppe=a.Gruppe AND g.Mandant=a.Mandant AND g.Typ=10
                                        WHERE a.Mandant=@Mandant
                                            {(_vmAdressensuche.ZeigeNurAktiveAdressen ? " AND a.Aktiv=-1" : "")}
                                            {_AddWhere}
                                            {_vmAdressensuche.WhereClause}
                                        ORDER BY a.Adresse";


			// The search parameter may already have been appended above. Parameters are matched by
			// name, so adding Mandant after setting the text is fine.
			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

			using (IGenericReader _Reader = _Command.ExecuteReader())
			{
				while (_Reader.Read())
					_Adressen.Add(new Adresse(_Reader));
			}

			return _Adressen;
		}

		/// <summary>
		/// Works like GetAdressen, but over customer accounts. The inner JOIN to KHKAdressen drops
		/// any account without a matching address row of the same client.
		/// </summary>
		public List<Kunde> GetKunden(vmKundensuche _vmKundensuche)
		{
			List<Kunde> _Kunden = new List<Kunde>();

			IGenericCommand _Command = AppCore.Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.SqlString, "", false);

			string _AddWhere = "";
			if (!string.IsNullOrWhiteSpace(_vmKundensuche.FilterText))
			{
                string _SuchText = Regex.Replace(_vmKundensuche.FilterText, @"(?<!\\)" + Regex.Escape("*"), "%").Replace(@"\*", "*").EnsureEndsWith("%");

                switch (_vmKundensuche.FilterArt)
				{
					case vmKundensuche.FilterArten.Matchcode:
						_AddWhere = " AND k.Matchcode LIKE @Matchcode";
						_Command.AppendInParameter("Matchcode", typeof(string), _SuchText);
						break;
					// The customer-number filter runs LIKE against the account column Kto.
					case vmKundensuche.FilterArten.Kundennummer:
						_AddWhere = " AND k.Kto LIKE @Kto";
						_Command.AppendInParameter("Kto", typeof(string), _SuchText);
						break;
				}
			}

			// The two active flags act independently: ZeigeNurAktiveKunden checks the account's
			// Aktiv and ZeigeNurAktiveAdressen checks the address's Aktiv. WhereClause is again
			// inserted verbatim and must start with AND if it is not empty.
			_Command.CommandText = $@"SELECT {(_vmKundensuche.Max500 ? " TOP(500)" : "")} k.Kto, k.Matchcode, a.Name1, a.Name2, a.LieferStrasse, a.LieferOrt, a.LieferPLZ, a.LieferLand, g.Bezeichnung AS Gruppe
                                        FROM KHKKontokorrent k
                                            JOIN KHKAdressen a ON a.Adresse=k.Adresse AND a.Mandant=k.Mandant
                                            LEFT JOIN KHKGruppen g ON g.Gruppe=k.Gruppe AND g.Mandant=k.Mandant AND g.Typ=11
                                        WHERE k.Mandant=@Mandant
                                            {(_vmKundensuche.ZeigeNurAktiveKunden ? " AND k.Aktiv=-1" : "")}
                                            {(_vmKundensuche.ZeigeNurAktiveAdressen ? " AND a.Aktiv=-1" : "")}
                                            {_AddWhere}
                                            {_vmKundensuche.WhereClause}
                                        ORDER BY k.Kto";

			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

			using (IGenericReader _Reader = _Command.ExecuteReader())
			{
				while (_Reader.Read())
					_Kunden.Add(new Kunde(_Reader));
			}

			return _Kunden;
		}

		/// <summary>
		/// Returns label names for one add-in and category in alphabetical order. Rows whose
		/// Etikett content is NULL are skipped.
		/// </summary>
		public List<string> GetEtikettenListe(string _AddIn, string _Kategorie)
		{
			List<string> _EtikettenNamen = new List<string>();

			IGenericCommand _Command = AppCore.Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.SqlString, "", false);

			_Command.CommandText = $@"SELECT EtikettName FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND Mandant=@Mandant AND Etikett IS NOT NULL ORDER BY EtikettName";

			_Command.AppendInParameter("AddIn", typeof(string), _AddIn);
			_Command.AppendInParameter("Kategorie", typeof(string), _Kategorie);
			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

			using (IGenericReader _Reader = _Command.ExecuteReader())
			{
				while (_Reader.Read())
					_EtikettenNamen.Add(_Reader.GetString("EtikettName"));
			}

			return _EtikettenNamen;
		}

		/// <summary>
		/// A null or zero type does nothing. Otherwise it removes every protocol row of this
		/// connection ID with that type.
		/// </summary>
		public void ClearProtocol(int? _Type)
		{
			if (_Type == null || _Type == 0)
				return;

			IGenericCommand _Command = AppCore.Mandant.CreateCommand(null, false);

			_Command.CommandText = $@"DELETE FROM tKHKProtokoll WHERE ConnID=@ConnID AND ProtokollTyp=@ProtokollTyp";

			_Command.AppendInParameter("ConnID", typeof(int), AppCore.ConnID);
			_Command.AppendInParameter("ProtokollTyp", typeof(int), _Type);

			_Command.ExecuteNonQuery();
		}

		/// <summary>
		/// Inserts one protocol row. Nothing is written when the type is null or 0, or when there
		/// are no parameters.
		/// </summary>
		public void WriteProtocol(int? _Type, CommandParameterList _Parameters)
		{
			if (_Parameters == null || _Parameters.Count == 0 || _Type == null || _Type == 0)
				return;

			IGenericCommand _Command = AppCore.Mandant.CreateCommand(null, false);

			// The column list comes from the parameter names, so each name must be a column of
			// tKHKProtokoll. For example, parameters A and B give INSERT INTO
			// tKHKProtokoll(ConnID, ProtokollTyp, Datum1, A, B) VALUES (@ConnID, @ProtokollTyp,
			// GETDATE(), @A, @B).
			string _SQL = $@"INSERT INTO tKHKProtokoll(ConnID, ProtokollTyp, Datum1, {string.Join(", ", _Parameters.Select(x => x.Name))}) VALUES (@ConnID, @ProtokollTyp, GETDATE(), {string.Join(", ", _Parameters.Select(x => "@" + x.Name))})";

			_Command.Prepare(_SQL, _Parameters);
			// ConnID and ProtokollTyp are not in the caller's list. They are appended here to
			// match the fixed part of the statement.
			_Command.AppendInParameter("ConnID", typeof(int), AppCore.ConnID);
			_Command.AppendInParameter("ProtokollTyp", typeof(int), _Type);

			_Command.ExecuteNonQuery();
		}

		/// <summary>
		/// Returns tours with Aktiv=1 for the current client. Unlike the search methods,
		/// _WhereClause must not start with AND, because " AND " is added in front of it here. A
		/// blank value adds no condition.
		/// </summary>
		public List<Tour> GetTouren(string _WhereClause = null)
		{
			List<Tour> _Touren = new List<Tour>();

			using (SqlListReader<Tour> _Reader = new SqlListReader<Tour>(AppCore.Mandant.MainDevice.GenericConnection, null))
			{
				// The ORDER BY gives a natural sort. "10" is fully numeric and sorts by 10. For
				// "3B", the first non-digit is at position 2, so it sorts by 3 and then by "B".
				// For "A1", the first non-digit is at position 1, so the ELSE constant puts it
				// after the numbered tours, then ordered by its full text. The result is "3B",
				// "10", "A1".
				_Reader.Command.CommandText = $@"SELECT t.Tour, t.Monate, t.Rhythmus, t.Startzeitpunkt, t.MitarbeiterNummer AS Mitarbeiter, t.Bezeichnung
                        FROM netTour t
                        WHERE t.Mandant=@Mandant AND t.Aktiv=1 {(string.IsNullOrWhiteSpace(_WhereClause) ? null : " AND " + _WhereClause)}
                        ORDER BY
	                        CASE WHEN ISNUMERIC(t.Tour) = 1 THEN
		                        CAST(t.Tour as int)
		                        WHEN PATINDEX('%[^0-9]%', t.Tour) > 1 THEN
			                        CAST(LEFT(t.Tour, PATINDEX('%[^0-9]%', t.Tour) - 1) as int)
		                        ELSE
			                        2147483648
		                        END,
	                        CASE WHEN ISNUMERIC(t.Tour) = 1 THEN
		                        NULL
		                        WHEN PATINDEX('%[^0-9]%', t.Tour) > 1 THEN
			                        SUBSTRING(t.Tour, PATINDEX('%[^0-9]%', t.Tour), 50)
		                        ELSE
			                        t.Tour
		                        END";

				_Reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

				_Touren = _Reader.GetList();
			}

			return _Touren;
		}

		/// <summary>
		/// Computes a hash of the stored label inside SQL, so no label content is transferred.
		/// CONVERT style 2 renders the binary hash as hex text without a 0x prefix. A null result
		/// can mean no matching row, a NULL Etikett, or an error that was already shown to the
		/// user.
		/// </summary>
		public string GetLabelHash(string _AddIn, string _Kategorie, string _LabelName)
		{
			try
			{
				string _LabelHash = null;

				IGenericCommand _Command = AppCore.Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.SqlString, "", false);

				_Command.CommandText = @"SELECT CONVERT(NVARCHAR(32), sys.fn_repl_hash_binary(CAST(Etikett AS varbinary(MAX))), 2) AS EtikettHash FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName AND Mandant=@Mandant";

				_Command.AppendInParameter("AddIn", typeof(string), _AddIn);
				_Command.AppendInParameter("EtikettName", typeof(string), _LabelName);
				_Command.AppendInParameter("Kategorie", typeof(string), _Kategorie);
				_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

				using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
				{
					if (_Reader.Read())
					{
						_LabelHash = _Reader.GetString("EtikettHash");
					}
				}

				return _LabelHash;
			}
			catch(Exception _Ex)
			{
				// Errors are shown in a message box rather than thrown, so the caller only ever
				// sees null.
				ExMessageBox.Show(_Ex, "zenlera.Etikettierung.Core.DBLayer::GetLabelHash", null);
			}

			return null;
		}

		/// <summary>
		/// Returns the stored label bytes as a new MemoryStream that the caller owns. It returns
		/// null when there is no row, when the content is NULL, or after an error has been shown in
		/// a message box.
		/// </summary>
		public MemoryStream GetLabel(string _AddIn, string _Kategorie, string _LabelName)
		{
			try
			{
				byte[] _Label = null;

				IGenericCommand _Command = AppCore.Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.SqlString, "", false);

				_Command.CommandText = $@"SELECT Etikett FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName AND Mandant=@Mandant";

				_Command.AppendInParameter("AddIn", typeof(string), _AddIn);
				_Command.AppendInParameter("EtikettName", typeof(string), _LabelName);
				_Command.AppendInParameter("Kategorie", typeof(string), _Kategorie);
				_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

				using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
				{
					if (_Reader.Read())
					{
						_Label = _Reader.GetBytes("Etikett");
					}
				}

				if (_Label == null)
					return null;

				MemoryStream _Stream = new MemoryStream();
				if (_Label != null)
					_Stream.Write(_Label, 0, _Label.Length);
				// Rewinds after writing so the caller reads from the first byte.
				_Stream.Seek(0, SeekOrigin.Begin);
				return _Stream;
			}
			catch (Exception _Ex)
			{
				ExMessageBox.Show(_Ex, "zenlera.Etikettierung.Core.DBLayer::GetLabel", null);
			}
			return null;
		}

		/// <summary>
		/// Unlike GetLabel, this method has no try/catch, so database errors reach the caller. The
		/// LLLabelPrinter is built while the reader is still open and positioned on the row. Its
		/// columns are selected in the order Etikett, Drucker, ProjektTyp, which matters under
		/// sequential access.
		/// </summary>
		public LLLabelPrinter GetLabelPrinter(string _AddIn, string _Kategorie, string _LabelName)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand(null, false);

			_Command.CommandText = $@"SELECT Etikett, Drucker, ProjektTyp FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName AND Mandant=@Mandant";

			_Command.AppendInParameter("AddIn", typeof(string), _AddIn);
			_Command.AppendInParameter("EtikettName", typeof(string), _LabelName);
			_Command.AppendInParameter("Kategorie", typeof(string), _Kategorie);
			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

			using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
			{
				if (_Reader.Read())
				{
					return new LLLabelPrinter(_AddIn, _Kategorie, _LabelName, _Reader);
				}
			}

			return null;
		}

		/// <summary>
		/// Replaces the label row by deleting and then inserting it, inside one transaction on the
		/// current client. A missing row is simply created. Label and Printer must not be null,
		/// because both are read into byte arrays. The method returns true or throws, never false.
		/// </summary>
		public bool SaveLabelPrinter(LLLabelPrinter _LLReportPrinter)
		{
			AppCore.Mandant.BeginTransaction();
			try
			{
				IGenericCommand _Command = AppCore.Mandant.CreateCommand(null, false);
				_Command.CommandText = $@"DELETE FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName AND Mandant=@Mandant";
				_Command.AppendInParameter("AddIn", typeof(string), _LLReportPrinter.AddIn);
				_Command.AppendInParameter("EtikettName", typeof(string), _LLReportPrinter.Name);
				_Command.AppendInParameter("Kategorie", typeof(string), _LLReportPrinter.Category);
				_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

				// The delete removes any earlier row with the same key, so the insert below cannot
				// collide with it.
				_Command.ExecuteNonQuery();

				_LLReportPrinter.Label.Seek(0, SeekOrigin.Begin);
				_LLReportPrinter.Printer.Seek(0, SeekOrigin.Begin);

				// A fresh command is created for the insert so the delete's parameters are not
				// carried over.
				_Command = AppCore.Mandant.CreateCommand(null, false);
				_Command.CommandText = $@"INSERT INTO netEtikett (AddIn, Kategorie, EtikettName, Mandant, Etikett, Drucker, ProjektTyp) VALUES  (@AddIn, @Kategorie, @EtikettName, @Mandant, @Etikett, @Drucker, @ProjektTyp)";
				_Command.AppendInParameter("AddIn", typeof(string), _LLReportPrinter.AddIn);
				_Command.AppendInParameter("EtikettName", typeof(string), _LLReportPrinter.Name);
				_Command.AppendInParameter("Kategorie", typeof(string), _LLReportPrinter.Category);
				_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
				_Command.AppendInParameter("Etikett", typeof(byte[]), _LLReportPrinter.Label.ToArray());
				_Command.AppendInParameter("Drucker", typeof(byte[]), _LLReportPrinter.Printer.ToArray());
				_Command.AppendInParameter("ProjektTyp", typeof(int), _LLReportPrinter.ProjectType);

				_Command.ExecuteNonQuery();

				// The commit happens only after both statements succeed, so the old label is never
				// lost without its replacement.
				AppCore.Mandant.CommitTransaction();

				return true;
			}
			catch
			{
				// Any failure, including a null stream, undoes the delete and rethrows the
				// original exception to the caller.
				AppCore.Mandant.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Reads the MittlererEK of one article variant identified by article number and
		/// AuspraegungID. Returns null when the variant does not exist.
		/// </summary>
		public decimal? GetArtikelMEK(string _Artikelnummer, int _AuspraegungID)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand(null, false);

			_Command.CommandText = @"SELECT TOP(1) MittlererEK FROM KHKArtikelVarianten WHERE Artikelnummer=@Artikelnummer AND Mandant=@Mandant AND AuspraegungID=@AuspraegungID";

			_Command.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
			_Command.AppendInParameter("AuspraegungID", typeof(int), _AuspraegungID);

			using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
			{
				if (_Reader.Read())
					return _Reader.GetDecimal("MittlererEK");
			}

			return null;
		}

		/// <summary>
		/// Lists the deposit articles linked to a sales article, with their calculation type and
		/// the unit and conversion fields from KHKArtikel. The inner JOIN drops links whose deposit
		/// article number has no KHKArtikel row of the same client.
		/// </summary>
		public List<PfandartikelVerkauf> GetPfandartikelVerkauf(string _Artikelnummer)
		{
			using (SqlListReader<PfandartikelVerkauf> _Reader = new SqlListReader<PfandartikelVerkauf>(AppCore.Mandant.MainDevice.GenericConnection, null))
			{
				_Reader.Command.CommandText = @"
                    SELECT pav.PfandArtikelnummer, pav.Berechnungsart,
	                    a.Matchcode, a.Basismengeneinheit, a.Verkaufsmengeneinheit, a.VerpackungseinheitVK, a.UmrechnungsfaktorVK, a.UmrechnungsfaktorVPVK
                    FROM netPfandArtikelVerkauf pav
	                    JOIN KHKArtikel a ON a.Artikelnummer=pav.PfandArtikelnummer AND a.Mandant=pav.Mandant
                    WHERE pav.Artikelnummer=@Artikelnummer AND pav.Mandant=@Mandant
                    ORDER BY a.Artikelnummer
                    ";

				_Reader.Command.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
				_Reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

				return _Reader.GetList();
			}
		}

		/// <summary>
		/// Offers every article of the current client whose USER_Pfandartikel equals -1, ordered by
		/// article number.
		/// </summary>
		public List<PfandartikelAuswahlItem> GetPfandartikelAuswahlItems()
		{
			using (SqlListReader<PfandartikelAuswahlItem> _Reader = new SqlListReader<PfandartikelAuswahlItem>(AppCore.Mandant.MainDevice.GenericConnection, null))
			{
				_Reader.Command.CommandText = @"
                    SELECT 
	                    a.Artikelnummer, a.Matchcode, a.Bezeichnung1, a.Bezeichnung2, a.Basismengeneinheit
                    FROM KHKArtikel a
                    WHERE a.USER_Pfandartikel=-1 AND a.Mandant=@Mandant
                    ORDER BY a.Artikelnummer
                    ";

				_Reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

				return _Reader.GetList();
			}
		}

		/// <summary>
		/// A blank account number returns null without touching the database. An unknown account
		/// also returns null.
		/// </summary>
		public string GetKundeMatchcode(string _Kto)
		{
			if (string.IsNullOrWhiteSpace(_Kto))
				return null;

			IGenericCommand _Command = AppCore.Mandant.CreateCommand(null, false);

			_Command.CommandText = "SELECT Matchcode FROM KHKKontokorrent WHERE Kto=@Kto AND Mandant=@Mandant";

			_Command.AppendInParameter("Kto", typeof(string), _Kto);
			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

			using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
			{
				if (_Reader.Read())
					return _Reader.GetString("Matchcode");
			}

			return null;
		}

		/// <summary>
		/// Null and 0 are treated as no address and return null without a query.
		/// </summary>
		public string GetAdresseMatchcode(int? _Adresse)
		{
			if (_Adresse == null || _Adresse == 0)
				return null;

			IGenericCommand _Command = AppCore.Mandant.CreateCommand(null, false);

			_Command.CommandText = "SELECT Matchcode FROM KHKAdressen WHERE Adresse=@Adresse AND Mandant=@Mandant";

			_Command.AppendInParameter("Adresse", typeof(int), _Adresse);
			_Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

			using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
			{
				if (_Reader.Read())
					return _Reader.GetString("Matchcode");
			}

			return null;
		}

		/// <summary>
		/// Returns active employees assigned to the given module for the current client, ordered by
		/// Matchcode. The module ID is bound as text via Guid.ToString(), in the hyphenated "D"
		/// format.
		/// </summary>
		public List<Mitarbeiter> GetMitarbeiter(Guid _ModulID)
		{
			List<Mitarbeiter> _Mitarbeiter = new List<Mitarbeiter>();
			using (SqlListReader<Mitarbeiter> _Reader = new SqlListReader<Mitarbeiter>(AppCore.Mandant.MainDevice.GenericConnection, null))
			{
				_Reader.Command.CommandText = $@"SELECT m.Nummer, m.Matchcode, m.Gruppe, m.UserName, m.ExterneNummer, m.Aktiv
                                                    FROM KHKMitarbeiter m
                                                        JOIN netMitarbeiterModulZuordnung mz ON mz.MitarbeiterNummer=m.Nummer AND mz.Mandant=m.Mandant
                                                    WHERE m.Aktiv=-1 AND m.Mandant=@Mandant AND mz.ModulID=@ModulID
                                                    ORDER BY m.Matchcode";

				_Reader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
				_Reader.Command.AppendInParameter("ModulID", typeof(string), _ModulID.ToString());

				_Mitarbeiter = _Reader.GetList();
			}

			return _Mitarbeiter;
		}

		/// <summary>
		/// Returns pairs of login name and display text "UserName | Description", ordered by
		/// description and not limited to a client. The [_] in the LIKE pattern matches a literal
		/// underscore, so only names ending exactly in _DEFAULTUSER are excluded.
		/// </summary>
		public List<Tuple<string, string>> GetSageBenutzer()
		{
			List<Tuple<string, string>> _Loginliste = new List<Tuple<string, string>>();

			IGenericCommand _Command = AppCore.Mandant.CreateCommand(null, false);
			_Command.CommandText = $@"SELECT UserName, UserName + ' | ' + Description FROM USysSecurityUser WHERE UserName NOT LIKE '%[_]DEFAULTUSER' ORDER BY Description";

			using (IGenericReader _Reader = _Command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
			{
				while (_Reader.Read())
					_Loginliste.Add(new Tuple<string, string>(_Reader.GetString(0), _Reader.GetString(1)));
			}

			return _Loginliste;
		}
	}
}
