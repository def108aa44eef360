/*
 * Central static entry point of the add-in: it holds the current Mandant, which every member here
 * reads, and one shared instance of each database layer. Preferences are read and written for the
 * current user under fixed application keys, with either a string or an object's type name as
 * context. The search helpers open a modal dialog and return its selection, or null when the
 * dialog ends without a true result. ValidateAutomat combines a lookup through the machine layer
 * with these dialogs to turn typed input into one machine number.
 */
using zenlera.Vending.Datensatzsuche.Models;
using zenlera.Vending.Datensatzsuche.ViewModels;
using zenlera.Vending.Datensatzsuche.Views;
using zenlera.Vending.Automatenstamm;
using zenlera.Vending.DBLayers;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegEngine;
using System;

namespace zenlera.Vending.Core
{
    public static class AppCore
    {
        /// <summary>
        /// Must be assigned before any other member is used; ConnID, the preference helpers and
        /// ValidateAutomat all dereference it and throw a NullReferenceException while it is null.
        /// </summary>
        public static Mandant Mandant = null;

        /// <summary>
        /// Liefert Zugriff auf gelagerte statische Funktionen und SQL-Statements
        /// </summary>
        public static readonly General DBLayerG = new General();
        /// <summary>
        /// Liefert Zugriff auf gelagerte statische Funktionen und SQL-Statements
        /// </summary>
        public static readonly Service DBLayerSM = new Service();
        /// <summary>
        /// Liefert Zugriff auf gelagerte statische Funktionen und SQL-Statements des Automatenstamms
        /// </summary>
        public static readonly Automat DBLayerAT = new Automat();
        /// <summary>
        /// Liefert Zugriff auf gelagerte statische Funktionen und SQL-Statements des Füllzettels an den Automaten
        /// </summary>
        public static readonly DBLayers.Fuellzettel DBLayerFZ = new DBLayers.Fuellzettel();
        /// <summary>
        /// Liefert Zugriff auf gelagerte statische Funktionen und SQL-Statements aller Vertragsarten
        /// </summary>
        public static readonly DBLayers.Vertrag DBLayerV = new DBLayers.Vertrag();

        /// <summary>
        /// Gibt die aktuelle Connection-ID dieses Benutzers zurück
        /// </summary>
        public static int ConnID
        {
            // The first read sits in a try whose exception is swallowed; the second read is
            // outside it, so if that read throws as well, the exception reaches the caller.
            get
            {
                try
                {
                    int dummy = Mandant.MultiUserServiceMain.ConnectionId;
                }
                catch
                {
                }
                return Mandant.MultiUserServiceMain.ConnectionId;
            }
        }

        /// <summary>
        /// Gibt den Preference-Wert des aktuellen Benutzers für diese Anwendung zurück, ohne Berücksichtigung einer Gruppeneinstellung
        /// </summary>
        /// <param name="_Resource">Der Context, von dem das PrefRecord gelesen werden soll. Der Context kann frei benannt werden, sollte aber möglichst den Namen des Fensters o.ä. tragen, von dem aus diese Prop abgefragt wird.</param>
        /// <param name="_Property">Identifikation der Einstellung</param>
        /// <param name="_Default">Standardwert, der zurückgegeben wird, falls kein Preferencerecord gefunden wird</param>
        /// <returns>Zeichenkette der Einstellung oder Default</returns>
        public static string GetPreference(string _Resource, string _Property, string _Default = null)
        {
            // Every preference of the add-in is stored under the fixed pair "Abf" and
            // "netVending", so _Resource and _Property alone tell entries apart.
            return Mandant.Benutzer.GetPreference("Abf", "netVending", _Resource, _Property, _Default);
        }

