/*
 * Holds a named, typed value to bind to a database command, and a list that collects such values
 * for ExtensionGenericCommand.Prepare. Prepare binds each value as a parameter, or pastes it into
 * the query text when its name is wrapped in dollar signs.
 */
using System;
using System.Collections.Generic;

namespace zenlera.Vending.Core
{
    // CommandParameters
    public class CommandParameter
    {
        // Properties
        public string Name { get; private set; }
        public Type Type { get; private set; }
        public object Value { get; set; }

        // Constructor

        public CommandParameter()
        {
        }

        public CommandParameter(string _Name, Type _Type, object _Value)
        {
            Set(_Name, _Type, _Value);
        }

        // Methods
        public void Set(string _Name, Type _Type, object _Value)
        {
            Name = _Name; Value = _Value; Type = _Type;
        }
    }

    // List of CommandParameters
    public class CommandParameterList : List<CommandParameter>
    {
        /// <summary>
        /// Shorthand so callers can write list.Add("Nr", typeof(int), 5) without building the
        /// parameter object themselves.
        /// </summary>
        public void Add(string _Name, Type _Type, object _Value)
        {
            Add(new CommandParameter(_Name, _Type, _Value));
        }
    }
}
