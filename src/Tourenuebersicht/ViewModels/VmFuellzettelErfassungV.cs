/*
 * Holds the state of the filling-slip capture screen: the chosen date and tour, the tour entries
 * with their slips, the entry being captured and its selection rows. Changing the date or the tour
 * raises ToureintragFuellzettelInvalidated so listeners can reload. Switching the captured entry
 * raises Changing before the assignment and Changed after it. SetAnwahlenFaecher hooks every row
 * so that any quantity edit flags the current entry dirty.
 */
using Sagede.OfficeLine.Compatibility;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Models;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    public class vmFuellzettelErfassungV : ViewModelBase
    {
        /// <summary>
        /// This field is static, so every construction overwrites it for all instances.
        /// </summary>
        public static Sagede.OfficeLine.Engine.ArtikelMengenart? FuellartikelErfassungME;
        public event Action ToureintragFuellzettelInvalidated = null;
        public event Action ToureintragFuellzettelErfassungChanging = null;
        public event Action ToureintragFuellzettelErfassungChanged = null;

        #region Properties
        public ObservableCollection<vmTour> Touren { get; } = new ObservableCollection<vmTour>();
		/// <summary>
		/// The invalidation event fires even when SetProperty found the same date.
		/// </summary>
		public DateTime Datum { get { return datum; } set { this.SetProperty(ref datum, value); ToureintragFuellzettelInvalidated?.Invoke(); } }
		/// <summary>
		/// A null value is replaced by vmTour.Empty, so this setter never stores null. Invalidation
		/// fires after either branch.
		/// </summary>
		public vmTour Tour { get { return tour; } set { if (value == null) this.SetProperty(ref tour, vmTour.Empty); else this.SetProperty(ref tour, value); ToureintragFuellzettelInvalidated?.Invoke(); } }
		public ObservableCollection<vmFuellzettelToureintrag> ToureintragFuellzettel { get; } = new ObservableCollection<vmFuellzettelToureintrag>();
		public ObservableCollection<vmAnwahlFaecherErfassung> AnwahlenFaecher { get; } = new ObservableCollection<vmAnwahlFaecherErfassung>();
		public vmFuellzettelToureintrag ToureintragFuellzettelErfassung
		{
			get
			{
				return toureintragFuellzettelErfassung;
			}
			set
			{
				// Changing fires while the old entry is still stored, so handlers can still act on
				// it. Both events fire even if the same entry is set again.
				ToureintragFuellzettelErfassungChanging?.Invoke();
				this.SetProperty(ref toureintragFuellzettelErfassung, value);
				ToureintragFuellzettelErfassungChanged?.Invoke();
			}
		}
		/// <summary>
		/// This setting is read once per instance. When ToInt yields null, the storage place
		/// defaults to 0.
		/// </summary>
		public Int32 PlatzIDRuecknahme { get; private set; } = Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "LagerFuellartikelRuecknahme").ToInt().GetValueOrDefault(0);

		#endregion Properties

		#region Felder
		private DateTime datum = DateTime.Now.Date;
		private vmTour tour = vmTour.Empty;
		private vmFuellzettelToureintrag toureintragFuellzettelErfassung = null;
		#endregion Felder

		#region Konstruktoren
		public vmFuellzettelErfassungV()
        {
			// The setting must convert to an integer, because a null result makes .Value throw
			// InvalidOperationException.
			FuellartikelErfassungME = (Sagede.OfficeLine.Engine.ArtikelMengenart?) Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "FuellartikelErfassungME").ToInt().Value;
		}
        #endregion Konstruktoren

        #region Methoden
		/// <summary>
		/// Übernimmt die Anwahlen der Fächer und meldet Wertänderungen an den Toureintrag
		/// </summary>
		/// <param name="_VmAnwahlFaecherErfassungList">Liste der Anwahlen</param>
		public void SetAnwahlenFaecher(List<vmAnwahlFaecherErfassung> _VmAnwahlFaecherErfassungList)
		{
			// The collection is cleared before the null check, so passing null leaves it empty.
			AnwahlenFaecher.Clear();
			if (_VmAnwahlFaecherErfassungList == null) return;
			foreach (var _Anwahl in _VmAnwahlFaecherErfassungList)
			{
				// After this subscription, an edit to any row's quantity text reaches
				// setToureintragDirty.
				_Anwahl.OnValueChanged += setToureintragDirty;
				AnwahlenFaecher.Add(_Anwahl);
			}
		}

		private void setToureintragDirty()
        {
			// When no entry is being captured, an edit changes nothing here.
			if (toureintragFuellzettelErfassung != null) ToureintragFuellzettelErfassung.IsDirty = true;
        }
        #endregion Methoden
    }
}
