/*
 * Runs a command the caller has prepared and builds one T from the first row through T's reader
 * constructor.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Core
{
    [ComVisible(false)]
    public class SqlObjectReader<T> : IDisposable where T : new()
    {
        public IGenericCommand Command { get; set; }

        public SqlObjectReader(IGenericConnection _Connection)
        {
            Command = _Connection.CreateCommand(GenericCommandType.None, "", false);
        }

        public T GetObject()
        {
            using (IGenericReader reader = Command.ExecuteReader())
            {
                // Only the first row is read; with no rows the result is default(T), which is null
                // for classes.
                if (reader.Read()) return (T)Activator.CreateInstance(typeof(T), new object[] { reader });
            }

            return default(T);
        }

        public void Dispose()
        {
            if (Command != null)
            {
                Command = null;
            }
        }
    }
}