        /// <summary>
        /// Gibt den Preference-Wert des aktuellen Benutzers für diese Anwendung zurück, ohne Berücksichtigung einer Gruppeneinstellung
        /// </summary>
        /// <param name="_Resource">Der Context, von dem das PrefRecord gelesen werden soll. Der Context kann frei benannt werden, sollte aber möglichst den Namen des Fensters o.ä. tragen, von dem aus diese Prop abgefragt wird.</param>
        /// <param name="_Property">Identifikation der Einstellung</param>
        /// <param name="_Default">Standardwert, der zurückgegeben wird, falls kein Preferencerecord gefunden wird</param>
        /// <returns>Zeichenkette der Einstellung oder Default</returns>
        public static string GetPreference(object _Resource, string _Property, string _Default = null)
        {
            // Null is rejected up front because the context name is taken from the runtime type.
            if (_Resource == null)
                throw new ArgumentNullException(nameof(_Resource));
            // Only the short type name is used, without namespace: an instance of vKundensuche
            // reads under the context "vKundensuche", and two types with the same name in
            // different namespaces share their settings.
            return GetPreference(_Resource.GetType().Name, _Property, _Default);
        }

        /// <summary>
        /// Setzt einen neuen Preference-Wert des aktuellen Benutzers für diese Anwendung
        /// </summary>
        /// <param name="_Resource">Der Context, von dem das PrefRecord gelesen werden soll. Der Context kann frei benannt werden, sollte aber möglichst den Namen des Fensters o.ä. tragen, von dem aus diese Prop abgefragt wird.</param>
        /// <param name="_Property">Identifikation der Einstellung</param>
        /// <param name="_Value">Wert, der gesetzt werden soll oder null, wenn der Wert entfernt werden soll</param>
        public static void SetPreference(string _Resource, string _Property, object _Value)
        {
            // Values are stored as their ToString text, so a value of 5 becomes "5", and a null
            // value is passed on as null.
            Mandant.Benutzer.SetPreference("Abf", "netVending", _Resource, _Property, _Value != null ? _Value.ToString() : null);
        }

        /// <summary>
        /// Setzt einen neuen Preference-Wert des aktuellen Benutzers für diese Anwendung
        /// </summary>
        /// <param name="_Resource">Der Context, von dem das PrefRecord gelesen werden soll. Der Context kann frei benannt werden, sollte aber möglichst den Namen des Fensters o.ä. tragen, von dem aus diese Prop abgefragt wird.</param>
        /// <param name="_Property">Identifikation der Einstellung</param>
        /// <param name="_Value">Wert, der gesetzt werden soll oder null, wenn der Wert entfernt werden soll</param>
        public static void SetPreference(object _Resource, string _Property, object _Value)
        {
            if (_Resource == null)
                throw new ArgumentNullException(nameof(_Resource));
            // Uses the same type-name context as the object overload of GetPreference, so a window
            // can write and later read back its settings by passing itself.
            SetPreference(_Resource.GetType().Name, _Property, _Value);
        }

        /// <summary>
        /// Lässt den Benutzer einen Automaten aus der Datenbank auswählen, aus der ausschließlich die Objektnummer ermittelt und zurückgegeben wird.
        /// </summary>
        /// <returns>Objektnummer des ausgewählten Automaten oder null, wenn abgebrochen</returns>
        public static string OpenAutomatenSuche()
        {
            // This overload calls ShowDialog(null), so no search text is given, and only the
            // Objektnummer of the selection is returned.
            vAutomatensuche fm = new vAutomatensuche();
            // ShowDialog returns a nullable bool; only true counts as a selection, while false or
            // null makes the method return null.
            if (fm.ShowDialog(null) == true)
                return fm.SelectedKey.Objektnummer;
            else
                return null;
        }


        /// <summary>
        /// Lässt den Benutzer einen Automaten aus der Datenbank suchen und wählen.
        /// </summary>
        /// <param name="_Matchcode">In der Datenbank nach dieser Kennung suchen oder null für alle</param>
        /// <returns>Der ausgewählte Automat oder null, wenn abgebrochen</returns>
        public static Datensatzsuche.Models.vmAutomat OpenAutomatenSuche(string _Matchcode)
        {
            // A one-argument call binds here rather than to the next overload, because C# prefers
            // the candidate that needs no default value; both search by Automatenkennung without a
            // where clause.
            return OpenAutomatenSuche(_Matchcode, vmAutomatensuche.FilterArten.Automatenkennung, null);
        }


