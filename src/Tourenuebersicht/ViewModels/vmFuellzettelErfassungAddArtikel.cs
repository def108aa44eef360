/*
 * Backs a dialog for adding an article. Entering an article number looks up that article's
 * description in the database. The two checkbox choices are kept as preferences between uses, and
 * AnwahlPflicht is read from configuration once when the object is built.
 */
using zenlera.Vending.Core;

using System.Text;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmFuellzettelErfassungAddArtikel : ViewModelBase
	{
		#region Properties
		private string artikelnummer = null;
		public string Artikelnummer 
		{ 
			get => artikelnummer;
			set 
			{ 
				SetProperty(ref artikelnummer, value);
				// Each assignment queries Bezeichnung1 from KHKArtikel for the new number.
				// Bezeichnung's private setter raises no change itself, hence the explicit
				// notification below.
				Bezeichnung = DbLookup.GetString("Bezeichnung1", "KHKArtikel", $"Artikelnummer={value.ToSQL()}", true);
				NotifyPropertyChanged(nameof(Bezeichnung));
			} 
		}

		public string Bezeichnung { get; private set; }
		public string Anwahl { get; set; }

		public bool InFuellzettelEintragen { get; set; }
		public bool InAutomatEintragen { get; set; }

		public bool AnwahlPflicht { get; }
		#endregion

		#region Collections

		#endregion

		#region Constructors and Startup

		public vmFuellzettelErfassungAddArtikel()
		{
			// A preference that yields no boolean falls back to false.
			InFuellzettelEintragen = Core.AppCore.GetPreference(this, nameof(InFuellzettelEintragen)).ToBool() ?? false;
			InAutomatEintragen = Core.AppCore.GetPreference(this, nameof(InAutomatEintragen)).ToBool() ?? false;

			//AnwahlPflicht dynamisch aus der DB holen
			AnwahlPflicht = Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "AnwahlPflicht").ToBool() ?? false;
		}

		#endregion

		#region Public Methods

		public void SaveProperties()
		{
			// Stored as 1 or 0 so that the constructor's ToBool read restores the same checkbox
			// state.
			Core.AppCore.SetPreference(this, nameof(InFuellzettelEintragen), InFuellzettelEintragen ? 1 : 0);
			Core.AppCore.SetPreference(this, nameof(InAutomatEintragen), InAutomatEintragen ? 1 : 0);
		}
		#endregion
	}
}
