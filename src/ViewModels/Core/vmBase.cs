/*
 * A base for view models that raise PropertyChanged. SetProperty stores a value and notifies only
 * when it changes. SetCalcProperty does the same and then follows DependentPropertiesAttribute
 * links, so derived properties are refreshed too.
 */
using zenlera.Vending.Core;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace zenlera.Vending.Core
{
    public abstract class vmBase : INotifyPropertyChanged
    {
        // Events
        public event PropertyChangedEventHandler PropertyChanged;

        // Methods
        public virtual void NotifyPropertyChanged([CallerMemberName] string _PropertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(_PropertyName));
        }

        protected virtual bool SetProperty<T>(ref T _Variable, T _Value, [CallerMemberName] string _PropertyName = null)
        {
            // Equal values return false without notifying, so assigning the same value again
            // raises nothing.
            if (EqualityComparer<T>.Default.Equals(_Variable, _Value)) return false;
            _Variable = _Value;
            NotifyPropertyChanged(_PropertyName);
            return true;
        }

        protected virtual bool SetCalcProperty<T>(ref T _Variable, T _Value, [CallerMemberName] string _PropertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(_Variable, _Value)) return false;
            _Variable = _Value;
            NotifyCalcPropertyChanged(_PropertyName);
            return true;
        }

        /// <summary>
        /// Notifies the property, then recursively each property named in its attributes. The
        /// shared list of called names stops repeats and cycles: if A lists B, and B lists C and A,
        /// setting A raises A, B and C once each.
        /// </summary>
        protected void NotifyCalcPropertyChanged(string _PropertyName, List<string> _CalledProperties = null)
        {
            NotifyPropertyChanged(_PropertyName);

            if (_CalledProperties == null) _CalledProperties = new List<string>();
            _CalledProperties.Add(_PropertyName);

            // Properties are looked up by name on the runtime type, so attributes on derived
            // classes count; a name with no matching property ends the chain.
            PropertyInfo pi = this.GetType().GetProperty(_PropertyName);

            if (pi != null)
            {
                foreach (DependentPropertiesAttribute dp in pi.GetCustomAttributes(false).OfType<DependentPropertiesAttribute>())
                {
                    if (dp.Properties != null)
                    {
                        foreach (string p in dp.Properties)
                        {
                            if (p != _PropertyName) if (!_CalledProperties.Contains(p)) NotifyCalcPropertyChanged(p, _CalledProperties);
                        }
                    }
                }
            }
        }
    }
}
