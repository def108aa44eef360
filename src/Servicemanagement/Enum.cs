/*
 * Defines the enums used by the Servicemanagement interfaces, such as Datentyp for checklist
 * positions and Zustand for service objects. Members carry explicit, often non-contiguous numbers,
 * so existing values must not shift when members are added.
 */
namespace zenlera.Vending.Servicemanagement
{
    /// <summary>
    /// Based on short rather than int; the values 1, 4, 5, 8 and 10 leave gaps, so a cast from an
    /// arbitrary short need not hit a named member.
    /// </summary>
    public enum Datentyp : short
    {
        JaNein = 1,
        GanzeZahl = 4,
        Festkomma = 5,
        Datum = 8,
        Text = 10
    }

    public enum FarbeTyp
    {
        Feiertag = 1,
        Urlaub = 2,
        Sonstiges = 3
    }

    /// <summary>
    /// Values come in blocks by kind (1–3, 10–11, 20–22, 30–31) with 99 for the rest.
    /// </summary>
    public enum HistorieTyp
    {
        Anlegen = 1,
        Aendern = 2,
        Statusaenderung = 3,
        MitarbeiterHinzufuegen = 10,
        MitarbeiterEntfernen = 11,
        BearbeiterSetzen = 20,
        BearbeiterAendern = 21,
        BearbeiterEntfernen = 22,
        ObjektHinzufuegen = 30,
        ObjektEntfernen = 31,
        Sonstiges = 99
    }

    public enum MDESyncStatus
    {
        Undefiniert = 0,
        FuerSynchBereit = 1,
        Sychronisiert = 2,
        InArbeit = 3,
        Erledigt = 4,
        Abgelehnt = 99
    }

    public enum Rundungsmoeglichkeiten
    {
        NichtRunden = 0,
        min5 = 5,
        min10 = 10,
        min15 = 15,
        min30 = 30,
        min60 = 60
    }

    public enum Zustand
    {
        Undefiniert = 0,
        Gut = 1,
        Akzeptabel = 2,
        Inakzeptabel = 3
    }
}
