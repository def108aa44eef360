/*
 * Declares document creation for billing and cash: Init supplies the Mandant, and both creation
 * methods return a bool.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Tourenuebersicht.Functions
{
    public interface IFBelegeErstellen
    {
        bool AbrechnungsbelegErstellen(
            System.DateTime _Belegdatum
            , int _FuellzettelPeriode
            , int _Druckprozess
            , string _KtoVon
            , string _KtoBis
            , bool _GruppierungLieferadresse
            , bool _GruppierungObjektnummer
            , bool _GruppierungFuellzettel
        );

        /// <summary>
        /// _ProtokollTyp and _ShowDialog are optional, and C# bakes their defaults, 0 and true,
        /// into each call site, so changing a default requires rebuilding the callers.
        /// </summary>
        bool BargeldbelegeErstellen(
            System.DateTime _Belegdatum
            , int _Druckprozess
            , bool _GruppierungPeriode
            , bool _GruppierungLieferadresse
            , System.DateTime _DatumVon
            , System.DateTime _DatumBis
            , int _ProtokollTyp = 0
            , bool _ShowDialog = true
        );

        void Init(
            Mandant _Mandant
        );
    }
}
