/*
 * Moves values between objects and database commands. Prepare fills a command from a
 * CommandParameterList. The other two methods map properties that carry CommandParameterAttribute
 * to command parameters or from reader columns. They use the attribute's alternative column name
 * when it is set and the property name otherwise.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Linq;
using System.Reflection;

namespace zenlera.Vending.Core
{
    /// <summary>
    /// Extensions (Erweiterungen) für die IGenericCommand-Klasse. IGenericCommand bildet DB-Befehle ab.
    /// </summary>
    public static class ExtensionGenericCommand
    {
        public static void Prepare(this IGenericCommand _Command, string _Query, CommandParameterList _Params)
        {
            // Clearing first lets the same command be prepared again without leftover parameters.
            _Command.ClearParameters();

            foreach (CommandParameter param in _Params)
            {
                // A name such as "$Table$" is replaced by its value in the query text instead of
                // being bound; the name must be non-empty and the value non-null. Example: "SELECT
                // * FROM $Table$" with value "Kunden" gives "SELECT * FROM Kunden".
                if (param.Name.Substring(0, 1).Equals("$") && param.Name.Substring(param.Name.Length - 1, 1).Equals("$")) _Query = _Query.Replace(param.Name, param.Value.ToString());
                else _Command.AppendInParameter(param.Name, param.Type, param.Value);
            }

            _Command.CommandText = _Query;
        }

        public static void AppendInParameterFromObject(this IGenericCommand _Command, object _Object)
        {
            foreach (PropertyInfo pi in _Object.GetType().GetProperties())
            {
                foreach (CommandParameterAttribute cpa in pi.GetCustomAttributes(false).OfType<CommandParameterAttribute>())
                {

                    string columnName = !string.IsNullOrWhiteSpace(cpa.AlternativeDataColumnName) ? cpa.AlternativeDataColumnName : pi.Name;
                    Type t = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;

                    // Nullable wrappers and enums are reduced to a plain base type, so a Status?
                    // property whose enum is byte-based is declared as byte.
                    if (t.IsEnum) t = Enum.GetUnderlyingType(t);

                    _Command.AppendInParameter(columnName, t, pi.GetValue(_Object));
                }
            }

        }

        public static void SetObjectValues(this IGenericReader _Reader, object _Object)
        {
            // For each column, the first property whose mapped name matches receives the raw
            // reader value, and columns with no matching property are ignored. The value must
            // already fit the property type, or reflection throws.
            for (int i = 0; i < _Reader.FieldCount; i++)
            {
                string name = _Reader.GetName(i);

                foreach (PropertyInfo pi in _Object.GetType().GetProperties())
                {
                    bool found = false;

                    foreach (CommandParameterAttribute cpa in pi.GetCustomAttributes(false).OfType<CommandParameterAttribute>())
                    {
                        string columnName = !string.IsNullOrWhiteSpace(cpa.AlternativeDataColumnName) ? cpa.AlternativeDataColumnName : pi.Name;

                        if (columnName == name)
                        {
                            found = true;
                            pi.SetValue(_Object, _Reader.GetValue(i));
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }
        }
    }
}
