/*
 * Declares the service order, its objects and its status. An order wraps an AbfBeleg from the
 * BelegEngine interop; it can be created from one, loaded from one, loaded by _BelID or by its own
 * ID, and is written by Save. It holds a Bearbeiter, a MitarbeiterCollection, an ObjektCollection
 * and a Status, and each object holds checklists and a Zustand.
 */
namespace zenlera.Vending.Servicemanagement.Interfaces
{
    using System;
    using Models;
    using Sagede.OfficeLine.Interop90;
    using Sagede.OfficeLine.Wawi.BelegEngine.Interop90;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComVisible(true) makes the order contract callable from COM, as with IStatus below.
    /// </summary>
    [ComVisible(true)]
    public interface IServiceauftrag
    {
        //
        // Eigenschaften
        //
        string Anfahrtsinfos { get; set; }
        DateTime AngelegtAm_OL { get; }
        bool AnMDEUebergeben { get; set; }
        bool AnTomTomUebergeben { get; set; }
        string Ansprechpartner { get; set; }
        string AnsprechpartnerBemerkung { get; set; }
        string AnsprechpartnerEmail { get; set; }
        string AnsprechpartnerTelefon { get; set; }
        string AusfallSchwere { get; set; }
        DateTime AusfallzeitBis_OL { get; set; }
        DateTime AusfallzeitVon_OL { get; set; }
        string AuswahlObjektnummer { get; set; }
        Mitarbeiter Bearbeiter { get; set; }
        /// <summary>
        /// BearbeiterNummerOld, StatusIDOld_OL and StatusOld are read-only next to their settable
        /// counterparts, so callers see both the current value and the Old value.
        /// </summary>
        string BearbeiterNummer { get; set; }
        string BearbeiterNummerOld { get; }
        AbfBeleg Beleg_OL { get; }
        string Berechnen { get; set; }
        string BerechnenText { get; set; }
        DateTime EinsatzzeitBis_OL { get; set; }
        DateTime EinsatzzeitVon_OL { get; set; }
        string FotoPfad { get; }
        int ID_OL { get; }
        string Leistung { get; set; }
        MDESyncStatus MDESyncStatus_OL { get; }
        MitarbeiterCollection Mitarbeiter { get; }
        ObjektCollection Objekte { get; }
        int PlatzIDTechnikerLager_OL { get; set; }
        string Prioritaet { get; set; }
        string ServiceArt { get; set; }
        Status Status { get; }
        int StatusID { get; set; }
        int StatusIDOld_OL { get; }
        Status StatusOld { get; }
        string Zeitraum { get; set; }

        //
        // Methoden
        //
        void Create_OL(
            AbfBeleg _Beleg
        );

        void Init_OL(
            Mandant _Mandant
        );

        void LoadBeleg_OL(
            AbfBeleg _Beleg
        );
        /// <summary>
        /// Both ID-based loaders take a _SageBelegLaden flag, while LoadBeleg_OL receives an
        /// AbfBeleg directly.
        /// </summary>
        void LoadBelID_OL(
            int _BelID
            , bool _SageBelegLaden
        );
        void LoadID_OL(
            int _ID
            , bool _SageBelegLaden
        );

        /// <summary>
        /// Save has one flag, _BelegSpeichern, and returns nothing, so the signature does not
        /// report success.
        /// </summary>
        void Save(
            bool _BelegSpeichern
        );
    }

    public interface IServiceauftragObjekt
    {
        //
        // Eigenschaften
        //
        DateTime AngelegtAm_OL { get; }
        string Bemerkung { get; set; }
        ChecklisteCollection Checklisten { get; }
        string Einsatzort { get; set; }
        string FehlerAufgabe { get; set; }
        bool FehlerBehoben_OL { get; set; }
        string FehlerNummer { get; set; }
        int ID_OL { get; }
        /// <summary>
        /// IstBelegObjekt is read-only and pairs by name with the BelegObjekt member of
        /// IObjektCollection.
        /// </summary>
        bool IstBelegObjekt { get; }
        string Objektnummer { get; }
        string Protokoll { get; set; }
        int Sortierung_OL { get; set; }
        string Ursache { get; set; }
        bool UrsacheGefunden_OL { get; set; }
        string UrsacheNummer { get; set; }
        /// <summary>
        /// Zustand_OL uses the Zustand enum from Enum.cs, whose 0 member is Undefiniert.
        /// </summary>
        Zustand Zustand_OL { get; set; }

        //
        // Methoden
        //
        void Init_OL(
            Mandant _Mandant
        );
        void Create_OL(
            string _Objektnummer
        );
    }

    [ComVisible(true)]
    public interface IStatus
    {
        //
        // Eigenschaften
        //
        string Bezeichnung { get; }
        int ID { get; }
        /// <summary>
        /// IstInitial and IstEnde are separate flags, so the interface allows a status to have
        /// both, one or neither.
        /// </summary>
        bool IstEnde { get; }
        bool IstInitial { get; }
    }
}
