/*
 * Reads a single value, or checks that a row exists, in the current company's database through
 * AppCore.Mandant. GetString and GetInt32 both go through GetValue. Every query binds @Mandant
 * and, unless told otherwise, limits rows to the current company.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Core
{
    // Performs lookup calls
    public static class DbLookup
    {
        public static string GetString(string _Column, string _Table, string _WhereClause = null, bool _AddMandantClause = true)
        {
            object obj = GetValue(_Column, _Table, _WhereClause, _AddMandantClause);
            return (obj == null) ? null : obj.ToString();
        }

        public static int? GetInt32(string _Column, string _Table, string _WhereClause = null, bool _AddMandantClause = true)
        {
            object obj = GetValue(_Column, _Table, _WhereClause, _AddMandantClause);
            return (obj == null) ? (int?)null : obj.ToInt();
        }

        /// <summary>
        /// Returns the first row after sorting by the column, so several matches yield the lowest
        /// value, not an arbitrary one; no match returns null.
        /// </summary>
        public static object GetValue(string _Column, string _Table, string _WhereClause = null, bool _AddMandantClause = true)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Bound even when the clause does not use it, so the flag only changes the WHERE text.
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            if (_AddMandantClause)
            {
                // Example: "Nummer=5" becomes "Nummer=5 AND Mandant=@Mandant", and a null or blank
                // clause becomes just "Mandant=@Mandant".
                if (!string.IsNullOrWhiteSpace(_WhereClause)) _WhereClause += " AND ";
                _WhereClause += "Mandant=@Mandant";
            }

            cmd.CommandText = "SELECT TOP(1) " + _Column + " FROM " + _Table + (_WhereClause != null ? " WHERE " + _WhereClause : null) + " ORDER BY " + _Column;

            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.ReadUncommittedData))
            {
                if (reader.Read()) if (reader.HasRows) return reader[0];
            }

            return null;
        }

        public static bool Exists(string _Table, string _Clause, bool _AutoAddMandantClause = true)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            string clause = _Clause;

            if (_AutoAddMandantClause)
            {
                if (!string.IsNullOrWhiteSpace(clause)) clause += " AND ";
                clause += "Mandant=@Mandant";
            }

            // Unlike GetValue, a WHERE is always written, so the clause or the company filter must
            // supply a condition.
            cmd.CommandText = "SELECT 1 FROM " + _Table + " WHERE " + clause;

            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.ReadUncommittedData))
            {
                if (reader.Read()) if (reader.HasRows) return true;
            }

            return false;
        }
    }
}
