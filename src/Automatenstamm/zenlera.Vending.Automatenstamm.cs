/*
 * Declares the contracts of the vending machine master-data module. These cover tool calls and a
 * three-way search result, plus read-only views over machines, their containers, fill articles,
 * selections and counters. Collections are exposed as a count property with an index getter rather
 * than as lists. Many decimal members are marshalled as COM Currency. Several contracts offer two
 * initialisations: InitOL takes an Interop90 client, Init an Engine client.
 */
using System;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Automatenstamm
{
	public interface ITools
	{
		void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant);
		bool FuellartikelPreiseAktualisieren(string _Kto, string _Objektnummer = null);
		/// <summary>
		/// COM Currency is a 64-bit integer scaled by 10,000, so values cross the boundary with at
		/// most four decimal places.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Currency)]
		decimal GetAutomatArtikelVerbrauch(string _Objektnummer, string _Artikelnummer, int _Zeitraum, int _Periode = 0);
		bool ZaehlerVersionErstellen(string _Objektnummer, int _ZaehlerID);
	}

	/// <summary>
	/// The numeric values are fixed explicitly, so callers comparing raw integers get 0, 1 or 2
	/// regardless of member order.
	/// </summary>
	public enum SearchResult : int
	{
		Found = 0,
		FoundMultiple = 1,
		NotFound = 2
	}
}

namespace zenlera.Vending.Automatenstamm.Interfaces
{
    public interface IAnwahl
    {
        string AnwahlBezeichnung { get; }
        string ReferenzTelemetrie { get; }
        string Bemerkung { get; }
        decimal Kapazitaet { [return: MarshalAs(UnmanagedType.Currency)] get; }
        int BehaelterTyp { get; }

    }

    public interface IAutomat
    {
        string Objektnummer { get; }
        string Kennung { get; }
        string Bezeichnung { get; }
        string Kategorie { get; }
        string Kunde { get; }
        int Adresse { get; }
        string Artikelnummer { get; }
        string Standort { get; }
        ErfassungFuellartikel ErfassungFuellartikel { get; }
        FuellartikelSortierung FuellartikelSortierung { get; }
        string Befueller { get; }
        int Verkaufstage { get; }
        int CountFuellartikel { get; }
        /// <summary>
        /// Used together with CountFuellartikel to walk the fill articles; GetBehaelter pairs with
        /// CountBehaelter the same way.
        /// </summary>
        Automatenstamm.Models.Fuellartikel GetFuellartikel(int idx);
        int CountBehaelter { get; }
        Automatenstamm.Models.Behaelter GetBehaelter(int idx);
        /// <summary>
        /// Both members are typed as object, so callers must cast the result.
        /// </summary>
        object Basisartikel { get; }
        object KritischenArtikel { get; }
    }

    /// <summary>
    /// Marked COM-visible explicitly, like IAutomatSeriennummern below.
    /// </summary>
    [ComVisible(true)]
    public interface IAutomatSeriennummer
	{
		string Objektnummer { get; set; }
		string Seriennummer { get; set; }
	}

    [ComVisible(true)]
    public interface IAutomatSeriennummern
	{
		/// <summary>
		/// The indexer and Count together allow enumeration; Add, Remove and Clear change the same
		/// list.
		/// </summary>
		Models.AutomatSeriennummer this[int index] { get; }

		int Count { get; }

		string VorlageObjektnummer { get; set; }

		bool VorlageKundeKopieren { get; set; }

		void Add(Models.AutomatSeriennummer item);
		void Clear();
		void Remove(Models.AutomatSeriennummer item);
		string ToJSON();
	}