        /// <summary>
        /// Lässt den Benutzer einen Automaten aus der Datenbank suchen und wählen.
        /// </summary>
        /// <param name="_Matchcode">In der Datenbank nach dieser Kennung suchen oder null für alle</param>
        /// <param name="_WhereClause">Where-Klausel für die Anzeige der Datenbankeinträge oder null</param>
        /// <returns>Der ausgewählte Automat oder null, wenn abgebrochen</returns>
        public static Datensatzsuche.Models.vmAutomat OpenAutomatenSuche(string _Matchcode, string _WhereClause = null)
        {
            return OpenAutomatenSuche(_Matchcode, vmAutomatensuche.FilterArten.Automatenkennung, _WhereClause);
        }


        /// <summary>
        /// Lässt den Benutzer einen Automaten aus der Datenbank suchen und wählen.
        /// </summary>
        /// <param name="_Matchcode">In der Datenbank nach dieser Kennung suchen oder null für alle</param>
        /// <param name="_WhereClause">Where-Klausel für die Anzeige der Datenbankeinträge oder null</param>
        /// <param name="_FilterArt">Art der Suche</param>
        /// <returns>Der ausgewählte Automat oder null, wenn abgebrochen</returns>
        public static Datensatzsuche.Models.vmAutomat OpenAutomatenSuche(string _Matchcode, vmAutomatensuche.FilterArten _FilterArt, string _WhereClause = null)
        {
            vAutomatensuche fm = new vAutomatensuche();
            // _WhereClause limits the rows the dialog can show, while _Matchcode and _FilterArt
            // set the search text and what it is compared against.
            if (fm.ShowDialog(_Matchcode, _FilterArt, _WhereClause) == true)
                return fm.SelectedKey;
            else
                return null;
        }

        /// <summary>
        /// Lässt den Benutzer einen Kunden aus der Datenbank wählen, aus der ausschließlich die Nummer ermittelt wird
        /// </summary>
        /// <param name="_Matchcode">In der Datenbank nach dieser Kennung suchen</param>
        /// <returns>Kundenmodel</returns>
        public static Kunde OpenKundensuche(string _Matchcode, string _WhereClause = null)
        {
            // Same pattern as the machine search: the dialog's SelectedKey is returned only when
            // ShowDialog yields true.
            vKundensuche fm = new vKundensuche();
            if (fm.ShowDialog(_Matchcode, _WhereClause) == true)
                return fm.SelectedKey;
            else
                return null;
        }

        /// <summary>
        /// Lässt den Benutzer eine Adresse aus der Datenbank wählen
        /// </summary>
        /// <param name="_Matchcode">In der Datenbank nach dieser Kennung suchen</param>
        /// <returns>Adressenmodel</returns>
        public static Adresse OpenAdressensuche(string _Matchcode, string _WhereClause = null)
        {
            // Returns the Adresse model picked in the dialog, or null when the dialog closes
            // without a true result.
            vAdressensuche fm = new vAdressensuche();
            if (fm.ShowDialog(_Matchcode, _WhereClause) == true)
                return fm.SelectedKey;
            else
                return null;
        }

        /// <summary>
        /// Prüft die Eingabe des Suchfeldes für Automaten auf Korrektheit und gibt die erste gefundene Objektnummer zurück.
        /// </summary>
        public static string ValidateAutomat(string _Matchcode)
        {
            // Turns typed text into one Objektnummer. If FindAutomat reports a single hit with a
            // number, that number is returned without any dialog. Several hits open the dialog
            // filtered by the filter kind FindAutomat reported. No hit opens the dialog searching
            // by Automatenkennung.
            string foundCode = null;
            vmAutomatensuche.FilterArten? suche;

            var result = DBLayerAT.FindAutomat(out foundCode, out suche, _Matchcode);
            if ((result == SearchResult.Found) && (foundCode != null))
                return foundCode;

            // Several hits without a reported filter kind skip the dialog and fall through to
            // null.
            if ((result == SearchResult.FoundMultiple) && (suche != null))
            {
                vmAutomat f = OpenAutomatenSuche(_Matchcode, suche.Value);
                if (f != null)
                    return f.Objektnummer;
            }

            // The dialog receives the unmatched text as its search term.
            if (result == SearchResult.NotFound)
            {
                vmAutomat f = OpenAutomatenSuche(_Matchcode);
                if (f != null)
                    return f.Objektnummer;
            }

            // Reached for any other search result or when a dialog is cancelled, so callers must
            // handle null.
            return null;
        }
    }
}
