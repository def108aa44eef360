using System;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Forms;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Engine;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Web;
using System.Collections.ObjectModel;
using Sagede.Shared.RealTimeData.Common;
using System.Linq;
using System.Drawing;
using System.Text.RegularExpressions;

namespace zenlera.Vending
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Versucht, den String in eine Nullable&lt;int> Wert umzuwandeln. Im Fehlerfall wird NULL zurückgegeben,
        /// andernfalls der jeweilige Wert.
        /// </summary>
        /// <param name="_str">String, der umgewandelt werden soll</param>
        /// <returns></returns>
        public static int? ToInt(this string _str)
        {
            if (_str == null) return null;
            int result = 0;
            if (Int32.TryParse(_str, out result)) return result;
            else return null;
        }
        /// <summary>
        /// Versucht, den String in einen Nullable&lt;int> Wert umzuwandeln. Im Fehlerfall wird NULL zurückgegeben,
        /// andernfalls der jeweilige Wert.
        /// </summary>
        /// <param name="_str">String, der umgewandelt werden soll</param>
        /// <returns></returns>
        public static int? ToShort(this string _str)
        {
            if (_str == null) return null;
            short result = 0;
            if (Int16.TryParse(_str, out result)) return result;
            else return null;
        }
        /// <summary>
        /// Wandelt einen String in den zugeordneten Long Value bzw NULL im Fehlerfall um
        /// </summary>
        /// <param name="_Str"></param>
        /// <returns></returns>
        public static long? ToLong(this string _Str)
        {
            if (_Str == null) return null;
            long result = 0;
            if (Int64.TryParse(_Str, out result)) return result;
            else return null;
        }
        /// <summary>
        /// Wandelt einen String in den zugeordneten Decimal Value bzw NULL im Fehlerfall um
        /// </summary>
        /// <param name="_Str"></param>
        /// <returns></returns>
        public static decimal? ToDecimal(this string _Str)
        {
            if (_Str == null) return null;
            decimal result;
            if (Decimal.TryParse(_Str, out result)) return result;
            else return null;
        }
        /// <summary>
        /// Versucht, das Objekt in eine Nullable&lt;decimal> Wert umzuwandeln. Im Fehlerfall wird NULL zurückgegeben,
        /// andernfalls der jeweilige Wert.
        /// </summary>
        /// <param name="_Value">Wert, der umgewandelt werden soll</param>
        /// <returns></returns>
        public static decimal? ToDecimal(this object _Value)
        {
            if (object.ReferenceEquals(_Value, null) || _Value == DBNull.Value) return null;
            else return _Value.ToString().ToDecimal();
        }
        /// <summary>
        /// Versucht, das Objekt in eine Nullable&lt;int> Wert umzuwandeln. Im Fehlerfall wird NULL zurückgegeben,
        /// andernfalls der jeweilige Wert.
        /// </summary>
        /// <param name="_Value">Wert, der umgewandelt werden soll</param>
        /// <returns></returns>
        public static int? ToInt(this object _Value)
        {
            if (object.ReferenceEquals(_Value, null) || object.ReferenceEquals(_Value, DBNull.Value)) return null;
            else return _Value.ToString().ToInt();
        }
        /// <summary>
        /// Versucht, den String in einen Nullable &lt;int> Wert umzuwandeln. Im Fehlerfall wird NULL zurückgegeben,
        /// andernfalls der jeweilige Wert.
        /// </summary>
        /// <param name="_Value">Wert, der umgewandelt werden soll</param>
        /// <returns></returns>
        public static int? ToShort(this object _Value)
        {
            if (object.ReferenceEquals(_Value, null) || object.ReferenceEquals(_Value, DBNull.Value)) return null;
            else return _Value.ToString().ToShort();
        }

        /// <summary>
        /// Wandelt true/false, 1/0 bzw den Wert der String Repräsentation eines C# Bool, sowie den Wert
        /// einer Access Ja/Nein Spalte in bool um.
        /// Im Fehlerfall wird NULL zurückgegeben.
        /// </summary>
        /// <param name="_Value"></param>
        /// <returns></returns>
        public static bool? ToBool(this object _Value)
        {
            if (object.ReferenceEquals(_Value, null) || object.ReferenceEquals(_Value, DBNull.Value)) return null;
            else
            {
                switch (_Value.ToString().ToUpperInvariant())
                {
                    case "TRUE":
                        return true;
                    case "FALSE":
                        return false;                        
                }
                
                return (_Value.ToString().ToInt().GetValueOrDefault(0) != 0);
            }
        }


        /// <summary>
        /// Hängt an einen String einen Suffix an, wenn dieser nicht schon vorhanden ist.
        /// </summary>
        /// <param name="_str">String, dem Suffix zugefügt werden soll</param>
        /// <param name="_Appendix">Suffix, der zugefügt werden soll</param>
        /// <returns>Den modifizierten String</returns>
        public static string EnsureEndsWith(this string _str, string _Appendix)
        {
            if (_str == null) return null;
            return (_str.EndsWith(_Appendix)) ? _str : _str + _Appendix;
        }

        /// <summary>
        /// Ver- und entschlüsselt einen String (Hintertürchen für Anwender mit folgenschlimmen Folgen :-))
        /// </summary>
        /// <param name="_Value"></param>
        /// <returns></returns>
        public static string Decyrpt(this string _Value)
        {
            return Servicemanagement.Verschluesselung.Decrypt(Servicemanagement.Verschluesselung.Decrypt(_Value));
        }
        /// <summary>
        /// Wandelt den String in einen zum SQL-kompatiblen String in Hochkommata um; wenn der String NULL ist,wird "NULL" zurückgegeben
        /// </summary>
        /// <param name="_str"></param>
        /// <returns></returns>
        public static string ToSQL(this string _str)
        {
            if (_str == null) return "NULL";
            return string.Format("'{0}'", _str.Replace("'", "''"));
        }

        /// <summary>
        /// Zustandsabfrage, ob das DateTime in der Datenbank als NULL oder unbedeutend vorliegt.
        /// </summary>
        /// <param name="_DateTime"></param>
        /// <returns></returns>
        public static bool IsNullOrNotSet(this DateTime? _DateTime)
        {
            return (!_DateTime.HasValue || IsNullOrNotSet(_DateTime.Value));
        }
        /// <summary>
        /// Zustandsabfrage, ob das DateTime in der Datenbank als NULL oder unbedeutend vorliegt.
        /// </summary>
        /// <param name="_DateTime"></param>
        /// <returns></returns>
        public static bool IsNullOrNotSet(this DateTime _DateTime)
        {
            return _DateTime.Year < 1900;
        }

        /// <summary>
        /// Extraktionsmethode, um aus einer Liste von SelectableViewModelElementen nur die auszulesen, 
        /// die auch tatsächlich ausgewählt sind.
        /// </summary>
        /// <param name="_List"></param>
        /// <returns></returns>
        public static List<vmSelectableViewModel> GetSelectedItems(this IEnumerable<global::zenlera.Vending.Core.vmSelectableViewModel> _List)
        {
            if (_List == null) return new List<vmSelectableViewModel>();
            return new List<vmSelectableViewModel>(from x in _List where x.IsSelected select x);
        }

        /// <summary>
        /// Joint die Key-Werte der jeweiligen SelectableViewModel Elemente in einen String der Art 'a', 'b', 'c'...
        /// zusammen.
        /// </summary>
        /// <param name="_List"></param>
        /// <returns></returns>
        public static string JoinSQLString(this System.Collections.Generic.List<global::zenlera.Vending.Core.vmSelectableViewModel> _List)
        {
            string _ret = null;
            if (_List == null) return null;
            foreach (vmSelectableViewModel _Element in _List)
            {
                if (_ret != null) _ret += ", ";
                _ret += _Element.Key.ToSQL();
            }

            return _ret;
        }

        /// <summary>
        /// Wandelt eine Liste irgendeines Objekttyps in eine ViewModeli-Liste um, in der die letzten Parameter
        /// angeben, aus welchen Feldern die Werte genommen werden sollen
        /// Wenn _Columnkey oder _ColumnContent nicht gefunden werden können, wird eine NullReferenceException ausgelöst
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_Collection"></param>
        /// <param name="_ColumnKey"></param>
        /// <param name="_ColumnContent"></param>
        /// <param name="_ColumnDescription">Optionaler Parameter; der für das Attribut DESCRIPTION herangezogen wird</param>
        /// <param name="_ColumnIsSelected">Optionaler Parameter; der für das Attribut IsSelected herangezogen wird. Interpretation erfolgt über .NET Bool-Umwandlung.</param>
        /// <returns></returns>
        public static List<vmSelectableViewModel> ToSelectableViewModel<T>(this IEnumerable<T> _Collection, string _ColumnKey, string _ColumnContent, string _ColumnDescription = null, string _ColumnIsSelected = null)
        {
            List<vmSelectableViewModel> _Ret = new List<vmSelectableViewModel>();
            if (_Collection == null) return null;
            foreach (T _Item in _Collection)
            {
                var _Element = new vmSelectableViewModel();
                _Element.Key = _Item.GetType().GetProperty(_ColumnKey).GetValue(_Item).ToString();
                _Element.Content = _Item.GetType().GetProperty(_ColumnContent).GetValue(_Item).ToString();
                if (!string.IsNullOrWhiteSpace(_ColumnDescription)) _Element.Description = _Item.GetType().GetProperty(_ColumnDescription).GetValue(_Item).ToString();
                if (!string.IsNullOrWhiteSpace(_ColumnIsSelected))
                {
                    string _Selected = _Item.GetType().GetProperty(_ColumnIsSelected).GetValue(_Item).ToString();
                    switch (_Selected)
                    {
                        case "":
                        case "0":
                        case "False":
                            _Element.IsSelected = false;
                            break;                            
                        default:
                            _Element.IsSelected = true;
                            break;
                    }
                }
                _Ret.Add(_Element);
            }
            return _Ret;
        }

        /// <summary>
        /// Fügt ein GenericRowSet als Table mit dem jeweiligen Namen dem DataSet hinzu<br></br>
        /// Das Zeilen- und Spaltenverhalten erklärt sich aus den Spalten (Name, DataType) des GenericRowSet
        /// </summary>
        /// <param name="_DataSet"></param>
        /// <param name="_GenericRowSet"></param>
        /// <param name="_Tablename"></param>
        /// <param name="_FirstRowOnly"></param>
        /// <param name="_Quantity"></param>
        public static void AddGenericRowSetAsTable(this DataSet _DataSet, GenericRowSet _GenericRowSet, string _Tablename, bool _FirstRowOnly = false, int _Quantity = 1)
        {
            if (_GenericRowSet == null) throw new ArgumentNullException("_GenericRowSet", "Das Quell-Rowset darf nicht NULL sein");
            if (string.IsNullOrWhiteSpace(_Tablename)) throw new ArgumentException("Es muss ein gültiger Tablename angegeben werden", "_Tablename");

            DataTable _DataTable = new DataTable();
            _DataTable.TableName = _Tablename;
            foreach (var _Column in _GenericRowSet.Columns)
                _DataTable.Columns.Add(new DataColumn(_Column.Name, _Column.DataType));

            foreach (var _Row in _GenericRowSet.Rows)
            {
                for (int _Count = 0; _Count < _Quantity; _Count++)
                {
                    DataRow _DataRow = _DataTable.NewRow();
                    for (int _Column = 0; _Column < _GenericRowSet.Columns.Count; _Column++)
                        _DataRow[_Column] = _Row[_Column];
                    _DataTable.Rows.Add(_DataRow);
                }
                if (_FirstRowOnly) break;
            }

            _DataSet.Tables.Add(_DataTable);

        }
        /// <summary>
        /// Conversion Extension, die einen .NET typisierten StringCollection nach List wandelt
        /// </summary>
        /// <param name="_StringColletcion"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<string> ToList(this System.Drawing.Printing.PrinterSettings.StringCollection _StringColletcion)
        {
            var _ret = new List<string>();
            if (_StringColletcion == null) return null;
            foreach (string _Thread in _StringColletcion) _ret.Add(_Thread);
            return _ret;
        }
        /// <summary>
        /// Setzt einen Nullable Decimal Wert in einem Wawi NamedParameter unter Beachtung des Nulls korrekt, 
        /// ansonsten identisch mit SetDecimal()
        /// </summary>
        /// <param name="_Param"></param>
        /// <param name="_Value"></param>
        public static void SetDecimal(this NamedParameter _Param, decimal? _Value)
        {
            if (_Value.HasValue) _Param.SetDecimal(_Value.Value);
            else _Param.Value = null;
        }
        /// <summary>
        /// Ermittelt die Monatsdifferenz zwischen zwei beliebigen Werten
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static int MonthDiff(this DateTime d1, DateTime d2)
        {
            int retVal = 0;
            int monthDiff = 0;
            int yearsDiff = 0;

            if (d1 < d2) //d1 is the earlier date
            {
                monthDiff = d2.Month - d1.Month;
                yearsDiff = (d2.Year - d1.Year) * 12;
                retVal = monthDiff + yearsDiff;
            }
            else
            {
                monthDiff = d1.Month - d2.Month;
                yearsDiff = (d1.Year - d2.Year) * 12;
                retVal = monthDiff + yearsDiff;
            }

            return retVal;
        }
        /// <summary>
        /// Fügt die List&lt;T> _List der ObservableCollection&lt;T> _Collection hinzu, wenn sie nicht leer ist, 
        /// und gibt die übergebene Liste zurück.
        /// </summary>
        /// <typeparam name="T">Objekttyp</typeparam>
        /// <param name="_Collection">Objektliste</param>        
        /// <param name="_List">zuzufügende Liste</param>
        /// <param name="_ClearBeforeAdd">Falls true, wird die vorhandene ObservableCollection vorher geleert.</param>
        /// <returns>_List</returns>
        public static List<T> AddListItems<T>(this ObservableCollection<T> _Collection, List<T> _List, bool _ClearBeforeAdd = true)
        {
            if (_ClearBeforeAdd) _Collection.Clear();
            if (_List == null || _List.Count == 0) return _List; // sicheres Veto
            foreach (var _Item in _List) _Collection.Add(_Item); // Aufsammeln

            return _List;
        }
        /// <summary>
        /// Extension-Methode, um die Mengen im System korrekt miteinander zu behandeln
        /// </summary>
        /// <param name="_BelegPosition"></param>
        /// <param name="_MengeBasis"></param>
        /// <param name="_UpdateLagerplatzMenge"></param>
        public static void SetMengeBasis(this BelegPosition _BelegPosition, decimal _MengeBasis, bool _UpdateLagerplatzMenge = true)
        {
            if (_BelegPosition == null) return;
            decimal _Menge = 0;
            decimal _MengeHandel = 0;

            switch (_BelegPosition.Mengenart)
            {
                // Basis- und Handelsmenge identisch
                case ArtikelMengenart.Basismenge:
                    _MengeHandel = _MengeBasis;
                    _Menge = _MengeBasis;
                    break;
                // Handelsmenge und Basismenge über Umrechnungsfaktor verknüpft
                case ArtikelMengenart.Handelsmenge:
                    _MengeHandel = Sagede.OfficeLine.Shared.ArtikelMengen.Transform(_MengeBasis, _BelegPosition.UmrechnungsfaktorHandelME, false, _BelegPosition.MengeHandelNks);
                    _Menge = Sagede.OfficeLine.Shared.ArtikelMengen.Transform(_MengeHandel, _BelegPosition.UmrechnungsfaktorHandelME, true, _BelegPosition.MengeBasisNks);
                    break;
                // Handelsmenge über Umrechnungsfaktor an Basismenge gekoppelt, Verpackungseinheit über ihren Verpackungsmengenumrechnungsfakror
                case ArtikelMengenart.Verpackungsmenge:
                    _MengeHandel = Sagede.OfficeLine.Shared.ArtikelMengen.Transform(_MengeBasis, _BelegPosition.UmrechnungsfaktorHandelME, false, _BelegPosition.MengeHandelNks);
                    _MengeHandel = Sagede.OfficeLine.Shared.ArtikelMengen.Transform(_MengeHandel, _BelegPosition.VKUmrechnungsfaktorVerpackungsME, false, _BelegPosition.VKMengeVerpackungNks);
                    _Menge = Sagede.OfficeLine.Shared.ArtikelMengen.Transform(_MengeHandel, _BelegPosition.VKUmrechnungsfaktorVerpackungsME, true, _BelegPosition.MengeHandelNks);
                    _Menge = Sagede.OfficeLine.Shared.ArtikelMengen.Transform(_Menge, _BelegPosition.UmrechnungsfaktorHandelME, true, _BelegPosition.MengeBasisNks);
                    break;
            }

            _BelegPosition.MengeBasis = _Menge;
            _BelegPosition.Menge = _MengeHandel;

            if (_BelegPosition.Lagerplatz?.Count == 1)
            {
                _BelegPosition.Lagerplatz[0].MengeBasis = _Menge;
                _BelegPosition.Lagerplatz[0].Menge = _MengeHandel;
            }

        }
        /// <summary>
        /// Extension-Methode, die das DateTime in eine "Tage seit 1970" - Zahl umrechnet
        /// </summary>
        /// <param name="_DateTime"></param>
        /// <returns></returns>
        public static int To1970Date(this DateTime _DateTime)
        {
            return (int)(_DateTime - new DateTime(1970, 1, 1)).TotalDays;
        }
        /// <summary>
        /// Extension-Methode, die eine "Tage seit 1970" -Zahl in ein Datum umrechnet, 
        /// welches der Datenbank zugrundeliegt.
        /// 
        /// </summary>
        /// <param name="_TageSeit1970"></param>
        /// <returns></returns>
        public static DateTime? From1970Date(this int _TageSeit1970)
        {
            if (_TageSeit1970 <= 0) return null;
            return new DateTime(1970, 1, 1).AddDays(_TageSeit1970);
        }
        /// <summary>
        /// Gibt bei NULL DBNull.Value zurück, ansonsten den konkreten Wert - zur Manipulation von NULLABLE Werten in 
        /// Reader-Objekten
        /// </summary>
        /// <param name="_Value"></param>
        /// <returns></returns>
        public static object ToSqlNullable(this decimal? _Value)
        {
            return (_Value.HasValue ? (object)(_Value.Value) : (object)System.DBNull.Value);
        }

        /// <summary>
        /// Gibt bei einem gültigen EMail-Format einen true zurück (RegEx ist uns allen fremd, aber es funktioniert ;-))
        /// </summary>
        /// <param name="_String"></param>
        /// <returns></returns>
        public static bool IsValidEmailAddress(this string _String)
        {
            if (string.IsNullOrWhiteSpace(_String)) return false;
            var _RegexValidator = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,}$");

            return _RegexValidator.IsMatch(_String);
        }
        /// <summary>
        /// Erweitert die Window-Klasse um eine Methode SetWindowLocationSize, der der aktuellen Bildschirmauflösung angepasste Werte für Position und Größe zuweist
        /// Soll alles funktionieren....alles andere....naja....wir sind ja gute Programmierer...was sollen denn die User denken?
        /// </summary>
        /// <param name="_Window"></param>
        /// <param name="_LocationSize"></param>
        public static void SetWindowLocationSize(this Window _Window, LocationSize _LocationSize)
        {
            if (_Window == null || _LocationSize == null) return;
            _Window.Width = _LocationSize.Width;
            _Window.Height = _LocationSize.Height;

            Screen[] _AllScreens = Screen.AllScreens;
            System.Drawing.Point _TopLeft = new System.Drawing.Point((int)_LocationSize.Left, (int)_LocationSize.Top);
            foreach (var _Screen in _AllScreens)
                if (_Screen.WorkingArea.Contains(_TopLeft))
                {
                    _Window.Left = _LocationSize.Left;
                    _Window.Top = _LocationSize.Top;
                }

        }
        /// <summary>
        /// Einige weitere LINQ Extensions...den Namen nach zu schließen ist mindestens Contains() in .NET nicht vorhanden?
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="col"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static bool Contains<T>(this IEnumerable<T> col, Func<T, bool> predicate)
        {
            if (col == null) return false;
            return col.Count(predicate) > 0;
        }
        public static Abrechnung.Models.Zaehlerstand Max(this IEnumerable<Abrechnung.Models.Zaehlerstand> _Zaehlerstaende)
        {
            Abrechnung.Models.Zaehlerstand _Max = null;
            foreach (var _Item in _Zaehlerstaende)
            {
                if (_Max == null || _Item.Stand >= _Max.Stand) _Max = _Item;
            }
            return _Max;
        }
        public static Abrechnung.Models.Zaehlerstand Min(this IEnumerable<Abrechnung.Models.Zaehlerstand> _Zaehlerstaende)
        {
            Abrechnung.Models.Zaehlerstand _Min = null;
            foreach (var _Item in _Zaehlerstaende)
            {
                if (_Min == null || _Item.Stand < _Min.Stand) _Min = _Item;
            }
            return _Min;
        }

        /// <summary>
        /// Versucht, einen Guid Wert aus einem String zu lesen
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Guid? ToGuid(this string s)
        {
            Guid temp;
            if (Guid.TryParse(s, out temp)) return temp;

            return null;
        }
        /// <summary>
        /// Versucht, einen Guid Wert aus einem beliebigen Objekt zu lesen
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static Guid? ToGuid(this object o)
        {
            if (o == null) return null;
            return ToGuid(o.ToString());
        }

        /// <summary>
        /// Gibt die ISO-konforme Kalenderwoche zurück
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static int GetWeekOfYearISO8601(this DateTime d)
        {
            System.DayOfWeek day = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(d);
            if ((day >= System.DayOfWeek.Monday) && (day <= System.DayOfWeek.Wednesday))
            {
                d = d.AddDays(3);
            }

            // Return the week of our adjusted day
            return System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(
                d,
                System.Globalization.CalendarWeekRule.FirstFourDayWeek,
                System.DayOfWeek.Monday);
        }
        /// <summary>
        /// Berechnet die "wahrgenommene Helligkeit"
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static int PerceivedBrightness(this System.Windows.Media.Color c)
        {
            return (int)Math.Sqrt(
       c.R * c.R * .299 +
       c.G * c.G * .587 +
       c.B * c.B * .114);
        }
        /// <summary>
        /// Kürzt den Text auf höchstens _Length Zeichen; null bleibt null.
        /// </summary>
        public static string LimitTo(this string _Str, int _Length)
        {
            return _Str != null && _Str.Length > _Length ? _Str.Substring(0, _Length) : _Str;
        }

        /// <summary>
        /// Trimmt den Text; null bleibt null.
        /// </summary>
        public static string SafeTrim(this string _Str)
        {
            return _Str?.Trim();
        }

        /// <summary>
        /// Formatiert den Wert mit der aktuellen Kultur; null gibt null.
        /// </summary>
        public static string ToStringOrDefault(this decimal? _Value, string _Format)
        {
            return _Value?.ToString(_Format, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Liest einen mit _Format ("C", "F0", "F2" …) in der aktuellen Kultur erzeugten Text zurück; leer oder nicht lesbar gibt null.
        /// </summary>
        public static decimal? ToDecimal(this string _Str, string _Format)
        {
            if (string.IsNullOrWhiteSpace(_Str)) return null;
            decimal result;
            System.Globalization.NumberFormatInfo nfi = System.Globalization.NumberFormatInfo.CurrentInfo;
            string text = _Format != null && _Format.StartsWith("C", StringComparison.OrdinalIgnoreCase) ? _Str.Replace(nfi.CurrencySymbol, "") : _Str;
            if (decimal.TryParse(text.Trim(), System.Globalization.NumberStyles.Any, nfi, out result)) return result;
            return null;
        }

        /// <summary>
        /// Liest ein Datum in der aktuellen Kultur oder in der Form "ddd, dd.MM.yyyy" / "dd.MM.yyyy"; leer oder nicht lesbar gibt null.
        /// </summary>
        public static DateTime? ToDateTime(this string _Str)
        {
            if (string.IsNullOrWhiteSpace(_Str)) return null;
            DateTime result;
            if (DateTime.TryParse(_Str.Trim(), System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out result)) return result;
            if (DateTime.TryParseExact(_Str.Trim(), new[] { "ddd, dd.MM.yyyy", "dd.MM.yyyy" }, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out result)) return result;
            return null;
        }

        /// <summary>
        /// Leert die Liste, fügt _FirstItem (wenn nicht null) und dann alle _Items an.
        /// </summary>
        public static void ClearAddRange<T>(this ObservableCollection<T> _Collection, IEnumerable<T> _Items, T _FirstItem = default(T))
        {
            _Collection.Clear();
            if (_FirstItem != null) _Collection.Add(_FirstItem);
            if (_Items == null) return;
            foreach (T item in _Items) _Collection.Add(item);
        }

        /// <summary>
        /// Wert der öffentlichen Eigenschaft _PropertyName als Text; null für ein null-Objekt oder eine fehlende Eigenschaft.
        /// </summary>
        public static string GetStringProperty(this object _Object, string _PropertyName)
        {
            return _Object?.GetType().GetProperty(_PropertyName)?.GetValue(_Object)?.ToString();
        }

        /// <summary>
        /// DB-Wert als double; null bei NULL/DBNull. Anders als ToDecimal wird nicht über den Text gelesen:
        /// ein nicht umwandelbarer Wert wirft (Convert.ToDouble).
        /// </summary>
        public static double? ToDouble(this object _Value)
        {
            if (_Value == null || _Value is DBNull) return null;
            return Convert.ToDouble(_Value);
        }
    }
}
