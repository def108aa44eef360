/*
 * Builds one search-result row for a vending machine from a database reader. The constructor
 * copies the current record's columns into plain properties that a search dialog can bind to. The
 * customer colour column becomes a WPF brush on the dispatcher's thread, because the brush is a UI
 * object; every other column is read on the calling thread. The reader must stay on the same
 * record for the whole constructor, and the properties are set once there and raise no change
 * notification.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Engine;
using System.Windows.Threading;
using Sagede.OfficeLine.Wawi.BelegProxyEngine;

namespace zenlera.Vending.Datensatzsuche.Models
{
    public class vmAutomat : INotifyPropertyChanged
    {
        /// <summary>
        /// The parameterless constructor leaves every property at its default, so KundeFarbe and
        /// the coordinates are null and AdresseId is 0.
        /// </summary>
        public vmAutomat()
        {
        }

        /// <summary>
        /// _Dispatcher decides on which thread the brush is created, and _Reader must already be
        /// positioned on the row to copy.
        /// </summary>
        public vmAutomat(Dispatcher _Dispatcher, IGenericReader _Reader)
        {
            this.Objektkennung = _Reader.GetString("Objektkennung");
            this.Objektnummer = _Reader.GetString("Objektnummer");
            this.Bezeichnung = _Reader.GetString("Bezeichnung");
            this.Artikelnummer = _Reader.GetString("Artikelnummer");
            this.ArtikelMatchcode = _Reader.GetString("ArtikelMatchcode");
            // CheckAccess is true when the caller already runs on the dispatcher's thread, so the
            // brush is built directly; otherwise Invoke runs the same code there and blocks until
            // it finishes, so the reader is still on the same row when reading resumes below.
            if (_Dispatcher.CheckAccess())
            {
                try
                {
                    // A stored value such as "#FF0000" or "Red" is parsed by ColorConverter, and a
                    // DBNull colour gives white.
                    if (!_Reader.IsDBNull(_Reader.GetOrdinal("KundeFarbe")))
                        KundeFarbe = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_Reader.GetString("KundeFarbe")));
                    else
                        KundeFarbe = new SolidColorBrush(Colors.White);
                }
                catch
                {
                    // A missing KundeFarbe column or an unparsable colour string also falls back
                    // to white instead of failing the whole row.
                    KundeFarbe = new SolidColorBrush(Colors.White);
                }
            }
            else
            {
                _Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (!_Reader.IsDBNull(_Reader.GetOrdinal("KundeFarbe")))
                        {
                            KundeFarbe = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_Reader.GetString("KundeFarbe")));
                        }
                        else
                        {
                            KundeFarbe = new SolidColorBrush(Colors.White);
                        }
                    }
                    catch
                    {
                        KundeFarbe = new SolidColorBrush(Colors.White);
                    }
                }));
            }
            this.AdresseId = _Reader.GetInt32("AdresseId");

            this.Lieferstrasse = _Reader.GetString("Lieferstrasse");
            this.LieferPLZ = _Reader.GetString("LieferPLZ");
            this.Lieferort = _Reader.GetString("Lieferort");
            this.Lieferland = _Reader.GetString("Lieferland");

            this.AdresseLatitude = _Reader.GetDouble("AdresseLatitude");
            this.AdresseLongitude = _Reader.GetDouble("AdresseLongitude");

            this.Standort = _Reader.GetString("Standort");
            this.KundeId = _Reader.GetString("KundeId");
            this.KundeMatchcode = _Reader.GetString("KundeMatchcode");
        }

        /// <summary>
        /// Occurs when a property value changes, for implementation of INotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName"></param>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Objektkennung { get; set; }
        public string Objektnummer { get; set; }
        public string Bezeichnung { get; set; }
        public string Artikelnummer { get; set; }
        public string ArtikelMatchcode { get; set; }
        /// <summary>
        /// Holds the brush created on the dispatcher's thread; it is not frozen here, so it can
        /// only be used from that thread.
        /// </summary>
        public Brush KundeFarbe { get; set; }
        public int AdresseId { get; set; }
        public string Lieferstrasse { get; set; }
        public string LieferPLZ { get; set; }
        public string Lieferort { get; set; }
        public string Lieferland { get; set; }
        public double? AdresseLatitude { get; set; }
        public double? AdresseLongitude { get; set; }
        public string Standort { get; set; }
        public string KundeId { get; set; }
        public string KundeMatchcode { get; set; }
    }
}
