/*
 * Reads and writes service orders attached to sales documents. It covers the order header in
 * netSMVKBelegeZusatzdaten, the assigned staff, the order's objects (detail rows), their
 * checklists and checklist positions, and the status log and history rows; it also fills e-mail
 * templates from the same tables. Most queries filter by AppCore.Mandant.Id, and child rows are
 * found through their parent's ID. SaveServiceauftrag is the write entry point: inside one
 * transaction it stores the document and the header, then staff, status, objects, checklists and
 * positions in that order, because each child insert needs the ID its parent got just before. The
 * ItemsAdded and ItemsRemoved lists on the collections decide which rows are inserted or deleted.
 */
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Automatenstamm.ViewModels;
using zenlera.Vending.Core;
using zenlera.Vending.Schnittstellen.Models;
using zenlera.Vending.Servicemanagement;
using zenlera.Vending.Servicemanagement.Models;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace zenlera.Vending.DBLayers
{
	/// <summary>
	/// Holds no fields; every method creates its own command on the current client's connection, so
	/// instances carry no state between calls.
	/// </summary>
	public class Service
	{
		/// <summary>
		/// Returns the client's templates of the given type, sorted by Bezeichnung, or an empty
		/// list. The enum is sent as Int16, so its numeric value is compared with the Typ column.
		/// </summary>
		public List<EmailTemplate> GetEmailVorlagen(EmailTemplate.TemplateType _VorlageTyp)
		{
			List<EmailTemplate> _Liste = new List<EmailTemplate>();
			using (SqlListReader<EmailTemplate> reader = new SqlListReader<EmailTemplate>(AppCore.Mandant.MainDevice.GenericConnection))
			{
				reader.Command.CommandText = "SELECT ID, Bezeichnung, Betreff, Kopftext, AutomatText, Fusstext, Typ FROM netSMEmailVorlage WHERE Mandant=@Mandant AND Typ=@Typ ORDER BY Bezeichnung";
				reader.Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
				reader.Command.AppendInParameter("Typ", typeof(Int16), _VorlageTyp);
				_Liste = reader.GetList();
			}

			return _Liste;
		}

		/// <summary>
		/// Lists the objects on an order that have a non-empty Objektnummer and at least one
		/// counter in netSMObjekteZaehler, in the order's Sortierung. The left join leaves
		/// WKVVerlaufID null for objects that have no history row for this BelID yet.
		/// </summary>
		public List<vmZaehlerstandserfassung> GetAbschlussAuftragAutomaten(int _BelID)
		{
			List<vmZaehlerstandserfassung> _Liste = new List<vmZaehlerstandserfassung>();
			using (SqlListReader<vmZaehlerstandserfassung> reader = new SqlListReader<vmZaehlerstandserfassung>(AppCore.Mandant.MainDevice.GenericConnection))
			{
				reader.Command.CommandText = @"SELECT zd.Objektnummer, wkv.ID AS WKVVerlaufID
												FROM netSMVKBelegeZusatzdaten z
													JOIN netSMVKBelegeZusatzdatenDetails zd ON zd.BelZusatzID=z.ID
													LEFT JOIN netSMObjekteWKVVerlauf wkv ON wkv.Objektnummer=zd.Objektnummer AND wkv.BelID=z.BelID AND wkv.Mandant=z.Mandant
												WHERE z.BelID=@BelID AND z.Mandant=@Mandant AND LEN(zd.Objektnummer) > 0 AND EXISTS (SELECT 1 FROM netSMObjekteZaehler WHERE Objektnummer=zd.Objektnummer AND Mandant=z.Mandant)
												ORDER BY zd.Sortierung";
				reader.Command.AppendInParameter("BelID", typeof(Int32), _BelID);
				reader.Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
				_Liste = reader.GetList();
			}

			return _Liste;
		}

		/// <summary>
		/// Builds a DataSet with three tables from the order checklist views (header, positions,
		/// document positions), each filtered by BelID and client. Both child tables are linked to
		/// the header through BelID.
		/// </summary>
		public DataSet GetDataTableChecklisteAuftrag(int _BelID)
		{
			// Each of the three blocks makes a new command and adapter; they differ only in the
			// view and the column check. The views are read with *, so the available columns come
			// from the view definitions.
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "SELECT * FROM vw_netSMChecklisteAuftragKopf WHERE BelID=@BelID AND Mandant=@Mandant";
			_Command.AppendInParameter("BelID", typeof(Int32), _BelID);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);

			GenericRowSet _RowSet = new GenericRowSet();
			GenericRowSetAdapter _Adapter = new GenericRowSetAdapter(AppCore.Mandant.MainDevice);
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(_RowSet);

			// Stops with a readable message before Relations.Add would fail on a missing column;
			// the header must supply both BelID and ChecklistenKuerzel.
			if (!_RowSet.Columns.Contains("BelID") || !_RowSet.Columns.Contains("ChecklistenKuerzel")) throw new Exception("Die Spalten \"BelID\" oder \"ChecklistenKuerzel\" fehlen in der View \"vw_netSMChecklisteAuftragKopf\" und werden für die Beziehung benötigt");

			DataSet _DataSet = new DataSet();
			_DataSet.AddGenericRowSetAsTable(_RowSet, "ChecklisteAuftragKopf");

			// Position
			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "SELECT * FROM vw_netSMChecklisteAuftragPos WHERE BelID=@BelID AND Mandant=@Mandant";
			_Command.AppendInParameter("BelID", typeof(Int32), _BelID);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);

			_RowSet = new GenericRowSet();
			_Adapter = new GenericRowSetAdapter(AppCore.Mandant.MainDevice);
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(_RowSet);

			if (!_RowSet.Columns.Contains("BelID")) throw new Exception("Die Spalte \"BelID\" fehlt in der View \"vw_netSMChecklisteAuftragPos\" und wird für die Beziehung benötigt");

			_DataSet.AddGenericRowSetAsTable(_RowSet, "ChecklisteAuftragPos");
			// Relations.Add with two columns also creates a unique constraint on the header's
			// BelID and a foreign key on the child, so the header view may return only one row for
			// the BelID, and every position row needs a matching header row.
			_DataSet.Relations.Add("ChecklisteAuftragKopfPos", _DataSet.Tables["ChecklisteAuftragKopf"].Columns["BelID"], _DataSet.Tables["ChecklisteAuftragPos"].Columns["BelID"]);

			// Belegposition
			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "SELECT * FROM vw_netSMChecklisteAuftragBelPos WHERE BelID=@BelID AND Mandant=@Mandant";
			_Command.AppendInParameter("BelID", typeof(Int32), _BelID);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);

			_RowSet = new GenericRowSet();
			_Adapter = new GenericRowSetAdapter(AppCore.Mandant.MainDevice);
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(_RowSet);

			if (!_RowSet.Columns.Contains("BelID")) throw new Exception("Die Spalte \"BelID\" fehlt in der View \"vw_netSMChecklisteAuftragBelPos\" und wird für die Beziehung benötigt");

			_DataSet.AddGenericRowSetAsTable(_RowSet, "ChecklisteAuftragBelPos");
			// The document positions get their own relation from the same header column, so a
			// header row exposes both kinds of child rows.
			_DataSet.Relations.Add("ChecklisteAuftragKopfBelPos", _DataSet.Tables["ChecklisteAuftragKopf"].Columns["BelID"], _DataSet.Tables["ChecklisteAuftragBelPos"].Columns["BelID"]);

			return _DataSet;
		}

		public DataSet GetDataTableCheckliste(string _Kuerzel)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "SELECT * FROM vw_netSMChecklisteKopf WHERE Kuerzel=@Kuerzel AND Mandant=@Mandant";
			_Command.AppendInParameter("Kuerzel", typeof(string), _Kuerzel);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);

			GenericRowSet _RowSet = new GenericRowSet();
			GenericRowSetAdapter _Adapter = new GenericRowSetAdapter(AppCore.Mandant.MainDevice);
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(_RowSet);

			// The relation below needs this column; without the check the error would come from
			// Relations.Add with a less clear message.
			if (!_RowSet.Columns.Contains("Kuerzel")) throw new Exception("Die Spalte \"Kuerzel\" fehlt in der View \"vw_netSMChecklisteKopf\" und wird für die Beziehung benötigt");

			DataSet _DataSet = new DataSet();
			_DataSet.AddGenericRowSetAsTable(_RowSet, "ChecklisteKopf");

			// Position
			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "SELECT * FROM vw_netSMChecklistePos WHERE KuerzelKopf=@Kuerzel AND Mandant=@Mandant";
			_Command.AppendInParameter("Kuerzel", typeof(string), _Kuerzel);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);

			_RowSet = new GenericRowSet();
			_Adapter = new GenericRowSetAdapter(AppCore.Mandant.MainDevice);
			_Adapter.SelectCommand = _Command;
			_Adapter.Fill(_RowSet);

			if (!_RowSet.Columns.Contains("KuerzelKopf")) throw new Exception("Die Spalte \"KuerzelKopf\" fehlt in der View \"vw_netSMChecklistePos\" und wird für die Beziehung benötigt");

			_DataSet.AddGenericRowSetAsTable(_RowSet, "ChecklistePos");
			_DataSet.Relations.Add("ChecklisteKopfPos", _DataSet.Tables["ChecklisteKopf"].Columns["Kuerzel"], _DataSet.Tables["ChecklistePos"].Columns["KuerzelKopf"]);

			return _DataSet;
		}

		/// <summary>
		/// Builds an optional WHERE clause from the two flags. For example, (true, null) gives
		/// "WHERE IstInitial=1", (null, false) gives "WHERE IstEnde=0", (true, false) gives "WHERE
		/// IstInitial=1 AND IstEnde=0", and both null return every status. The table is not
		/// filtered by client.
		/// </summary>
		internal List<Status> GetStatusList(bool? _IstInitial = null, bool? _IstEnde = null)
		{
			string _Where = null;
			if (_IstInitial != null) _Where = string.Format("IstInitial={0}", _IstInitial == true ? 1 : 0);
			// When _Where is still null, C# string concatenation treats the null as empty, so only
			// the IstEnde condition remains.
			if (_IstEnde != null) _Where += (_Where != null ? " AND " : null) + string.Format("IstEnde={0}", _IstEnde == true ? 1 : 0);
			SqlListReader<Status> _Liste = new SqlListReader<Status>(AppCore.Mandant.MainDevice.GenericConnection);
			// Only the literals 0 and 1 enter the SQL text, so nothing from the caller is placed
			// in it as text.
			_Liste.Command.CommandText = String.Format(@"SELECT ID, Bezeichnung, IstInitial, IstEnde 
															FROM netSMStatus 
															{0} {1} 
															ORDER BY ID", _Where != null ? "WHERE " : null, _Where);
			return _Liste.GetList();
		}

		/// <summary>
		/// Null, zero or negative IDs return without a database call. The print time comes from the
		/// database server clock (GETDATE) and the user from the current client login.
		/// </summary>
		public void SetChecklisteDruckdatum(int? _ChecklisteID)
		{
			if ((_ChecklisteID ?? 0) <= 0) return;
			IGenericCommand cmd = AppCore.Mandant.CreateCommand();
			cmd.CommandText = "UPDATE netSMVKBelegeCheckliste SET GedrucktAm=GETDATE(), GedrucktVon=@GedrucktVon WHERE ID=@ID";
			cmd.AppendInParameter("ID", typeof(Int32), _ChecklisteID);
			cmd.AppendInParameter("GedrucktVon", typeof(String), AppCore.Mandant.Benutzer.Name);
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Applies the same print stamp to every checklist of every object on the order. The
		/// checklists are found through their detail row and the header that matches BelID and
		/// client.
		/// </summary>
		public void SetBelegChecklistenDruckdatum(int? _BelID)
		{
			if ((_BelID ?? 0) <= 0) return;
			IGenericCommand cmd = AppCore.Mandant.CreateCommand();
			cmd.CommandText = @"UPDATE c SET GedrucktAm=GETDATE(), GedrucktVon=@GedrucktVon
									FROM netSMVKBelegeCheckliste c
										JOIN netSMVKBelegeZusatzdatenDetails zd ON zd.ID=c.DetailsID
										JOIN netSMVKBelegeZusatzdaten z ON z.ID=zd.BelZusatzID
									WHERE z.BelID=@BelID AND z.Mandant=@Mandant";
			cmd.AppendInParameter("BelID", typeof(Int32), _BelID);
			cmd.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			cmd.AppendInParameter("GedrucktVon", typeof(String), AppCore.Mandant.Benutzer.Name);
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Reads one history row by ID together with its counter reading and counter. The nested
		/// join links the reading to the counter first and then left-joins the pair, so a history
		/// row without a reading still returns with Objektnummer and null counter fields.
		/// </summary>
		public Zaehler GetWKVVerlaufZaehler(int _WKVVerlaufID)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT v.Objektnummer, v.ZaehlerstandID, zs.ZaehlerID, z.Bezeichnung1, z.Intervall, z.IntervallTyp, 
											zs.Stand, zs.Bemerkung, zs.Datum, zs.ZaehlerVersion, z.NKS
										FROM netSMObjekteWKVVerlauf v
											LEFT JOIN netSMObjekteZaehlerStaende zs
											JOIN netSMZaehler z ON z.ZaehlerID=zs.ZaehlerID
												 ON zs.ID=v.ZaehlerstandID
										WHERE v.ID=@ID";
			_Command.AppendInParameter("ID", typeof(Int32), _WKVVerlaufID);
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				// Returns null only when no history row has this ID.
				if (reader.Read()) return new Zaehler(reader);
			}

			return null;
		}

		/// <summary>
		/// Wraps the document in a new order object and fills the header fields from the database.
		/// Throws when the document has no BelID yet or no header row exists for it.
		/// </summary>
		public Serviceauftrag GetServiceauftrag(Beleg _Beleg)
		{
			Serviceauftrag _Serviceauftrag = new Serviceauftrag(_Beleg);
			LoadServiceauftrag(_Serviceauftrag);
			return _Serviceauftrag;
		}

		/// <summary>
		/// Does nothing for a missing order or document. Handle is used as the BelID, and 0 means
		/// the document has not been stored.
		/// </summary>
		internal void LoadServiceauftrag(Serviceauftrag _Serviceauftrag)
		{
			if (_Serviceauftrag?.Beleg == null) return;
			if (_Serviceauftrag.Beleg.Handle == 0) throw new Exception("Beleg hat keine BelID");
			LoadServiceauftrag(_Serviceauftrag, _Serviceauftrag.Beleg.Handle);
		}

		/// <summary>
		/// Loads the header row for BelID and client into the order. The two sub-selects must
		/// return at most one row each. For BearbeiterNummer this holds because
		/// SaveServiceauftragMitarbeiter clears every Bearbeiter flag before setting one. When no
		/// staff member is flagged or no sync row exists, BearbeiterNummer or MDESyncStatus is
		/// null.
		/// </summary>
		internal void LoadServiceauftrag(Serviceauftrag _Serviceauftrag, int _BelID)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT z.ID, z.BelID, z.StatusID, z.EinsatzzeitVon, z.EinsatzzeitBis, z.AnsprechpartnerVorOrt, z.AnsprechpartnerVorOrtTelefon, z.AnsprechpartnerVorOrtEmail, z.AnsprechpartnerVorOrtBemerkung,
											z.Anfahrtsinfos, z.Prioritaet, z.Zeitraum, z.AngelegtAm, z.ServiceArt, z.AusfallStart, z.AusfallEnde, z.AusfallSchwere, z.Leistung, z.PlatzIDTechnikerlager, z.Berechnen, z.BerechnenText, 
											z.MDEUebertragenAm, z.MDEUebertragenVon, z.MDEUebertragenGeraet, z.MDEInitialBeleg, z.MDETransactionID, z.FotoPfad, z.FotoAngelegtAm, z.AuftragsAbschluss, z.AuswahlObjektnummer,
											z.AbgeschlossenAm, z.AbgeschlossenVon, z.AbgeschlossenBemerkung, z.AbgeschlossenMitZaehler,
											(SELECT MitarbeiterNummer FROM netSMBelegeMitarbeiter WHERE BelID=z.BelID AND Mandant=z.Mandant AND Bearbeiter=1) AS BearbeiterNummer,
											(SELECT SyncStatus FROM netSMVKBelegeSync WHERE BelID=z.BelID AND Mandant=z.Mandant) AS MDESyncStatus
										FROM netSMVKBelegeZusatzdaten z
										WHERE z.BelID=@BelID AND z.Mandant=@Mandant";
			_Command.AppendInParameter("BelID", typeof(Int32), _BelID);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				if (reader.Read()) _Serviceauftrag.Load(reader);
				else throw new Exception(String.Format("Serviceauftrag mit der BelID {0} wurde nicht gefunden", _BelID));
			}
		}

		/// <summary>
		/// Stores the whole order. Checks run first, then the document, the header, staff, status,
		/// MDE release, objects with their checklists and the TomTom handover. All of it runs in
		/// one transaction, and any exception rolls it back and is rethrown to the caller.
		/// </summary>
		public void SaveServiceauftrag(Serviceauftrag _Serviceauftrag, bool _BelegSpeichern)
		{
			if (_Serviceauftrag == null) throw new ArgumentNullException("_Serviceauftrag");
			// An order without staff cannot keep a Bearbeiter. These checks run before
			// BeginTransaction, so a failure here leaves nothing to roll back.
			if (_Serviceauftrag.Mitarbeiter.Count == 0) _Serviceauftrag.Bearbeiter = null;
			if (_Serviceauftrag.Bearbeiter != null && !_Serviceauftrag.Mitarbeiter.ContainsValue(_Serviceauftrag.Bearbeiter)) throw new Exception("Der Bearbeiter ist nicht in der Mitarbeiterliste enthalten");
			try
			{
				AppCore.Mandant.BeginTransaction();

				if (_BelegSpeichern && _Serviceauftrag.Beleg != null)
				{
					// Renumbers, recalculates and validates the document before saving it.
					// Validation errors are combined into one exception message, which triggers
					// the rollback below.
					_Serviceauftrag.Beleg.Renumber();
					_Serviceauftrag.Beleg.Calculate(true);
					_Serviceauftrag.Beleg.Validate(true);
					if (_Serviceauftrag.Beleg.Errors.Count > 0) throw new Exception(_Serviceauftrag.Beleg.Errors.GetDescriptionSummary());
					if (!_Serviceauftrag.Beleg.Save(false)) throw new Exception(_Serviceauftrag.Beleg.Errors.GetDescriptionSummary());
				}

				IGenericCommand _Command = AppCore.Mandant.CreateCommand();

				// A null ID means the header row does not exist yet, so it is inserted; otherwise
				// the header row with that ID is updated.
				if (_Serviceauftrag.ID != null)
				{
					_Command.CommandText = @"UPDATE netSMVKBelegeZusatzdaten SET BelID=@BelID, Mandant=@Mandant, StatusID=@StatusID, AuswahlObjektnummer=@AuswahlObjektnummer, EinsatzzeitVon=@EinsatzzeitVon, EinsatzzeitBis=@EinsatzzeitBis,
												AnsprechpartnerVorOrt=@AnsprechpartnerVorOrt, AnsprechpartnerVorOrtTelefon=@AnsprechpartnerVorOrtTelefon, AnsprechpartnerVorOrtEmail=@AnsprechpartnerVorOrtEmail, 
												AnsprechpartnerVorOrtBemerkung=@AnsprechpartnerVorOrtBemerkung, Anfahrtsinfos=@Anfahrtsinfos, Prioritaet=@Prioritaet, Zeitraum=@Zeitraum, ServiceArt=@ServiceArt, AusfallStart=@AusfallStart, 
												AusfallEnde=@AusfallEnde, AusfallSchwere=@AusfallSchwere, Leistung=@Leistung, PlatzIDTechnikerlager=@PlatzIDTechnikerlager, Berechnen=@Berechnen, BerechnenText=@BerechnenText,
												AbgeschlossenAm=@AbgeschlossenAm, AbgeschlossenVon=@AbgeschlossenVon, AbgeschlossenBemerkung=@AbgeschlossenBemerkung, AbgeschlossenMitZaehler=@AbgeschlossenMitZaehler
											WHERE ID=@ID";
				}
				else
				{
					// The INSERT and a SELECT run in one batch. SCOPE_IDENTITY returns the
					// identity created in this scope, so the new ID and its AngelegtAm value are
					// read back in the same round trip.
					_Command.CommandText = @"INSERT INTO netSMVKBelegeZusatzdaten (BelID, Mandant, StatusID, AuswahlObjektnummer, EinsatzzeitVon, EinsatzzeitBis, AnsprechpartnerVorOrt, AnsprechpartnerVorOrtTelefon, AnsprechpartnerVorOrtEmail, 
												AnsprechpartnerVorOrtBemerkung, Anfahrtsinfos, Prioritaet, Zeitraum, ServiceArt, AusfallStart, AusfallEnde, AusfallSchwere, Leistung, PlatzIDTechnikerlager, Berechnen, BerechnenText,
												AbgeschlossenAm, AbgeschlossenVon, AbgeschlossenBemerkung, AbgeschlossenMitZaehler)
											VALUES (@BelID, @Mandant, @StatusID, @AuswahlObjektnummer, @EinsatzzeitVon, @EinsatzzeitBis, @AnsprechpartnerVorOrt, @AnsprechpartnerVorOrtTelefon, @AnsprechpartnerVorOrtEmail,
												@AnsprechpartnerVorOrtBemerkung, @Anfahrtsinfos, @Prioritaet, @Zeitraum, @ServiceArt, @AusfallStart, @AusfallEnde, @AusfallSchwere, @Leistung, @PlatzIDTechnikerlager, @Berechnen, @BerechnenText,
												@AbgeschlossenAm, @AbgeschlossenVon, @AbgeschlossenBemerkung, @AbgeschlossenMitZaehler);
											SELECT z.ID, z.AngelegtAm
											FROM netSMVKBelegeZusatzdaten z
											WHERE z.ID=(SELECT CAST(SCOPE_IDENTITY() AS int) AS ID)";
				}

				// Only Mandant is added by name here. The remaining @ names in the SQL are left to
				// AppendInParameterFromObject to supply from the order.
				_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
				_Command.AppendInParameterFromObject(_Serviceauftrag);

				if (_Serviceauftrag.ID != null) _Command.ExecuteNonQuery();
				else
				{
					using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
					{
						// The new ID must be stored on the order before anything else:
						// ServiceauftragWriteHistorie skips a null ID, and objects are inserted
						// with the order ID as their BelZusatzID.
						if (reader.Read()) _Serviceauftrag.Update(reader.GetInt32("ID"), reader.GetDateTime("AngelegtAm"));
						else throw new Exception("Serviceauftrag konnte nicht gespeichert werden: SCOPE_IDENTITY() hat keinen Wert zurückgegeben");
					}
					// The creation history entry is written only for new orders, right after the
					// ID exists.
					ServiceauftragWriteHistorie(_Serviceauftrag, HistorieTyp.Anlegen, "Serviceauftrag angelegt");
				}

				// Staff are saved before the MDE step because that step depends on
				// BearbeiterNummer. A removal blocked in SaveServiceauftragMitarbeiter aborts the
				// whole save.
				SaveServiceauftragMitarbeiter(_Serviceauftrag);
				// The status log is written only on change. An int compared with a null
				// StatusIDOld counts as unequal, so an order with no previous status is logged.
				if (_Serviceauftrag.StatusID != _Serviceauftrag.StatusIDOld) ServiceauftragUpdateStatus(_Serviceauftrag);

				// Für MDE freigeben
				// Eingabe des Mitarbeiter muss kommen
				if (_Serviceauftrag.AnMDEUebergeben && !string.IsNullOrWhiteSpace(_Serviceauftrag.BearbeiterNummer))
				{
					_Command = AppCore.Mandant.CreateCommand();
					// Returns 1 only when a netClient table exists in the database and no sync row
					// exists yet for this order. This means a repeated save does not add a second
					// sync row.
					_Command.CommandText = @"SELECT CASE WHEN EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='netClient') AND NOT EXISTS(SELECT 1 FROM netSMVKBelegeSync WHERE BelID=@BelID AND Mandant=@Mandant) THEN 1 ELSE 0 END";
					_Command.AppendInParameter("BelID", typeof(Int32), _Serviceauftrag.BelID);
					_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
					using (IGenericReader reader = _Command.ExecuteReader())
					{
						// Der Auftrag wird nur angelegt, wenn es einen Msgport-Client gibt.
						if (reader.Read() && reader.GetInt32(0) == 1)
						{
							_Command = AppCore.Mandant.CreateCommand();
							// The sync row and its log row are written with the same staff number
							// and the FuerSynchBereit status.
							_Command.CommandText = "INSERT INTO netSMVKBelegeSync (BelID, Mandant, MitarbeiterNummer, SyncStatus) VALUES (@BelID, @Mandant, @Mitarbeiter, @SyncStatus)";
							_Command.AppendInParameter("BelID", typeof(Int32), _Serviceauftrag.BelID);
							_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
							_Command.AppendInParameter("Mitarbeiter", typeof(String), _Serviceauftrag.BearbeiterNummer);
							_Command.AppendInParameter("SyncStatus", typeof(Int16), MDESyncStatus.FuerSynchBereit);
							_Command.ExecuteNonQuery();

							_Command = AppCore.Mandant.CreateCommand();
							_Command.CommandText = "INSERT INTO netSMVKBelegeSyncLog (BelID, Mandant, MitarbeiterNummer, SyncStatus) VALUES (@BelID, @Mandant, @Mitarbeiter, @SyncStatus)";
							_Command.AppendInParameter("BelID", typeof(Int32), _Serviceauftrag.BelID);
							_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
							_Command.AppendInParameter("Mitarbeiter", typeof(String), _Serviceauftrag.BearbeiterNummer);
							_Command.AppendInParameter("SyncStatus", typeof(Int16), MDESyncStatus.FuerSynchBereit);
							_Command.ExecuteNonQuery();
						}
					}
				}

				// Keine Mitarbeiter, dann ist er auch nicht MDE fähig
				if (_Serviceauftrag.Mitarbeiter.Count == 0)
				{
					// Without staff, the order's sync row is removed, and the document's
					// USER_MobilerBeleg property is set to 0 on the in-memory document.
					_Command = AppCore.Mandant.CreateCommand("DELETE FROM netSMVKBelegeSync WHERE BelID=@BelID AND Mandant=@Mandant");
					_Command.AppendInParameter("BelID", typeof(Int32), _Serviceauftrag.BelID);
					_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
					_Command.ExecuteNonQuery();

					_Serviceauftrag.Beleg?.set_UserProperty("USER_MobilerBeleg", 0);
				}

				// Objects are saved after the header because new detail rows need the order ID as
				// their BelZusatzID.
				SaveServiceauftragObjekte(_Serviceauftrag);

				// The handover runs before the commit, so an exception from it also rolls back
				// every database change above.
				if (_Serviceauftrag.AnTomTomUebergeben)
				{
					TomTomProxy _TomTomProxy = new TomTomProxy();
					_TomTomProxy.BelegUebergeben(_Serviceauftrag);
				}

				AppCore.Mandant.CommitTransaction();
			}
			catch
			{
				AppCore.Mandant.RollbackTransaction();
				throw;
			}
		}

		// Lieferadresse des Belegs für die TomTom-Übergabe
		internal Dictionary<string, string> GetServiceauftragLieferadresse(int _BelID)
		{
			Dictionary<string, string> _Adresse = new Dictionary<string, string>() { { "Strasse", null }, { "PLZ", null }, { "Ort", null }, { "Land", null } };
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "SELECT A1Strasse AS Strasse, A1PLZ AS PLZ, A1Ort AS Ort, A1Land AS Land FROM KHKVKBelege WHERE BelID=@BelID AND Mandant=@Mandant";
			_Command.AppendInParameter("BelID", typeof(Int32), _BelID);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				// The keys are copied with ToList first, so the loop can assign values without
				// enumerating the dictionary it changes.
				if (reader.Read()) foreach (string _Key in _Adresse.Keys.ToList()) _Adresse[_Key] = reader.GetString(_Key);
			}

			return _Adresse;
		}

		// Mitarbeiter
		internal List<Mitarbeiter> GetServiceauftragMitarbeiter(Serviceauftrag _Serviceauftrag)
		{
			SqlListReader<Mitarbeiter> _Liste = new SqlListReader<Mitarbeiter>(AppCore.Mandant.MainDevice.GenericConnection);
			_Liste.Command.CommandText = @"SELECT m.Nummer, m.Matchcode, m.Gruppe, m.UserName, m.ExterneNummer, m.Aktiv,
												(SELECT Wert FROM netMitarbeiterEigenschaftZuordnung WHERE MitarbeiterNummer=m.Nummer AND Mandant=m.Mandant AND EigenschaftGUID=@EigenschaftPlatzID) AS PlatzID
											FROM netSMBelegeMitarbeiter bm
												JOIN KHKMitarbeiter m ON m.Nummer=bm.MitarbeiterNummer AND m.Mandant=bm.Mandant
											WHERE bm.BelID=@BelID AND bm.Mandant=@Mandant";
			_Liste.Command.AppendInParameter("BelID", typeof(Int32), _Serviceauftrag.BelID);
			_Liste.Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			_Liste.Command.AppendInParameter("EigenschaftPlatzID", typeof(String), zenlera.Vending.Core.ModuleGUID.zenlera.Vending.Service.UserProperties.PlatzID.ToString());
			return _Liste.GetList();
		}

		/// <summary>
		/// Writes only the changes: it inserts added staff with Bearbeiter=0, deletes removed
		/// staff, and then moves the Bearbeiter flag if the number changed. Each change gets a
		/// history entry, which relies on the order already having its ID.
		/// </summary>
		internal void SaveServiceauftragMitarbeiter(Serviceauftrag _Serviceauftrag)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "INSERT INTO netSMBelegeMitarbeiter (BelID, Mandant, MitarbeiterNummer, Bearbeiter) VALUES (@BelID, @Mandant, @MitarbeiterNummer, 0)";
			foreach (Mitarbeiter _Mitarbeiter in _Serviceauftrag.Mitarbeiter.ItemsAdded.Values)
			{
				// One command is reused for all rows; clearing the parameters keeps values from
				// earlier rows from piling up.
				_Command.ClearParameters();
				_Command.AppendInParameter("BelID", typeof(Int32), _Serviceauftrag.BelID);
				_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
				_Command.AppendInParameter("MitarbeiterNummer", typeof(String), _Mitarbeiter.Nummer);

				_Command.ExecuteNonQuery();

				ServiceauftragWriteHistorie(_Serviceauftrag, HistorieTyp.MitarbeiterHinzufuegen, "Mitarbeiter \"" + _Mitarbeiter.Nummer + " - " + _Mitarbeiter.Matchcode + "\" zugeordnet", _Mitarbeiter.Nummer);
			}

			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "DELETE FROM netSMBelegeMitarbeiter WHERE BelID=@BelID AND Mandant=@Mandant AND MitarbeiterNummer=@MitarbeiterNummer";
			foreach (Mitarbeiter _Mitarbeiter in _Serviceauftrag.Mitarbeiter.ItemsRemoved.Values)
			{
				// The check sits inside the loop, so it applies only when at least one staff
				// member is being removed. The exception aborts the surrounding SaveServiceauftrag
				// transaction.
				if (_Serviceauftrag.MDESyncStatus == MDESyncStatus.InArbeit) throw new Exception("Dieser Auftrag ist bereits in Arbeit und kann daher nicht zurückgenommen werden.");

				_Command.ClearParameters();
				_Command.AppendInParameter("BelID", typeof(Int32), _Serviceauftrag.BelID);
				_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
				_Command.AppendInParameter("MitarbeiterNummer", typeof(String), _Mitarbeiter.Nummer);

				_Command.ExecuteNonQuery();

				ServiceauftragWriteHistorie(_Serviceauftrag, HistorieTyp.MitarbeiterEntfernen, "Mitarbeiterzuordnung \"" + _Mitarbeiter.Nummer + " - " + _Mitarbeiter.Matchcode + "\" entfernt", _Mitarbeiter.Nummer);
			}

			// Clears every flag and then sets one, which keeps at most one Bearbeiter per order.
			// With a null BearbeiterNummer the second UPDATE matches no row, so the order is left
			// without a Bearbeiter.
			if (_Serviceauftrag.BearbeiterNummer != _Serviceauftrag.BearbeiterNummerOld)
			{
				_Command = AppCore.Mandant.CreateCommand();
				_Command.CommandText = @"UPDATE netSMBelegeMitarbeiter SET Bearbeiter=0 WHERE BelID=@BelID AND Mandant=@Mandant;
										 UPDATE netSMBelegeMitarbeiter SET Bearbeiter=1 WHERE BelID=@BelID AND Mandant=@Mandant AND MitarbeiterNummer=@MitarbeiterNummer";
				_Command.AppendInParameter("BelID", typeof(Int32), _Serviceauftrag.BelID);
				_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
				_Command.AppendInParameter("MitarbeiterNummer", typeof(String), _Serviceauftrag.BearbeiterNummer);

				_Command.ExecuteNonQuery();

				// The history type depends on which number is blank. For example, old empty and
				// new set gives BearbeiterSetzen, and both set gives BearbeiterAendern. The two
				// latter cases read Bearbeiter.Matchcode, so Bearbeiter must be set whenever
				// BearbeiterNummer is.
				if (string.IsNullOrWhiteSpace(_Serviceauftrag.BearbeiterNummer)) ServiceauftragWriteHistorie(_Serviceauftrag, HistorieTyp.BearbeiterEntfernen, "Bearbeiter \"" + _Serviceauftrag.BearbeiterNummerOld + "\" entfernt", _Serviceauftrag.BearbeiterNummerOld);
				else if (string.IsNullOrWhiteSpace(_Serviceauftrag.BearbeiterNummerOld)) ServiceauftragWriteHistorie(_Serviceauftrag, HistorieTyp.BearbeiterSetzen, "Bearbeiter \"" + _Serviceauftrag.BearbeiterNummer + " - " + _Serviceauftrag.Bearbeiter.Matchcode + "\" gesetzt", _Serviceauftrag.BearbeiterNummer);
				else ServiceauftragWriteHistorie(_Serviceauftrag, HistorieTyp.BearbeiterAendern, "Bearbeiter von \"" + _Serviceauftrag.BearbeiterNummerOld + "\" auf \"" + _Serviceauftrag.BearbeiterNummer + " - " + _Serviceauftrag.Bearbeiter.Matchcode + "\" geändert", _Serviceauftrag.BearbeiterNummer);
			}
		}

		/// <summary>
		/// Fills an existing staff object from KHKMitarbeiter with its PlatzID property. Throws
		/// when the number does not exist for the client.
		/// </summary>
		internal void LoadMitarbeiter(Mitarbeiter _Mitarbeiter, string _MitarbeiterNummer)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT m.Nummer, m.Matchcode, m.Gruppe, m.UserName, m.ExterneNummer, m.Aktiv,
										(SELECT Wert FROM netMitarbeiterEigenschaftZuordnung WHERE MitarbeiterNummer=m.Nummer AND Mandant=m.Mandant AND EigenschaftGUID=@EigenschaftPlatzID) AS PlatzID
									FROM KHKMitarbeiter m
									WHERE m.Nummer=@MitarbeiterNummer AND m.Mandant=@Mandant";
			_Command.AppendInParameter("MitarbeiterNummer", typeof(String), _MitarbeiterNummer);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			_Command.AppendInParameter("EigenschaftPlatzID", typeof(String), zenlera.Vending.Core.ModuleGUID.zenlera.Vending.Service.UserProperties.PlatzID.ToString());
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				if (reader.Read()) _Mitarbeiter.Load(reader);
				else throw new Exception("Mitarbeiter \"" + _MitarbeiterNummer + "\" exisitiert nicht");
			}
		}

		/// <summary>
		/// Maps group code to group name for the staff member's groups of the user-defined type
		/// 'Qualifikationen'. If that type is missing, the sub-select yields null, no row matches,
		/// and the result is empty. A duplicate group code would make Dictionary.Add throw.
		/// </summary>
		internal Dictionary<String, String> GetMitarbeiterQualifikation(Mitarbeiter _Mitarbeiter)
		{
			Dictionary<String, String> _Liste = new Dictionary<string, string>();
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT g.Gruppe, g.Bezeichnung 
										FROM netSMMitarbeiterGruppenZuweisung gz
											JOIN KHKGruppen g ON g.Typ=gz.Typ AND g.Gruppe=gz.Gruppe
										WHERE gz.Mandant=@Mandant AND gz.MitarbeiterNummer=@MitarbeiterNummer AND gz.Typ=(SELECT TOP(1) ID FROM USysUserdefinedGroups WHERE Property='Qualifikationen')";
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			_Command.AppendInParameter("MitarbeiterNummer", typeof(String), _Mitarbeiter.Nummer);
			using (IGenericReader reader = _Command.ExecuteReader())
			{
				while (reader.Read()) _Liste.Add(reader.GetString("Gruppe"), reader.GetString("Bezeichnung"));
			}

			return _Liste;
		}

		/// <summary>
		/// Same as GetMitarbeiterQualifikation, but for the user-defined group type 'Gebiete'.
		/// </summary>
		internal Dictionary<String, String> GetMitarbeiterGebiete(Mitarbeiter _Mitarbeiter)
		{
			Dictionary<String, String> _Liste = new Dictionary<string, string>();
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT g.Gruppe, g.Bezeichnung 
										FROM netSMMitarbeiterGruppenZuweisung gz
											JOIN KHKGruppen g ON g.Typ=gz.Typ AND g.Gruppe=gz.Gruppe
										WHERE gz.Mandant=@Mandant AND gz.MitarbeiterNummer=@MitarbeiterNummer AND gz.Typ=(SELECT TOP(1) ID FROM USysUserdefinedGroups WHERE Property='Gebiete')";
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			_Command.AppendInParameter("MitarbeiterNummer", typeof(String), _Mitarbeiter.Nummer);
			using (IGenericReader reader = _Command.ExecuteReader())
			{
				while (reader.Read()) _Liste.Add(reader.GetString("Gruppe"), reader.GetString("Bezeichnung"));
			}

			return _Liste;
		}

		/// <summary>
		/// Counts the staff member's orders whose working time lies in the date window, optionally
		/// only those whose status has IstEnde=1. Rows with a null EinsatzzeitVon or EinsatzzeitBis
		/// fail the comparisons and are not counted.
		/// </summary>
		internal int GetMitarbeiterAnzahlAuftraege(Mitarbeiter _Mitarbeiter, DateTime _DatumVon, DateTime _DatumBis, bool _Erledigte)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT Count(z.BelID)
										FROM netSMBelegeMitarbeiter bm
											JOIN netSMVKBelegeZusatzdaten z ON z.BelID=bm.BelID AND z.Mandant=bm.Mandant
											JOIN netSMStatus s ON s.ID=z.StatusID
										WHERE bm.MitarbeiterNummer=@MitarbeiterNummer AND bm.Mandant=@Mandant AND z.EinsatzzeitVon >= @DatumVon AND z.EinsatzzeitBis < @DatumBis " + (_Erledigte ? "AND s.IstEnde=1" : null);
			_Command.AppendInParameter("MitarbeiterNummer", typeof(String), _Mitarbeiter.Nummer);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			// The window runs from midnight of DatumVon up to, but not including, midnight after
			// DatumBis, so both days are fully included and times are ignored. Passing the same
			// day twice counts orders that start and end on that day.
			_Command.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon.Date);
			_Command.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis.Date.AddDays(1));
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				// COUNT returns one row even when nothing matches, so this normally returns 0 or
				// more; the return 0 below covers the case of no row.
				if (reader.Read()) return reader.GetInt32(0);
			}

			return 0;
		}

		// Objekte
		internal List<ServiceauftragObjekt> GetServiceauftragObjekte(Serviceauftrag _Serviceauftrag)
		{
			SqlListReader<ServiceauftragObjekt> _Liste = new SqlListReader<ServiceauftragObjekt>(AppCore.Mandant.MainDevice.GenericConnection);
			_Liste.Command.CommandText = @"SELECT zd.ID, zd.Objektnummer, zd.Sortierung, zd.FehlerAufgabe, zd.FehlerNummer, zd.FehlerBehoben, zd.Bemerkung, zd.Protokoll, zd.Ursache, zd.UrsacheNummer, zd.UrsacheGefunden, 
												zd.Zustand, zd.Einsatzort, zd.DGUV3Pruefdatum, zd.HatDGUV3Bestanden, zd.AngelegtAm, zd.Garantiefall, zd.GarantiefallText
											FROM netSMVKBelegeZusatzdatenDetails zd
											WHERE zd.BelZusatzID=@BelZusatzID
											ORDER BY zd.Sortierung";
			_Liste.Command.AppendInParameter("BelZusatzID", typeof(Int32), _Serviceauftrag.ID);
			return _Liste.GetList();
		}

		/// <summary>
		/// Three passes: update stored objects, insert ItemsAdded, delete ItemsRemoved, then save
		/// the checklists of each object in Objekte. The update pass skips objects without an ID,
		/// so new objects are written only by the insert pass.
		/// </summary>
		internal void SaveServiceauftragObjekte(Serviceauftrag _Serviceauftrag)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"UPDATE netSMVKBelegeZusatzdatenDetails SET Sortierung=@Sortierung, FehlerAufgabe=@FehlerAufgabe, FehlerNummer=@FehlerNummer, FehlerBehoben=@FehlerBehoben, Bemerkung=@Bemerkung, Protokoll=@Protokoll, 
											Ursache=@Ursache, UrsacheNummer=@UrsacheNummer, UrsacheGefunden=@UrsacheGefunden, Zustand=@Zustand, Einsatzort=@Einsatzort, Garantiefall=@Garantiefall, GarantiefallText=@GarantiefallText
										WHERE ID=@ID";
			foreach (ServiceauftragObjekt _Objekt in _Serviceauftrag.Objekte)
			{
				if (_Objekt.ID == null) continue;
				_Command.ClearParameters();
				_Command.AppendInParameterFromObject(_Objekt);
				_Command.ExecuteNonQuery();
			}

			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"INSERT INTO netSMVKBelegeZusatzdatenDetails (BelZusatzID, Objektnummer, Sortierung, FehlerAufgabe, FehlerNummer, FehlerBehoben, Bemerkung, Protokoll, Ursache, UrsacheNummer, UrsacheGefunden, Zustand, Einsatzort, Garantiefall, GarantiefallText)
										VALUES (@BelZusatzID, @Objektnummer, @Sortierung, @FehlerAufgabe, @FehlerNummer, @FehlerBehoben, @Bemerkung, @Protokoll, @Ursache, @UrsacheNummer, @UrsacheGefunden, @Zustand, @Einsatzort, @Garantiefall, @GarantiefallText);
										SELECT zd.ID, zd.AngelegtAm
										FROM netSMVKBelegeZusatzdatenDetails zd
										WHERE zd.ID=(SELECT CAST(SCOPE_IDENTITY() AS int) AS ID)";
			foreach (ServiceauftragObjekt _Objekt in _Serviceauftrag.Objekte.ItemsAdded)
			{
				_Command.ClearParameters();
				_Command.AppendInParameter("BelZusatzID", typeof(Int32), _Serviceauftrag.ID);
				_Command.AppendInParameterFromObject(_Objekt);
				using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
				{
					// Storing the new ID here is what lets SaveServiceauftragObjektChecklisten
					// below use it as DetailsID.
					if (reader.Read()) _Objekt.Update(reader.GetInt32("ID"), reader.GetDateTime("AngelegtAm"));
					else throw new Exception("Fehler beim Einfügen in die Tabelle netSMVKBelegeZusatzdatenDetails: SCOPE_IDENTITY() hat keinen Wert zurückgegeben");
				}

				ServiceauftragWriteHistorie(_Serviceauftrag, HistorieTyp.ObjektHinzufuegen, "Automat " + _Objekt.Objektnummer + " hinzugefügt", _Objekt.Objektnummer);
			}

			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"DELETE FROM netSMVKBelegeZusatzdatenDetails WHERE ID=@ID";
			foreach (ServiceauftragObjekt _Objekt in _Serviceauftrag.Objekte.ItemsRemoved)
			{
				// Removed objects that were never stored have no row to delete and get no history
				// entry.
				if (_Objekt.ID == null) continue;
				_Command.ClearParameters();
				_Command.AppendInParameter("ID", typeof(Int32), _Objekt.ID);
				_Command.ExecuteNonQuery();

				ServiceauftragWriteHistorie(_Serviceauftrag, HistorieTyp.ObjektEntfernen, "Automat " + _Objekt.Objektnummer + " entfernt", _Objekt.Objektnummer);
			}

			// Runs after the inserts so that every object, including new ones, already has the ID
			// its checklists refer to.
			_Serviceauftrag.Objekte.ForEach(o => SaveServiceauftragObjektChecklisten(o));
		}

		// Checklisten ohne Position
		internal void LoadCheckliste(Checkliste _Checkliste, string _Kuerzel)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT Kuerzel, Bezeichnung1, Bezeichnung2, GueltigVon, GueltigBis, Druckbeleg
										FROM netSMChecklisten
										WHERE Kuerzel=@Kuerzel AND Mandant=@Mandant";
			_Command.AppendInParameter("Kuerzel", typeof(String), _Kuerzel);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				if (reader.Read()) _Checkliste.Load(reader);
				else throw new Exception("Checkliste \"" + _Kuerzel + "\" exisitiert nicht");
			}
		}

		/// <summary>
		/// Reads the checklist copies attached to one order object through its detail ID; ID is
		/// included, so these can later be updated or deleted.
		/// </summary>
		internal List<Checkliste> GetServiceauftragObjektChecklisten(ServiceauftragObjekt _Objekt)
		{
			SqlListReader<Checkliste> _Liste = new SqlListReader<Checkliste>(AppCore.Mandant.MainDevice.GenericConnection);
			_Liste.Command.CommandText = @"SELECT ID, Kuerzel, Bezeichnung1, Bezeichnung2, GueltigVon, GueltigBis, Druckbeleg
										FROM netSMVKBelegeCheckliste
										WHERE DetailsID=@DetailsID";
			_Liste.Command.AppendInParameter("DetailsID", typeof(Int32), _Objekt.ID);
			return _Liste.GetList();
		}

		/// <summary>
		/// Same three-pass pattern as for objects: update stored checklists, insert added ones,
		/// delete removed ones, then save the positions of each checklist. Checklist changes write
		/// no history entries.
		/// </summary>
		internal void SaveServiceauftragObjektChecklisten(ServiceauftragObjekt _Objekt)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"UPDATE netSMVKBelegeCheckliste SET Bezeichnung1=@Bezeichnung1, Bezeichnung2=@Bezeichnung2, GueltigVon=@GueltigVon, GueltigBis=@GueltigBis, Druckbeleg=@Druckbeleg WHERE ID=@ID";
			foreach (Checkliste _Checkliste in _Objekt.Checklisten)
			{
				if (_Checkliste.ID == null) continue;
				_Command.ClearParameters();
				_Command.AppendInParameterFromObject(_Checkliste);
				_Command.ExecuteNonQuery();
			}

			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"INSERT INTO netSMVKBelegeCheckliste (DetailsID, Kuerzel, Bezeichnung1, Bezeichnung2, GueltigVon, GueltigBis, Druckbeleg)
										VALUES (@DetailsID, @Kuerzel, @Bezeichnung1, @Bezeichnung2, @GueltigVon, @GueltigBis, @Druckbeleg);
										SELECT c.ID, c.AngelegtAm
										FROM netSMVKBelegeCheckliste c
										WHERE c.ID=(SELECT CAST(SCOPE_IDENTITY() AS int) AS ID)";
			foreach (Checkliste _Checkliste in _Objekt.Checklisten.ItemsAdded)
			{
				_Command.ClearParameters();
				// The object's ID was set by SaveServiceauftragObjekte just before, so it can be
				// used as the new checklist's DetailsID.
				_Command.AppendInParameter("DetailsID", typeof(Int32), _Objekt.ID);
				_Command.AppendInParameterFromObject(_Checkliste);
				using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
				{
					if (reader.Read()) _Checkliste.Update(reader.GetInt32("ID"), reader.GetDateTime("AngelegtAm"));
					else throw new Exception("Fehler beim Einfügen in die Tabelle netSMVKBelegeCheckliste: SCOPE_IDENTITY() hat keinen Wert zurückgegeben");
				}
			}

			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"DELETE FROM netSMVKBelegeCheckliste WHERE ID=@ID";
			foreach (Checkliste _Checkliste in _Objekt.Checklisten.ItemsRemoved)
			{
				if (_Checkliste.ID == null) continue;
				_Command.ClearParameters();
				_Command.AppendInParameter("ID", typeof(Int32), _Checkliste.ID);
				_Command.ExecuteNonQuery();
			}

			_Objekt.Checklisten.ForEach(c => SaveServiceauftragObjektChecklistePositionen(c));
		}

		/// <summary>
		/// Stores the positions of one checklist copy. Reihenfolge is taken from each position's
		/// current index in Positionen, not from a stored value, so the list order becomes the
		/// stored order. Example: with [A(ID 5), B(new), C(ID 7)], A is updated with 0, C with 2,
		/// and B is inserted with IndexOf(B) = 1.
		/// </summary>
		internal void SaveServiceauftragObjektChecklistePositionen(Checkliste _Checkliste)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"UPDATE netSMVKBelegeChecklistePosition SET Reihenfolge=@Reihenfolge, Bezeichnung1=@Bezeichnung1, Bezeichnung2=@Bezeichnung2, Text=@Text, Gruppe=@Gruppe, Datentyp=@Datentyp, Nachkommastellen=@Nachkommastellen, 
											ME=@ME, Sollwert=@Sollwert, Pflichtfeld=@Pflichtfeld, Datenherkunft=@Datenherkunft, Wert=@Wert WHERE ID=@ID";

			// The counter runs over every position, including new ones, so the index written for
			// stored positions matches the index IndexOf gives for inserted ones.
			int _Nr = 0;
			while (_Nr < _Checkliste.Positionen.Count)
			{
				ChecklistePosition _Position = _Checkliste.Positionen[_Nr];
				if (_Position.ID != null)
				{
					_Command.ClearParameters();
					_Command.AppendInParameter("Reihenfolge", typeof(Int32), _Nr);
					_Command.AppendInParameterFromObject(_Position);
					_Command.ExecuteNonQuery();
				}
				_Nr++;
			}

			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"INSERT INTO netSMVKBelegeChecklistePosition (ChecklisteID, Kuerzel, Reihenfolge, Bezeichnung1, Bezeichnung2, Text, Gruppe, Datentyp, Nachkommastellen, ME, Sollwert, Pflichtfeld, Datenherkunft, Wert)
										VALUES (@ChecklisteID, @Kuerzel, @Reihenfolge, @Bezeichnung1, @Bezeichnung2, @Text, @Gruppe, @Datentyp, @Nachkommastellen, @ME, @Sollwert, @Pflichtfeld, @Datenherkunft, @Wert);
										SELECT cp.ID, cp.AngelegtAm
										FROM netSMVKBelegeChecklistePosition cp
										WHERE cp.ID=(SELECT CAST(SCOPE_IDENTITY() AS int) AS ID)";

			for (int i = 0; i < _Checkliste.Positionen.ItemsAdded.Count; i++)
			{
				ChecklistePosition _Position = _Checkliste.Positionen.ItemsAdded[i];
				_Command.ClearParameters();
				// Uses the checklist ID that SaveServiceauftragObjektChecklisten assigned in its
				// insert pass.
				_Command.AppendInParameter("ChecklisteID", typeof(Int32), _Checkliste.ID);
				_Command.AppendInParameter("Reihenfolge", typeof(Int32), _Checkliste.Positionen.IndexOf(_Position));
				_Command.AppendInParameterFromObject(_Position);
				using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
				{
					if (reader.Read()) _Position.Update(reader.GetInt32("ID"), reader.GetDateTime("AngelegtAm"));
					else throw new Exception("Fehler beim Einfügen in die Tabelle netSMVKBelegeChecklistePosition: SCOPE_IDENTITY() hat keinen Wert zurückgegeben");
				}
			}

			_Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"DELETE FROM netSMVKBelegeChecklistePosition WHERE ID=@ID";
			foreach (ChecklistePosition _Position in _Checkliste.Positionen.ItemsRemoved)
			{
				if (_Position.ID == null) continue;
				_Command.ClearParameters();
				_Command.AppendInParameter("ID", typeof(Int32), _Position.ID);
				_Command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Returns the stored positions sorted by Reihenfolge, which matches the list indexes
		/// written on save.
		/// </summary>
		internal List<ChecklistePosition> GetServiceauftragObjektChecklistePositionen(Checkliste _Checkliste)
		{
			SqlListReader<ChecklistePosition> _Liste = new SqlListReader<ChecklistePosition>(AppCore.Mandant.MainDevice.GenericConnection);
			_Liste.Command.CommandText = @"SELECT ID, Reihenfolge, Kuerzel, Bezeichnung1, Bezeichnung2, [Text], Gruppe, Datentyp, Nachkommastellen, ME, Sollwert, Pflichtfeld, Datenherkunft, Wert
											FROM netSMVKBelegeChecklistePosition
											WHERE ChecklisteID=@ChecklisteID
											ORDER BY Reihenfolge";
			_Liste.Command.AppendInParameter("ChecklisteID", typeof(Int32), _Checkliste.ID);
			return _Liste.GetList();
		}

		/// <summary>
		/// Builds positions from the master definition in the order given by the assignment table.
		/// EingabeObligatorisch = -1 becomes Pflichtfeld true and any other value false, and Quelle
		/// is renamed Datenherkunft, so the same ChecklistePosition type can be filled from master
		/// data and from order copies. ID and Wert are not selected.
		/// </summary>
		internal List<ChecklistePosition> GetChecklistePositionen(Checkliste _Checkliste)
		{
			SqlListReader<ChecklistePosition> _Liste = new SqlListReader<ChecklistePosition>(AppCore.Mandant.MainDevice.GenericConnection);
			_Liste.Command.CommandText = @"SELECT p.Kuerzel, p.Bezeichnung1, p.Bezeichnung2, p.[Text], p.Gruppe, p.Datentyp, p.Nachkommastellen, p.ME, p.Sollwert, 
													CAST(CASE WHEN p.EingabeObligatorisch=-1 THEN 1 ELSE 0 END AS bit) AS Pflichtfeld, p.Quelle AS Datenherkunft
												FROM netSMChecklistenZuweisungPositionen zp
													JOIN netSMChecklistenPositionen p ON p.Kuerzel=zp.KuerzelPos AND p.Mandant=zp.Mandant
												WHERE zp.KuerzelKopf=@Kuerzel AND zp.Mandant=@Mandant
												ORDER BY zp.Reihenfolge";
			_Liste.Command.AppendInParameter("Kuerzel", typeof(String), _Checkliste.Kuerzel);
			_Liste.Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			return _Liste.GetList();
		}

		/// <summary>
		/// Single-position counterpart of GetChecklistePositionen with the same column mapping.
		/// Throws when the code does not exist for the client.
		/// </summary>
		internal void LoadChecklistePosition(ChecklistePosition _Position, string _Kuerzel)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT p.Kuerzel, p.Bezeichnung1, p.Bezeichnung2, p.[Text], p.Gruppe, p.Datentyp, p.Nachkommastellen, p.ME, p.Sollwert, 
													CAST(CASE WHEN p.EingabeObligatorisch=-1 THEN 1 ELSE 0 END AS bit) AS Pflichtfeld, p.Quelle AS Datenherkunft
												FROM netSMChecklistenPositionen p
												WHERE p.Kuerzel=@Kuerzel AND p.Mandant=@Mandant";
			_Command.AppendInParameter("Kuerzel", typeof(String), _Kuerzel);
			_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				if (reader.Read()) _Position.Load(reader);
				else throw new Exception("Checklistenposition \"" + _Kuerzel + "\" exisitiert nicht");
			}
		}

		/// <summary>
		/// Maps a header ID to its BelID, or returns null when no header has that ID.
		/// </summary>
		internal int? GetBelIDFromID(int _ID)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = @"SELECT BelID FROM netSMVKBelegeZusatzdaten WHERE ID=@ID";
			_Command.AppendInParameter("ID", typeof(Int32), _ID);
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				if (reader.Read()) return reader.GetInt32("BelID");
			}

			return null;
		}

		// Statusaktualisierung
		public void ServiceauftragUpdateStatus(Serviceauftrag _Serviceauftrag)
		{
			// Returns when the order has no ID or ID 0, because the log and history rows need a
			// stored header.
			if (_Serviceauftrag != null ? (_Serviceauftrag.ID ?? 0) == 0 : false) return;
			ServiceauftragUpdateStatus(_Serviceauftrag.ID.Value, _Serviceauftrag.StatusID, _Serviceauftrag.StatusIDOld);
		}

		/// <summary>
		/// Always inserts the log row with the current user. The history entry is written only when
		/// the status ID exists in netSMStatus. For example, old 2 and new 3 produce the text
		/// "Status von 2 auf 3 (name) geändert", and with no old status the text reads "gesetzt".
		/// </summary>
		public void ServiceauftragUpdateStatus(int _BelZusatzID, int _StatusID, int? _StatusIDOld)
		{
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "INSERT INTO netSMVKBelegeStatusLog (BelZusatzID, Benutzer, StatusID) VALUES (@BelZusatzID, @Benutzer, @StatusID)";
			_Command.AppendInParameter("BelZusatzID", typeof(Int32), _BelZusatzID);
			_Command.AppendInParameter("Benutzer", typeof(String), AppCore.Mandant.Benutzer.Name);
			_Command.AppendInParameter("StatusID", typeof(Int32), _StatusID);
			_Command.ExecuteNonQuery();

			_Command = AppCore.Mandant.CreateCommand("SELECT Bezeichnung FROM netSMStatus WHERE ID=@ID");
			_Command.AppendInParameter("ID", typeof(Int32), _StatusID);
			using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
			{
				if (reader.Read())
				{
					if (_StatusIDOld != null) ServiceauftragWriteHistorie(_BelZusatzID, HistorieTyp.Statusaenderung, $"Status von {_StatusIDOld} auf {_StatusID} ({reader.GetString("Bezeichnung")}) geändert", _StatusID.ToString());
					else ServiceauftragWriteHistorie(_BelZusatzID, HistorieTyp.Statusaenderung, $"Status auf {_StatusID} ({reader.GetString("Bezeichnung")}) gesetzt", _StatusID.ToString());
				}
			}
		}

		/// <summary>
		/// Forwards the order's ID; an order that has not been inserted yet has a null ID, so the
		/// overload below writes nothing.
		/// </summary>
		public void ServiceauftragWriteHistorie(Serviceauftrag _Serviceauftrag, HistorieTyp _Type, string _Message, string _Key1 = null, string _Key2 = null)
		{
			ServiceauftragWriteHistorie(_Serviceauftrag.ID, _Type, _Message, _Key1, _Key2);
		}

		public void ServiceauftragWriteHistorie(int? _BelZusatzID, HistorieTyp _Type, string _Message, string _Key1 = null, string _Key2 = null)
		{
			// Skips silently rather than writing a history row without a header.
			if (_BelZusatzID == null) return;
			IGenericCommand _Command = AppCore.Mandant.CreateCommand();
			_Command.CommandText = "INSERT INTO netSMVKBelegeHistorie (BelZusatzID, Typ, Text, Key1, Key2) VALUES (@BelZusatzID, @Typ, @Text, @Key1, @Key2)";
			_Command.AppendInParameter("BelZusatzID", typeof(Int32), _BelZusatzID);
			// The enum is stored as its numeric value.
			_Command.AppendInParameter("Typ", typeof(Int32), _Type);
			_Command.AppendInParameter("Text", typeof(String), _Message);
			_Command.AppendInParameter("Key1", typeof(String), _Key1);
			_Command.AppendInParameter("Key2", typeof(String), _Key2);
			_Command.ExecuteNonQuery();
		}

		/// <summary>
		/// Fills the template's Subject and Body for one order. Placeholders in braces are used
		/// directly as SELECT expressions over the joined tables; for example,
		/// {netSMVKBelegeZusatzdaten.Prioritaet} selects that column. Subject, header and footer
		/// are filled from one row. The object template is repeated once per object row, and the
		/// parts are joined into the body.
		/// </summary>
		public void FillEmailTemplate(int _BelID, EmailTemplate _Template)
		{
			if (_Template == null) return;
			string _KopfText = _Template.KopfTemplate;
			string _FussText = _Template.FussTemplate;
			string _SubjectText = _Template.SubjectTemplate;

			List<string> _PHList = new List<string>(); // Für den Query Select um die benötigten Fields zu ermitteln

			(getEmailTemplatePlaceholderList(_SubjectText)).ForEach(x => { if (!_PHList.Contains(x)) _PHList.Add(x); });
			(getEmailTemplatePlaceholderList(_KopfText)).ForEach(x => { if (!_PHList.Contains(x)) _PHList.Add(x); });
			(getEmailTemplatePlaceholderList(_FussText)).ForEach(x => { if (!_PHList.Contains(x)) _PHList.Add(x); });

			if (_PHList.Count > 0)
			{
				IGenericCommand _Command = AppCore.Mandant.CreateCommand();
				_Command.CommandText = "SELECT " + String.Join(", ", _PHList) + @"
					FROM netSMVKBelegeZusatzdaten
						JOIN KHKVKBelege ON KHKVKBelege.BelID=netSMVKBelegeZusatzdaten.BelID AND KHKVKBelege.Mandant=netSMVKBelegeZusatzdaten.Mandant
						JOIN KHKVKBelegarten ON KHKVKBelegarten.Kennzeichen=KHKVKBelege.Belegkennzeichen
						LEFT JOIN netSMVKBelegeZusatzdatenDetails ON netSMVKBelegeZusatzdatenDetails.BelZusatzID=netSMVKBelegeZusatzdaten.ID AND ISNULL(netSMVKBelegeZusatzdatenDetails.Objektnummer, '')=''
						JOIN KHKKontokorrent ON KHKKontokorrent.Kto=KHKVKBelege.A0Empfaenger AND KHKKontokorrent.Mandant=KHKVKBelege.Mandant
						JOIN KHKAdressen ON KHKAdressen.Adresse=KHKVKBelege.A0AdressNr AND KHKAdressen.Mandant=KHKVKBelege.Mandant
						LEFT JOIN KHKAnsprechpartner ON KHKAnsprechpartner.Nummer=KHKVKBelege.A0AnsprechpartnerID AND KHKAnsprechpartner.Mandant=KHKVKBelege.Mandant
						LEFT JOIN netOE ON netOE.OE=KHKVKBelege.USER_OE
						LEFT JOIN netSMBelegeMitarbeiter
						JOIN KHKMitarbeiter ON KHKMitarbeiter.Nummer=netSMBelegeMitarbeiter.MitarbeiterNummer AND KHKMitarbeiter.Mandant=netSMBelegeMitarbeiter.Mandant
							ON netSMBelegeMitarbeiter.BelID=netSMVKBelegeZusatzdaten.BelID AND netSMBelegeMitarbeiter.Mandant=netSMVKBelegeZusatzdaten.Mandant AND netSMBelegeMitarbeiter.Bearbeiter=1
					WHERE netSMVKBelegeZusatzdaten.BelID=@BelID AND netSMVKBelegeZusatzdaten.Mandant=@Mandant";
				_Command.AppendInParameter("BelID", typeof(Int32), _BelID);
				_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);

				using (IGenericReader reader = _Command.ExecuteReader(GenericReaderBehaviour.SingleRow))
				{
					// When no row exists for the BelID, the placeholders stay in the texts
					// unchanged.
					if (reader.Read())
					{
						for (int i = 0; i < reader.FieldCount; i++)
						{
							// A database null read as DBNull.Value turns into an empty string, so
							// its placeholder is removed.
							string _Value = reader.GetValue(i).ToString();
							if (!string.IsNullOrWhiteSpace(_KopfText)) _KopfText = _KopfText.Replace("{" + _PHList[i] + "}", _Value);
							if (!string.IsNullOrWhiteSpace(_FussText)) _FussText = _FussText.Replace("{" + _PHList[i] + "}", _Value);
							if (!string.IsNullOrWhiteSpace(_SubjectText)) _SubjectText = _SubjectText.Replace("{" + _PHList[i] + "}", _Value);
						}
					}
				}
			}

			// A blank object template yields an empty list, so the whole block is skipped and no
			// object lines are produced.
			_PHList = getEmailTemplatePlaceholderList(_Template.AutomatTemplate);
			StringBuilder _MiddleText = new StringBuilder();

			if (_PHList.Count > 0)
			{
				IGenericCommand _Command = AppCore.Mandant.CreateCommand();
				_Command.CommandText = "SELECT " + String.Join(", ", _PHList) + @"
					FROM netSMVKBelegeZusatzdaten
						JOIN KHKVKBelege ON KHKVKBelege.BelID=netSMVKBelegeZusatzdaten.BelID AND KHKVKBelege.Mandant=netSMVKBelegeZusatzdaten.Mandant
						JOIN KHKVKBelegarten ON KHKVKBelegarten.Kennzeichen=KHKVKBelege.Belegkennzeichen
						JOIN netSMVKBelegeZusatzdatenDetails ON netSMVKBelegeZusatzdatenDetails.BelZusatzID=netSMVKBelegeZusatzdaten.ID
						LEFT JOIN netSMObjekte ON netSMObjekte.Objektnummer=netSMVKBelegeZusatzdatenDetails.Objektnummer AND netSMObjekte.Mandant=netSMVKBelegeZusatzdaten.Mandant
						JOIN KHKKontokorrent ON KHKKontokorrent.Kto=KHKVKBelege.A0Empfaenger AND KHKKontokorrent.Mandant=KHKVKBelege.Mandant
						JOIN KHKAdressen ON KHKAdressen.Adresse=KHKVKBelege.A0AdressNr AND KHKAdressen.Mandant=KHKVKBelege.Mandant
						LEFT JOIN KHKAnsprechpartner ON KHKAnsprechpartner.Nummer=KHKVKBelege.A0AnsprechpartnerID AND KHKAnsprechpartner.Mandant=KHKVKBelege.Mandant
						LEFT JOIN netOE ON netOE.OE=KHKVKBelege.USER_OE
						LEFT JOIN netSMBelegeMitarbeiter
						JOIN KHKMitarbeiter ON KHKMitarbeiter.Nummer=netSMBelegeMitarbeiter.MitarbeiterNummer AND KHKMitarbeiter.Mandant=netSMBelegeMitarbeiter.Mandant
							ON netSMBelegeMitarbeiter.BelID=netSMVKBelegeZusatzdaten.BelID AND netSMBelegeMitarbeiter.Mandant=netSMVKBelegeZusatzdaten.Mandant AND netSMBelegeMitarbeiter.Bearbeiter=1
					WHERE netSMVKBelegeZusatzdaten.BelID=@BelID AND netSMVKBelegeZusatzdaten.Mandant=@Mandant AND netSMVKBelegeZusatzdatenDetails.Objektnummer IS NOT NULL
					ORDER BY netSMVKBelegeZusatzdatenDetails.Sortierung";
				_Command.AppendInParameter("BelID", typeof(Int32), _BelID);
				_Command.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);

				using (IGenericReader reader = _Command.ExecuteReader())
				{
					while (reader.Read())
					{
						string _Row = _Template.AutomatTemplate;
						// Each row starts from a fresh copy of the template, so the values of one
						// object do not carry over into the next line.
						for (int i = 0; i < reader.FieldCount; i++) _Row = _Row.Replace("{" + _PHList[i] + "}", reader.GetValue(i).ToString());
						_MiddleText.AppendLine(_Row);
					}
				}
			}

			StringBuilder _Result = new StringBuilder();
			// Blank parts are left out. Each present part is followed by a line break, and the
			// middle block already ends in one, so a blank line separates it from the footer.
			if (!string.IsNullOrWhiteSpace(_KopfText)) _Result.AppendLine(_KopfText);
			if (!string.IsNullOrWhiteSpace(_MiddleText.ToString())) _Result.AppendLine(_MiddleText.ToString());
			if (!string.IsNullOrWhiteSpace(_FussText)) _Result.AppendLine(_FussText);
			_Template.Body = _Result.ToString();
			_Template.Subject = _SubjectText;
		}

		// Extrahiert die in {} stehenden Strings und liefert diese als Liste zurück
		internal static List<string> getEmailTemplatePlaceholderList(string _Text)
		{
			List<string> _Result = new List<string>();
			if (!string.IsNullOrWhiteSpace(_Text))
			{
				Regex _Rex = new Regex(@"(\{[A-Za-z0-9_\.]*\})");
				for (Match _Match = _Rex.Match(_Text); _Match.Success; _Match = _Match.NextMatch())
				{
					// Strips the leading and trailing brace from the match.
					string _Value = _Match.Value.Substring(1, _Match.Value.Length - 2);
					if (!_Result.Contains(_Value)) _Result.Add(_Value);
				}
			}
			return _Result;
		}
	}
}
