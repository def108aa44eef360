using zenlera.Vending.Core;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmFuellzettelErfassungPG : ViewModelBase
	{
		#region Properties

		private int? fuellzettelID = null;
		/// <summary>
		/// FuellzettelID vom Fuellzettel den diese Objekt anzeigt.
		/// Wird bei dem Befehl SetFuellzettelID automatisch aufgefüllt.
		/// Bleibt leer wenn es keinen passenden Fuellzettel gibt.
		/// </summary>
		public int? FuellzettelID
		{
			get { return fuellzettelID; }
			private set { SetProperty(ref fuellzettelID, value); }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int? erfassungID = null;
		public int? ErfassungID
		{
			get { return erfassungID; }
			set { erfassungID = value; }
		}

		/// <summary>
		/// Name des Befüllers.
		/// </summary>
		public string Befueller { get; set; } = null;

		/// <summary>
		/// Berechneter Bargeldbetrag. Ergibt sich aus "Entnahme" - "Gefüllt".
		/// </summary>
		public decimal BargeldBerechnet
		{
			get { return Preisgruppen.Sum(pg => pg.MengeDifferenz.GetValueOrDefault() * pg.Preis); }
		}

		private decimal? bargeldEntnommen = null;
		/// <summary>
		/// Tatsächlich entnommener Bargeldbetrag.
		/// </summary>
		[DependentProperties("BargeldDifferenz")]
		public decimal? BargeldEntnommen
		{
			get { return bargeldEntnommen; }
			set { SetCalcProperty(ref bargeldEntnommen, value); }
		}

		/// <summary>
		/// Differenz zwischen BargeldBerechnet und tatsächlich entnommenem Bargeldbetrag.
		/// </summary>
		public decimal BargeldDifferenz
		{
			get { return BargeldBerechnet - BargeldEntnommen.GetValueOrDefault(); }
		}

		/// <summary>
		/// Mengen in PGZeilen wurden verändert:
		/// BargeldBerechnet- und BargeldDifferenz-Property-Changed feuern.
		/// </summary>
		private void MengeChangedHandler()
		{
			NotifyPropertyChanged(nameof(BargeldBerechnet));
			NotifyPropertyChanged(nameof(BargeldDifferenz));
		}

		/// <summary>
		/// Füllungen im Preisgruppenraster
		/// </summary>
		public ObservableCollection<vmFuellzettelErfassungPGZeile> Preisgruppen { get; } = new ObservableCollection<vmFuellzettelErfassungPGZeile>();

		public vmFuellzettelErfassungPG()
		{
			
		}

		#endregion

		#region Collections

		#endregion

		#region Public Methods

		/// <summary>
		/// Füllt das Objekt anhand der FüllzettelID.
		/// </summary>
		/// <param name="_FuellzettelID"></param>
		/// <returns>null bei Abbruch, true bei erfolgreichem AUffüllen, false wenn Objekt nicht aufgefüllt werden konnte.</returns>
		public bool? SetFuellzettelID(int? _FuellzettelID)

		{
			// Prüfen ob bereits Daten vorhanden sind, die bei Benutzerabfrage verworfen werden können
			if ((erfassungID == null && _FuellzettelID.GetValueOrDefault() != FuellzettelID)
				&& Preisgruppen.Any(pg => pg.MengeZurueck != null))
			{
				if (MessageBox.Show("Möchten Sie die eingegebenen Daten wirklich verwerfen?", "Daten verwerfen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
					return null;
			}

			// Liste leeren
			FuellzettelID = null;
			Preisgruppen.Clear();
			BargeldEntnommen = null;
			ErfassungID = null;
			Befueller = null;

			try
			{
				// Bei null abbrechen
				if (_FuellzettelID.GetValueOrDefault() <= 0)
					return null;

				// FuellzettelID merken, Daten holen
				FuellzettelID = _FuellzettelID;
				BargeldEntnommen = null;

				// Bediener laden
				Befueller = AppCore.DBLayer.GetFuellzettelBefueller((int)FuellzettelID);

				//Bei nicht vorhandenem Bediener Abbruch
				if (Befueller == null)
					return false;

				//Artikel für diesen Füllzettel laden
				List<vmFuellzettelArtikel> artikel = AppCore.DBLayer.GetFuellzettelArtikel((int)FuellzettelID);

				//Wenn es keine Artikel zum Füllzettel gibt, Abbruch
				if ((artikel?.Count ?? 0) == 0)
					return true;

				// Artikel nach Preis gruppieren
				var grouped = from a in artikel group a by a.Einzelpreis;
				foreach (var item in grouped)
				{
					Preisgruppen.Add(new vmFuellzettelErfassungPGZeile(item.Key.GetValueOrDefault(), item.ToList(), MengeChangedHandler));
				}
			}
			finally
			{
				// BargeldBerechnet und -Differenz immer updaten
				NotifyPropertyChanged(nameof(BargeldBerechnet));
				NotifyPropertyChanged(nameof(BargeldDifferenz));
			}

			return true;
		}
		#endregion
	}
}
