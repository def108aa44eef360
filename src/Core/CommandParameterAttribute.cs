/*
 * An attribute that carries an optional alternative data column name; applied without arguments,
 * AlternativeDataColumnName stays null.
 */
using System;

namespace zenlera.Vending.Core
{
    public class CommandParameterAttribute : Attribute
    {
        private readonly string altDataColumnName = null;

        public string AlternativeDataColumnName => altDataColumnName;

        public CommandParameterAttribute()
        {
        }

        public CommandParameterAttribute(string _AlternativeDataColumnName)
        {
            altDataColumnName = _AlternativeDataColumnName;
        }
    }
}