    /// <summary>
    /// Carries the same members as IFuellartikel, plus BehaelterBezeichnung and BehaelterTyp.
    /// </summary>
    public interface IBehaelter
	{
		string BehaelterBezeichnung { get; }
		int BehaelterTyp { get; }
		Automatenstamm.Models.Automat Parent { get; }
		string Objektnummer { get; }
		string Artikelnummer { get; }
		string Bezeichnung1 { get; }
		string Bezeichnung2 { get; }
		string Matchcode { get; }
		string BME { get; }
		string VKME { get; }
		int NksBME { get; }
		int NksVKME { get; }
		decimal UmrechnungVKME { [return: MarshalAs(UnmanagedType.Currency)] get; }
		bool IstBasis { get; }
		int CountAnwahl { get; }
		Automatenstamm.Models.Anwahl GetAnwahl(int idx);
		decimal VerbrauchProMonat { [return: MarshalAs(UnmanagedType.Currency)] get; }
		decimal VerbrauchProTag { [return: MarshalAs(UnmanagedType.Currency)] get; }
		decimal LeerNachTage { [return: MarshalAs(UnmanagedType.Currency)] get; }
		decimal VorschlagMengeAlt { [return: MarshalAs(UnmanagedType.Currency)] get; }
		/// <summary>
		/// The only writable member; both the getter and the setter use Currency marshalling.
		/// </summary>
		decimal VorschlagMengeNeu { [return: MarshalAs(UnmanagedType.Currency)] get; [param: MarshalAs(UnmanagedType.Currency)] set; }
		decimal Kapazitaet { [return: MarshalAs(UnmanagedType.Currency)] get; }
		bool HatRezeptur { get; }
	}

	public interface IFuellartikel
	{
		Automatenstamm.Models.Automat Parent { get; }
		string Objektnummer { get; }
		string Artikelnummer { get; }
		string Bezeichnung1 { get; }
		string Bezeichnung2 { get; }
		string Matchcode { get; }
		string BME { get; }
		string VKME { get; }
		int NksBME { get; }
		int NksVKME { get; }
		decimal UmrechnungVKME { [return: MarshalAs(UnmanagedType.Currency)] get; }
		bool IstBasis { get; }
		int CountAnwahl { get; }
		Automatenstamm.Models.Anwahl GetAnwahl(int idx);
		decimal VerbrauchProMonat { [return: MarshalAs(UnmanagedType.Currency)] get; }
		decimal VerbrauchProTag { [return: MarshalAs(UnmanagedType.Currency)] get; }
		decimal LeerNachTage { [return: MarshalAs(UnmanagedType.Currency)] get; }
		decimal VorschlagMengeAlt { [return: MarshalAs(UnmanagedType.Currency)] get; }
		decimal VorschlagMengeNeu { [return: MarshalAs(UnmanagedType.Currency)] get; [param: MarshalAs(UnmanagedType.Currency)] set; }
		decimal Kapazitaet { [return: MarshalAs(UnmanagedType.Currency)] get; }
		bool HatRezeptur { get; }
	}

	public interface IOLStart
	{
		/// <summary>
		/// Each method opens a dialog for a client and reports the outcome as a bool.
		/// </summary>
		bool ShowAnwahlenBearbeitenOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _AccessHandleID, string _Objektnummer);
		bool ShowZaehlerstaendeBearbeitenOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _AccessHandleID, string _Objektnummer);
		bool ShowZaehlerstandserfassungOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, string Objektnummer = null);
		bool ShowZaehlerstandserfassungWKVOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, int _WKVVerlaufID);
		bool ShowTauschFuellartikelOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, string _Objektkennung = null);
	}

	public interface IRhythmusoptimierung
	{
		int CountAutomat { get; }
		Automatenstamm.Models.Automat GetAutomat(int idx);
		void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant);
		void Init(Sagede.OfficeLine.Engine.Mandant _Mandant);
		/// <summary>
		/// Each filter is given as a from/to pair of strings; Objektgruppe is the only single
		/// value.
		/// </summary>
		bool Load(string _ObjektVon, string _ObjektBis, string _Objektgruppe, string _KundeVon, string _KundeBis, string _TourVon, string _TourBis, string _MitarbeiterVon, string _MitarbeiterBis, string _ArtikelVon, string _ArtikelBis);
		bool Recalc();
	}

	/// <summary>
	/// Hidden from COM. Its numeric and date members are nullable, so a counter can lack an
	/// interval, reading or date.
	/// </summary>
	[ComVisible(false)]
	public interface IZaehler
	{
		string Bezeichnung { get; }
		short? Intervall { get; }
		string IntervallTyp { get; }
		int ZaehlerID { get; }
		decimal? Zaehlerstand { get; }
		DateTime? Datum { get; }
		string Bemerkung { get; }
	}
}
