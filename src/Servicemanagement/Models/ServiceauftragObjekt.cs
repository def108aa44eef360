/*
 * One object of a service order: either an object given by Objektnummer or the order's own
 * Beleg-Objekt, which has no number. The reader constructor fills a stored object, while Create_OL
 * and the string constructor set the number for a new one, and Update sets ID and AngelegtAm.
 * LoadChecklisten replaces the checklist collection with the stored checklists and loads each
 * one's positions. Several nullable fields have _OL counterparts that map null to a default value
 * and back.
 */
using System;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Interfaces;

namespace zenlera.Vending.Servicemanagement.Models {

	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class ServiceauftragObjekt : IServiceauftragObjekt {

		#region Eigenschaften

		[CommandParameter]
		public int? ID { get; private set; }
		public int ID_OL => ID ?? 0;

		[CommandParameter]
		public string Objektnummer { get; private set; }

		[CommandParameter]
		public int? Sortierung { get; set; }
		/// <summary>
		/// Writing 0 stores null, so sort position 0 and unset read back the same.
		/// </summary>
		public int Sortierung_OL { get { return Sortierung ?? 0; } set { Sortierung = value == 0 ? (int?)null : value; } }

		[CommandParameter]
		public string FehlerAufgabe { get; set; }
		[CommandParameter]
		public string FehlerNummer { get; set; }

		[CommandParameter]
		public bool? FehlerBehoben { get; set; }
		/// <summary>
		/// Writing false stores null, so false and unset cannot be told apart; UrsacheGefunden_OL
		/// below works the same way.
		/// </summary>
		public bool FehlerBehoben_OL { get { return FehlerBehoben ?? false; } set { FehlerBehoben = value ? true : (bool?)null; } }

		[CommandParameter]
		public string Bemerkung { get; set; }
		[CommandParameter]
		public string Protokoll { get; set; }
		[CommandParameter]
		public string Ursache { get; set; }
		[CommandParameter]
		public string UrsacheNummer { get; set; }

		[CommandParameter]
		public bool? UrsacheGefunden { get; set; }
		public bool UrsacheGefunden_OL { get { return UrsacheGefunden ?? false; } set { UrsacheGefunden = value ? true : (bool?)null; } }

		[CommandParameter]
		public Zustand? Zustand { get; set; }
		/// <summary>
		/// Null reads as Zustand.Undefiniert, and writing Undefiniert stores null.
		/// </summary>
		public Zustand Zustand_OL { get { return Zustand ?? Servicemanagement.Zustand.Undefiniert; } set { Zustand = value == Servicemanagement.Zustand.Undefiniert ? (Zustand?)null : value; } }

		[CommandParameter]
		public string Einsatzort { get; set; }
		[CommandParameter]
		public bool? Garantiefall { get; set; }
		[CommandParameter]
		public string GarantiefallText { get; set; }

		/// <summary>
		/// Only the reader constructor sets these two values, so they are null on a new object.
		/// </summary>
		public DateTime? DGUV3Pruefdatum { get; private set; }
		public bool? HatDGUV3Bestanden { get; private set; }

		public DateTime? AngelegtAm { get; private set; }
		public DateTime AngelegtAm_OL => AngelegtAm ?? default(DateTime);

		/// <summary>
		/// True when Objektnummer is null, empty or whitespace, as it is for an object made with
		/// the parameterless constructor.
		/// </summary>
		public bool IstBelegObjekt => string.IsNullOrWhiteSpace(Objektnummer);

		/// <summary>
		/// Starts empty, so a new object has an empty checklist collection rather than a null one.
		/// </summary>
		public ChecklisteCollection Checklisten { get; private set; } = new ChecklisteCollection();

		#endregion Eigenschaften

		#region Initialisierung

		/// <summary> Das Beleg-Objekt (ohne Objektnummer) </summary>
		public ServiceauftragObjekt() {
		}

		public ServiceauftragObjekt(string _Objektnummer) {
			Objektnummer = _Objektnummer;
		}

		public ServiceauftragObjekt(IGenericReader _Reader) {
			ID = _Reader.GetInt32("ID");
			Objektnummer = _Reader.GetString("Objektnummer");
			Sortierung = _Reader.GetNullableInt32("Sortierung");
			FehlerAufgabe = _Reader.GetString("FehlerAufgabe");
			FehlerNummer = _Reader.GetString("FehlerNummer");
			FehlerBehoben = _Reader.GetNullableBoolean("FehlerBehoben");
			Bemerkung = _Reader.GetString("Bemerkung");
			Protokoll = _Reader.GetString("Protokoll");
			Ursache = _Reader.GetString("Ursache");
			UrsacheNummer = _Reader.GetString("UrsacheNummer");
			UrsacheGefunden = _Reader.GetNullableBoolean("UrsacheGefunden");
			// The column is read as an int and cast to Zustand, so stored numbers map directly to
			// Zustand members.
			Zustand = (Zustand?)_Reader.GetValue("Zustand").ToInt();
			Einsatzort = _Reader.GetString("Einsatzort");
			DGUV3Pruefdatum = _Reader.GetNullableDateTime("DGUV3Pruefdatum");
			HatDGUV3Bestanden = _Reader.GetNullableBoolean("HatDGUV3Bestanden");
			AngelegtAm = _Reader.GetNullableDateTime("AngelegtAm");
			Garantiefall = _Reader.GetNullableBoolean("Garantiefall");
			GarantiefallText = _Reader.GetString("GarantiefallText");
		}

		public void Init_OL(Sagede.OfficeLine.Interop90.Mandant _Mandant) {
			OLStartBase.InitCoreMandant(_Mandant);
		}

		public void Create_OL(string _Objektnummer) {
			Objektnummer = _Objektnummer;
		}

		#endregion Initialisierung

		#region Methoden

		/// <summary> Lädt die Checklisten eines gespeicherten Objekts samt Positionen </summary>
		internal void LoadChecklisten() {
			// Replaces the whole collection, dropping any checklists added since the last load.
			Checklisten = new ChecklisteCollection(AppCore.DBLayerSM.GetServiceauftragObjektChecklisten(this));
			// Each checklist loads its stored positions; a checklist without an ID is left as it
			// is.
			foreach (Checkliste _Checkliste in Checklisten) _Checkliste.LoadPositionen();
		}

		public void Update(int _ID, DateTime _AngelegtAm) {
			ID = _ID;
			AngelegtAm = _AngelegtAm;
		}

		#endregion Methoden
	}
}
