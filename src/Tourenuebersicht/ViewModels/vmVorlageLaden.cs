/*
 * Filter and list of the window that loads a week template.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    /// <summary>
    /// Only FilterText and FilterArt raise PropertyChanged; the template list reports its own
    /// changes as an ObservableCollection.
    /// </summary>
    public class vmVorlageLaden : INotifyPropertyChanged
    {
        public enum FilterArten
        {
            Alle,
            Eigene
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, and the null check makes raising
        /// without any subscribers a no-op.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string _PropertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_PropertyName));
        }

        public vmVorlageLaden()
        {
        }

        private string filterText = null;
        public string FilterText
        {
            get { return filterText; }
            // The event is raised on every set, even when the value does not change.
            set { filterText = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The window opens with the filter on Alle.
        /// </summary>
        private FilterArten filterArt = FilterArten.Alle;
        public FilterArten FilterArt
        {
            get { return filterArt; }
            set { filterArt = value; NotifyPropertyChanged(); }
        }

        public ObservableCollection<vmWochenVorlage> WochenVorlagen { get; } = new ObservableCollection<vmWochenVorlage>();
    }
}
