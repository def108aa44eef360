/*
 * Declares the kinds of contract change and a tools contract whose method returns a Kopftext
 * string for a _VertragID built from a _Template.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Vertragsverwaltung
{
    /// <summary>
    /// Values run 0–4, then 10–12, with 99 for ManuellerEintrag.
    /// </summary>
    public enum VertragAenderungTyp
    {
        Vertragsaenderung = 0,
        Kuendigung = 1,
        KuendigungWiderrufen = 2,
        ManuelleVertragsverlaengerung = 3,
        Kundenwechsel = 4,
        AutomatAufstellung = 10,
        AutomatAbholung = 11,
        AutomatZuordnung = 12,
        ManuellerEintrag = 99,
    }

    public interface ITools
    {
        string GetVertragAbrechnungKopftext(
            int _VertragID
            , string _Template
            , bool _LeerenBlockEntfernen
        );

        void InitOL(
            Mandant _Mandant
        );
    }
}
