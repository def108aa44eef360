/*
 * Gives view models change notification for data binding. Setters call SetProperty, which raises
 * PropertyChanged only when the value really changes. Setters can instead call SetCalcProperty,
 * which also follows DependentPropertiesAttribute on the changed property and raises events for
 * every property computed from it, recursively. CallerMemberName supplies the name of the calling
 * property, so callers pass only the field and the value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Linq;
using zenlera.Vending.Core;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void NotifyPropertyChanged([CallerMemberName] string _PropertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_PropertyName));
		}
		/// <summary>
		/// Setzt das Feld _Variable auf den neuen Wert _Value wenn beide unterschiedlich sind.
		/// Löst Eventhandler aus wenn Wert geändert
		/// </summary>
		/// <typeparam name="T">Datentyp</typeparam>
		/// <param name="_Variable">Das zu setzende Felde</param>
		/// <param name="_Value">Der neue Wert</param>
		/// <param name="_PropertyName">Der Name des Feldes der aufrufenden Methode, nicht befüllen!</param>
		protected virtual bool SetProperty<T>(ref T _Variable, T _Value, [CallerMemberName] string _PropertyName = null)
		{
			// This uses the type's default equality comparer. An equal value returns false and
			// raises no event, so callers can use the result to tell whether anything changed.
			if (EqualityComparer<T>.Default.Equals(_Variable, _Value)) return false;
			_Variable = _Value;
			NotifyPropertyChanged(_PropertyName);
			return true;
		}


		/// <summary>
		/// Setzt das Feld _Variable auf den neuen Wert _Value wenn beide unterschiedlich sind, aktualisiert ggf berechnete Felder (DependentFieldAttribute), Eventhandler werden ausgelöst
		/// </summary>
		/// <typeparam name="T">Datentyp</typeparam>
		/// <param name="_Variable">Das zu setzende Felde</param>
		/// <param name="_Value">Der neue Wert</param>
		/// <param name="_PropertyName">Der Name des Feldes der aufrufenden Methode, nicht befüllen!</param>
		protected virtual bool SetCalcProperty<T>(ref T _Variable, T _Value, [CallerMemberName] String _PropertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(_Variable, _Value)) return false;
			_Variable = _Value;
			NotifyCalcPropertyChanged(_PropertyName);
			return true;
		}

		/// <summary>
		/// Eventhandler PropertyChanged für berechnete Felder auslösen
		/// </summary>
		/// <param name="_PropertyName">Name der Methode</param>
		/// <param name="_CalledProperties">Liste der bereits ausgelösten Felder (für Rekursion)</param>
		protected void NotifyCalcPropertyChanged(String _PropertyName, List<string> _CalledProperties = null)
		{
			// The property itself is announced first and its dependents after it.
			NotifyPropertyChanged(_PropertyName);
			// One list is shared through the whole cascade. If A names B as dependent and B names
			// A, then A is raised, then B, and A is skipped because it is already in the list.
			if (_CalledProperties == null) _CalledProperties = new List<string>();
			_CalledProperties.Add(_PropertyName);

			// The lookup is by name on the runtime type. When no public property of that name
			// exists, only the single event above is raised.
			PropertyInfo propInfo = this.GetType().GetProperty(_PropertyName);
			if (propInfo != null)
			{
				// Passing false reads only the attributes declared on this property itself, not
				// inherited ones.
				IEnumerable<Attribute> listDependentPropertiesAttribute = propInfo.GetCustomAttributes(false).OfType<DependentPropertiesAttribute>();
				foreach (DependentPropertiesAttribute attribut in listDependentPropertiesAttribute)
				{
					if (attribut.Properties != null)
					{
						foreach (string propName in attribut.Properties)
						{
							// stack overflow prevention
							if (propName != _PropertyName && !_CalledProperties.Contains(propName)) NotifyCalcPropertyChanged(propName, _CalledProperties);
						}
					}
				}
			}


		}
	}
}
