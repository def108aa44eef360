/*
 * Row model for one telemetry machine in the import grid, raising PropertyChanged in every setter
 * so the bound checkbox and text columns refresh. The import window creates one row per fetched
 * machine and fills Objektnummer from the ERP. A row stays checked only when Objektnummer remains
 * null and its product list could be fetched. The import button later inserts just the checked
 * rows.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using zenlera.Vending.Vendon.API.Machine;

namespace zenlera.Vending.Vendon
{
    public class vmMachine : INotifyPropertyChanged
    {
        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Starts true so every machine is preselected; the import window clears it for machines
        /// that already have an Objektnummer or whose products failed to load.
        /// </summary>
        private bool isChecked = true;
        public bool IsChecked
        {
            get { return this.isChecked; }
            set
            {
                this.isChecked = value;
                this.NotifyPropertyChanged("IsChecked");
            }
        }

        private string objektnummer = null;

        public string Objektnummer
        {
            get { return this.objektnummer; }
            set
            {
                this.objektnummer = value;
                this.NotifyPropertyChanged("Objektnummer");
            }
        }

        private string objektkennung = null;

        public string Objektkennung
        {
            get { return this.objektkennung; }
            set
            {
                this.objektkennung = value;
                this.NotifyPropertyChanged("Objektkennung");
            }
        }

        private string fehlerText = null;

        public string FehlerText
        {
            get { return this.fehlerText; }
            set
            {
                this.fehlerText = value;
                this.NotifyPropertyChanged("FehlerText");
            }
        }

        private Machine machine = null;

        public Machine Machine
        {
            get { return this.machine; }
            set
            {
                this.machine = value;
                this.NotifyPropertyChanged("Machine");
            }
        }

        private ObservableCollection<Product> products = null;

        public ObservableCollection<Product> Products
        {
            get { return this.products; }
            set
            {
                this.products = value;
                this.NotifyPropertyChanged("Products");
            }
        }

        /// <summary>
        /// Assigns the backing field directly, so no PropertyChanged is raised; no view is bound
        /// yet when a row is built, so nothing misses the change.
        /// </summary>
        public vmMachine(Machine _Machine)
        {
            machine = _Machine;
        }

    }
}
