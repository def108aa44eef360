/*
 * Runs a command the caller has prepared and turns each row into an object of type T. Set the
 * command's text and parameters before calling GetList, and note that each call executes the
 * command again.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Core
{
    [ComVisible(false)]
    public class SqlListReader<T> : IDisposable where T : new()
    {
        public IGenericCommand Command { get; set; }

        /// <summary>
        /// When set, it is passed as the second constructor argument to every item created.
        /// </summary>
        private object Parent = null;

        public SqlListReader(IGenericConnection _Connection, object _Parent = null)
        {
            Command = _Connection.CreateCommand(GenericCommandType.None, "", false);
            Parent = _Parent;
        }

        public List<T> GetList()
        {

            List<T> list = new List<T>();
            using (IGenericReader reader = Command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // T needs a public constructor taking the reader, or the reader and the
                    // parent's type. The new() constraint does not ensure this, so a missing
                    // constructor fails at run time.
                    if (Parent != null) list.Add((T)Activator.CreateInstance(typeof(T), new object[] { reader, Parent }));
                    else list.Add((T)Activator.CreateInstance(typeof(T), new object[] { reader }));
                }
            }

            return list;
        }

        public List<T> GetList(T _FirstItem)
        {

            List<T> list = new List<T>();
            // Lets a fixed entry, such as a blank choice, head the list; a null item is skipped.
            if (_FirstItem != null) list.Add(_FirstItem);

            using (IGenericReader reader = Command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (Parent != null) list.Add((T)Activator.CreateInstance(typeof(T), new object[] { reader, Parent }));
                    else list.Add((T)Activator.CreateInstance(typeof(T), new object[] { reader }));
                }
            }

            return list;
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
