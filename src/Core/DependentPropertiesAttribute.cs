/*
 * Marks a property with the names of other properties whose change notifications
 * vmBase.NotifyCalcPropertyChanged raises after the property's own.
 */
using System;

namespace zenlera.Vending.Core
{
    public class DependentPropertiesAttribute : Attribute
    {
        private readonly string[] propertiesList;

        public DependentPropertiesAttribute(params string[] _DependentPropertiesList)
        {
            this.propertiesList = _DependentPropertiesList;
        }

        public string[] Properties
        {
            get { return this.propertiesList; }
        }
    }
}
