/*
 * Name, description and stops of a week template to be saved, and the list of existing templates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    public class vmVorlageSpeichern : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string _PropertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_PropertyName));
        }

        public vmVorlageSpeichern()
        {
        }

        private string nameVorlage = null;
        public string NameVorlage
        {
            get { return nameVorlage; }
            set { nameVorlage = value; NotifyPropertyChanged(); }
        }

        private string beschreibung = null;
        public string Beschreibung
        {
            get { return beschreibung; }
            set { beschreibung = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Tag, auf den sich der DatumOffset der Positionen bezieht
        /// </summary>
        public DateTime Referenzdatum { get; set; }

        public List<vmToureintrag> Positionen { get; set; }

        public ObservableCollection<vmWochenVorlage> WochenVorlagen { get; } = new ObservableCollection<vmWochenVorlage>();
    }
}
