/*
 * Builds a SQL SELECT from a column, a table and a where clause given as text, and runs it on the
 * main connection of a Mandant. It reports either whether any row comes back, or the first column
 * of the first row converted to a requested type. Parameters added through AppendInParameter go to
 * the same command, so they must be appended before Exists or Lookup runs. Dispose does nothing.
 */
using System;
using System.Linq;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.Tools;

namespace zenlera.Vending
{
    public class DBLookUp : IDisposable
    {
        public void AppendInParameter(string _name, Type _type, object _value)
        {
            cmd.AppendInParameter(_name, _type, _value);
        }

        public string CommandText { get { return cmd.CommandText; } set { cmd.CommandText = value; } }

        private Mandant mandant = null;
        private IGenericCommand cmd = null;

        public DBLookUp(Mandant _mandant,
                        string _column,
                        string _tablename,
                        string _whereclause)
        {
            mandant = _mandant;
            cmd = mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql);
            // The three strings are placed into the statement as given, so the where clause must
            // name any parameters appended later.
            CommandText = $"SELECT {_column} FROM {_tablename} WHERE {_whereclause}";
        }

        public bool Exists()
        {
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                return reader.Read();
            }
        }

        public T Lookup<T>() where T: new()
        {
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                if (reader.Read())
                {
                    object value = reader.GetValue(0);
                    // No row, a null value or DBNull all give default(T).
                    if (value == null || value is DBNull)
                        return default(T);
                    if (value is T)
                        return (T)value;
                    // For a nullable T the conversion targets the underlying type: a stored int 5
                    // read as long? becomes 5L, then is boxed back to T.
                    return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                }
                else
                {
                    return default(T);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
