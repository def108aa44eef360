/*
 * Window view model holding the sorted view of machine rows for the import grid. The background
 * load assigns MachineList, and the notification from its setter is what makes the grid bound to
 * MachineList show the rows once loading finishes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace zenlera.Vending.Vendon
{
    public class vmMachineImport : INotifyPropertyChanged
    {
		#region NotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

		#endregion

		private ICollectionView machineList = null;
        public ICollectionView MachineList
        {
            get { return this.machineList; }
            set
            {
                this.machineList = value;
                this.NotifyPropertyChanged("MachineList");
            }
        }
    }
}
