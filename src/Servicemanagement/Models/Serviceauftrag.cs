/*
 * A service order linked to one Sage document, holding its employees, its objects with their
 * checklists, and a Beleg for the document. It is set up by Create_OL for a new document, by
 * LoadBeleg_OL for a given document object, or by LoadBelID_OL and LoadID_OL by number, the last
 * two optionally loading the Beleg as well. Load reads one row and keeps the loaded status and
 * Bearbeiter as Old values. It then rebuilds the Mitarbeiter and Objekte collections and loads
 * each object's checklists. Save writes through DBLayerSM and reloads.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.BelegEngine.Interop90;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class Serviceauftrag : IServiceauftrag {

		#region Eigenschaften

		/// <summary>
		/// BelID uses this value only while no Beleg is held.
		/// </summary>
		private int belID;
		private string bearbeiterNummer;
		/// <summary>
		/// Resolved from the Mitarbeiter collection; both the BearbeiterNummer setter and the
		/// Bearbeiter setter keep it in step with bearbeiterNummer.
		/// </summary>
		private Mitarbeiter bearbeiter;

		[CommandParameter]
		public int? ID { get; private set; }
		public int ID_OL => ID ?? 0;

		/// <summary> Solange ein Sage-Beleg gehalten wird, dessen Handle (ein neuer Beleg erhält es erst beim Speichern) </summary>
		[CommandParameter]
		public int BelID {
			get { return Beleg != null ? Beleg.Handle : belID; }
			private set { belID = value; }
		}

		[CommandParameter]
		public int StatusID { get; set; }
		/// <summary>
		/// Only Load sets this, so it is null for an order made by Create_OL until that order is
		/// reloaded.
		/// </summary>
		public int? StatusIDOld { get; private set; }
		public int StatusIDOld_OL => StatusIDOld ?? 0;
		/// <summary>
		/// Looked up in the status list on every read; the result is null when StatusID is not in
		/// the list.
		/// </summary>
		public Status Status => AppCore.DBLayerSM.GetStatusList().FirstOrDefault(x => x.ID == StatusID);
		public Status StatusOld => StatusIDOld == null ? null : AppCore.DBLayerSM.GetStatusList().FirstOrDefault(x => x.ID == StatusIDOld);

		[CommandParameter]
		public string AuswahlObjektnummer { get; set; }

		[CommandParameter]
		public DateTime? EinsatzzeitVon { get; set; }
		/// <summary>
		/// Reading null gives default(DateTime), and writing default(DateTime) stores null. The
		/// other _OL properties below follow the same mapping, using 0 for numbers.
		/// </summary>
		public DateTime EinsatzzeitVon_OL { get { return EinsatzzeitVon ?? default(DateTime); } set { EinsatzzeitVon = value == default(DateTime) ? (DateTime?)null : value; } }

		[CommandParameter]
		public DateTime? EinsatzzeitBis { get; set; }
		public DateTime EinsatzzeitBis_OL { get { return EinsatzzeitBis ?? default(DateTime); } set { EinsatzzeitBis = value == default(DateTime) ? (DateTime?)null : value; } }

		[CommandParameter("AnsprechpartnerVorOrt")]
		public string Ansprechpartner { get; set; }
		[CommandParameter("AnsprechpartnerVorOrtTelefon")]
		public string AnsprechpartnerTelefon { get; set; }
		[CommandParameter("AnsprechpartnerVorOrtEmail")]
		public string AnsprechpartnerEmail { get; set; }
		[CommandParameter("AnsprechpartnerVorOrtBemerkung")]
		public string AnsprechpartnerBemerkung { get; set; }

		[CommandParameter]
		public string Anfahrtsinfos { get; set; }
		[CommandParameter]
		public string Prioritaet { get; set; }
		[CommandParameter]
		public string Zeitraum { get; set; }
		[CommandParameter]
		public string ServiceArt { get; set; }
		[CommandParameter]
		public string AusfallSchwere { get; set; }
		[CommandParameter]
		public string Leistung { get; set; }
		[CommandParameter]
		public string Berechnen { get; set; }
		[CommandParameter]
		public string BerechnenText { get; set; }

		[CommandParameter("AusfallStart")]
		public DateTime? AusfallzeitVon { get; set; }
		public DateTime AusfallzeitVon_OL { get { return AusfallzeitVon ?? default(DateTime); } set { AusfallzeitVon = value == default(DateTime) ? (DateTime?)null : value; } }

		[CommandParameter("AusfallEnde")]
		public DateTime? AusfallzeitBis { get; set; }
		public DateTime AusfallzeitBis_OL { get { return AusfallzeitBis ?? default(DateTime); } set { AusfallzeitBis = value == default(DateTime) ? (DateTime?)null : value; } }

		[CommandParameter("PlatzIDTechnikerlager")]
		public int? PlatzIDTechnikerLager { get; set; }
		public int PlatzIDTechnikerLager_OL { get { return PlatzIDTechnikerLager ?? 0; } set { PlatzIDTechnikerLager = value == 0 ? (int?)null : value; } }

		[CommandParameter]
		public DateTime? AbgeschlossenAm { get; set; }
		[CommandParameter]
		public string AbgeschlossenVon { get; set; }
		[CommandParameter]
		public string AbgeschlossenBemerkung { get; set; }
		[CommandParameter]
		public bool AbgeschlossenMitZaehler { get; set; }

		public DateTime? AngelegtAm { get; private set; }
		public DateTime AngelegtAm_OL => AngelegtAm ?? default(DateTime);

		public string FotoPfad { get; private set; }
		public DateTime? FotoAngelegtAm { get; private set; }
		public string AuftragsAbschluss { get; private set; }
		public DateTime? MDEUebertragenAm { get; private set; }
		public string MDEUebertragenVon { get; private set; }
		public string MDEUebertragenGeraet { get; private set; }
		public bool? MDEInitialBeleg { get; private set; }
		public string MDETransactionID { get; private set; }

		public string BearbeiterNummer {
			get { return bearbeiterNummer; }
			set {
				bearbeiterNummer = value;
				// A number that is not a key in Mitarbeiter leaves Bearbeiter null while the
				// number itself is kept. Empty or whitespace input clears Bearbeiter.
				bearbeiter = string.IsNullOrWhiteSpace(value) ? null : Mitarbeiter.Element(value);
			}
		}
		public string BearbeiterNummerOld { get; private set; }

		public Mitarbeiter Bearbeiter {
			get { return bearbeiter; }
			set {
				bearbeiter = value;
				// Assigning null clears the number as well.
				bearbeiterNummer = value?.Nummer;
			}
		}

		public MDESyncStatus MDESyncStatus { get; private set; }
		public MDESyncStatus MDESyncStatus_OL => MDESyncStatus;

		public bool AnMDEUebergeben { get; set; }
		public bool AnTomTomUebergeben { get; set; }

		public MitarbeiterCollection Mitarbeiter { get; private set; }
		public ObjektCollection Objekte { get; private set; }

		public Beleg Beleg { get; private set; }
		public AbfBeleg Beleg_OL { get; private set; }

		#endregion Eigenschaften

		#region Initialisierung

		public Serviceauftrag() {
			// Both collections start empty, and every later assignment also creates a new
			// collection, so they are never null.
			Mitarbeiter = new MitarbeiterCollection();
			Objekte = new ObjektCollection();
		}

		public Serviceauftrag(Beleg _Beleg) : this() {
			// From here on, BelID returns the Beleg's Handle.
			Beleg = _Beleg;
		}

		public void Init_OL(Sagede.OfficeLine.Interop90.Mandant _Mandant) {
			OLStartBase.InitCoreMandant(_Mandant);
		}

		#endregion Initialisierung

		#region Methoden

		internal void Load(IGenericReader _Reader) {
			ID = _Reader.GetInt32("ID");
			// The value is stored in belID, but while a Beleg is held the getter still returns the
			// Beleg's Handle.
			BelID = _Reader.GetInt32("BelID");
			StatusID = _Reader.GetInt32("StatusID");
			EinsatzzeitVon = _Reader.GetNullableDateTime("EinsatzzeitVon");
			EinsatzzeitBis = _Reader.GetNullableDateTime("EinsatzzeitBis");
			Ansprechpartner = _Reader.GetString("AnsprechpartnerVorOrt");
			AnsprechpartnerTelefon = _Reader.GetString("AnsprechpartnerVorOrtTelefon");
			AnsprechpartnerEmail = _Reader.GetString("AnsprechpartnerVorOrtEmail");
			AnsprechpartnerBemerkung = _Reader.GetString("AnsprechpartnerVorOrtBemerkung");
			Anfahrtsinfos = _Reader.GetString("Anfahrtsinfos");
			Prioritaet = _Reader.GetString("Prioritaet");
			Zeitraum = _Reader.GetString("Zeitraum");
			AngelegtAm = _Reader.GetNullableDateTime("AngelegtAm");
			ServiceArt = _Reader.GetString("ServiceArt");
			AusfallzeitVon = _Reader.GetNullableDateTime("AusfallStart");
			AusfallzeitBis = _Reader.GetNullableDateTime("AusfallEnde");
			AusfallSchwere = _Reader.GetString("AusfallSchwere");
			Leistung = _Reader.GetString("Leistung");
			PlatzIDTechnikerLager = _Reader.GetNullableInt32("PlatzIDTechnikerlager");
			Berechnen = _Reader.GetValue("Berechnen")?.ToString();
			BerechnenText = _Reader.GetString("BerechnenText");
			MDEUebertragenAm = _Reader.GetNullableDateTime("MDEUebertragenAm");
			MDEUebertragenVon = _Reader.GetString("MDEUebertragenVon");
			MDEUebertragenGeraet = _Reader.GetValue("MDEUebertragenGeraet")?.ToString();
			// This value is kept nullable, while AbgeschlossenMitZaehler below turns null into
			// false.
			MDEInitialBeleg = _Reader.GetValue("MDEInitialBeleg").ToBool();
			MDETransactionID = _Reader.GetValue("MDETransactionID")?.ToString();
			FotoPfad = _Reader.GetString("FotoPfad");
			FotoAngelegtAm = _Reader.GetNullableDateTime("FotoAngelegtAm");
			AuftragsAbschluss = _Reader.GetValue("AuftragsAbschluss")?.ToString();
			AuswahlObjektnummer = _Reader.GetString("AuswahlObjektnummer");
			AbgeschlossenAm = _Reader.GetNullableDateTime("AbgeschlossenAm");
			AbgeschlossenVon = _Reader.GetString("AbgeschlossenVon");
			AbgeschlossenBemerkung = _Reader.GetString("AbgeschlossenBemerkung");
			AbgeschlossenMitZaehler = _Reader.GetValue("AbgeschlossenMitZaehler").ToBool() ?? false;
			// The field is set directly because the setter would look the number up in the
			// Mitarbeiter collection, which is only rebuilt further down.
			bearbeiterNummer = _Reader.GetString("BearbeiterNummer");
			// A null column gives MDESyncStatus.Undefiniert.
			MDESyncStatus = (MDESyncStatus)(_Reader.GetValue("MDESyncStatus").ToInt() ?? (int)MDESyncStatus.Undefiniert);

			// The Old values are taken before anything can change StatusID or BearbeiterNummer,
			// and nothing else sets them.
			StatusIDOld = StatusID;
			BearbeiterNummerOld = BearbeiterNummer;

			Mitarbeiter = new MitarbeiterCollection(AppCore.DBLayerSM.GetServiceauftragMitarbeiter(this));
			// Runs the setter again so that Bearbeiter is resolved against the collection just
			// loaded; if the number is not in it, Bearbeiter stays null.
			BearbeiterNummer = bearbeiterNummer;
			Objekte = new ObjektCollection(AppCore.DBLayerSM.GetServiceauftragObjekte(this));
			// Each object then loads its checklists, and each saved checklist loads its positions,
			// so the whole tree is read in one Load.
			foreach (ServiceauftragObjekt _Objekt in Objekte) _Objekt.LoadChecklisten();
		}

		public void Update(int _ID, DateTime _AngelegtAm) {
			ID = _ID;
			AngelegtAm = _AngelegtAm;
		}

		public void Create_OL(AbfBeleg _Beleg) {
			Beleg_OL = _Beleg;
			// The cast throws InvalidCastException when the document object is not a Beleg.
			Beleg = (Beleg)_Beleg;
			Mitarbeiter = new MitarbeiterCollection();
			Objekte = new ObjektCollection();
			// The order starts on the first status marked as initial; First throws when there is
			// none.
			StatusID = AppCore.DBLayerSM.GetStatusList(_IstInitial: true).First().ID;
		}

		public void LoadBeleg_OL(AbfBeleg _Beleg) {
			Beleg_OL = _Beleg;
			Beleg = (Beleg)_Beleg;
			Mitarbeiter = new MitarbeiterCollection();
			Objekte = new ObjektCollection();
			// Beleg is set first, so from this point BelID returns the document's Handle.
			AppCore.DBLayerSM.LoadServiceauftrag(this);
		}

		public void LoadBelID_OL(int _BelID, bool _SageBelegLaden) {
			// Beleg is replaced only when _SageBelegLaden is true, and a failed Load of it throws
			// with the BelID.
			AppCore.DBLayerSM.LoadServiceauftrag(this, _BelID);
			if (_SageBelegLaden) {
				Beleg = new Beleg(AppCore.Mandant);
				if (!Beleg.Load(_BelID)) throw new Exception(string.Format("Beleg mit der BelID {0} wurde nicht gefunden", _BelID));
			}
		}

		public void LoadID_OL(int _ID, bool _SageBelegLaden) {
			int? _BelID = AppCore.DBLayerSM.GetBelIDFromID(_ID);
			// An ID without a matching order throws instead of loading.
			if (_BelID == null) throw new Exception(string.Format("Serviceauftrag mit der ID {0} wurde nicht gefunden", _ID));
			LoadBelID_OL(_BelID.Value, _SageBelegLaden);
		}

		/// <summary> Speichert und lädt neu, damit die Änderungsprotokolle wieder leer sind </summary>
		public void Save(bool _BelegSpeichern) {
			AppCore.DBLayerSM.SaveServiceauftrag(this, _BelegSpeichern);
			// Reloads by BelID, which for a held Beleg is its Handle as it stands after the save.
			AppCore.DBLayerSM.LoadServiceauftrag(this, BelID);
		}

		#endregion Methoden
	}
}
