/*
 * One machine row for the pickers, the machine list of the week planning (dragged onto a day) and
 * the money count. The customer colour is kept as text; the brush is built from it on first use
 * and frozen, so rows read on a background thread can be shown on the UI thread.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Threading;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Tourenuebersicht
{
    /// <summary>
    /// Row model whose data properties are each filled once by the reader constructor and have
    /// private setters, so after construction only AnzahlBesuche, Zaehler and the lazily built
    /// KundeFarbe change.
    /// </summary>
    public class vmObjekt : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument; a caller that is not a setter, such as LoadZaehler, must pass the name itself.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string _PropertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_PropertyName));
        }

        /// <summary>
        /// Leaves every property at its default: null texts and nullables, AdresseId 0, and Zaehler
        /// null until LoadZaehler runs.
        /// </summary>
        public vmObjekt()
        {
        }

        /// <summary>
        /// Dispatcher.CurrentDispatcher is the dispatcher of the thread that runs this constructor,
        /// which need not be the UI thread.
        /// </summary>
        public vmObjekt(IGenericReader _Reader) : this(Dispatcher.CurrentDispatcher, _Reader)
        {
        }

        /// <summary>
        /// _Reader muss auf der zu lesenden Zeile stehen; der Brush wird erst beim ersten Zugriff (eingefroren) erstellt,
        /// daher darf der Konstruktor auf einem anderen Thread als _Dispatcher laufen.
        /// </summary>
        public vmObjekt(Dispatcher _Dispatcher, IGenericReader _Reader)
        {
            // Columns are read by name from the reader's current row, so the query must return
            // each name used here; the reader is not advanced.
            this.Objektnummer = _Reader.GetString("Objektnummer");
            this.Objektkennung = _Reader.GetString("Objektkennung");
            this.Bezeichnung = _Reader.GetString("Bezeichnung");
            this.Standort = _Reader.GetString("Standort");
            this.Besuchsdauer = _Reader.GetNullableInt32("Besuchsdauer");
            this.Jeton01Wert = _Reader.GetNullableDecimal("Jeton01Wert");
            this.Jeton02Wert = _Reader.GetNullableDecimal("Jeton02Wert");
            this.ZaehlerVersion = _Reader.GetNullableInt32("ZaehlerVersion");
            this.Befueller = _Reader.GetString("Befueller");
            this.BefuellerMatchcode = _Reader.GetString("BefuellerMatchcode");
            this.Ranking = _Reader.GetValue("Ranking").ToInt();
            this.Artikelnummer = _Reader.GetString("Artikelnummer");
            this.ArtikelMatchcode = _Reader.GetString("ArtikelMatchcode");
            this.KundeId = _Reader.GetString("KundeId");
            this.KundeMatchcode = _Reader.GetString("KundeMatchcode");
            // The column KundeFarbe lands in KundeFarbeText, and no brush is created here, so this
            // constructor builds no UI object.
            this.KundeFarbeText = _Reader.GetString("KundeFarbe");
            this.ErsteTour = _Reader.GetString("ErsteTour");
            this.KategorieKuerzel = _Reader.GetString("KategorieKuerzel");
            // AdresseId is read as a plain int, while the other numbers read here are nullable.
            this.AdresseId = _Reader.GetInt32("AdresseId");
            this.AdresseMatchcode = _Reader.GetString("AdresseMatchcode");
            this.AdresseName1 = _Reader.GetString("AdresseName1");
            this.AdresseName2 = _Reader.GetString("AdresseName2");
            this.Lieferstrasse = _Reader.GetString("Lieferstrasse");
            this.LieferPLZ = _Reader.GetString("LieferPLZ");
            this.Lieferort = _Reader.GetString("Lieferort");
            this.Lieferland = _Reader.GetString("Lieferland");
            this.AdresseLatitude = _Reader.GetValue("AdresseLatitude").ToDouble();
            this.AdresseLongitude = _Reader.GetValue("AdresseLongitude").ToDouble();
            this.Mitarbeiter = _Reader.GetString("Mitarbeiter");
            this.FuellrhythmusAlleWochen = _Reader.GetNullableInt16("FuellrhythmusAlleWochen");
            this.FuellrhythmusJeTage = _Reader.GetNullableInt16("FuellrhythmusJeTage");
        }

        /// <summary>
        /// Private setters: these values come only from the reader constructor.
        /// </summary>
        public string Objektnummer { get; private set; }
        public string Objektkennung { get; private set; }
        public string Bezeichnung { get; private set; }
        public string Standort { get; private set; }
        public int? Besuchsdauer { get; private set; }
        public decimal? Jeton01Wert { get; private set; }
        public decimal? Jeton02Wert { get; private set; }
        public int? ZaehlerVersion { get; private set; }
        public string Befueller { get; private set; }
        public string BefuellerMatchcode { get; private set; }
        public int? Ranking { get; private set; }
        public string Artikelnummer { get; private set; }
        public string ArtikelMatchcode { get; private set; }
        public string KundeId { get; private set; }
        public string KundeMatchcode { get; private set; }
        public string KundeFarbeText { get; private set; }
        public string ErsteTour { get; private set; }
        public string KategorieKuerzel { get; private set; }
        public int AdresseId { get; private set; }
        public string AdresseMatchcode { get; private set; }
        public string AdresseName1 { get; private set; }
        public string AdresseName2 { get; private set; }
        public string Lieferstrasse { get; private set; }
        public string LieferPLZ { get; private set; }
        public string Lieferort { get; private set; }
        public string Lieferland { get; private set; }
        public double? AdresseLatitude { get; private set; }
        public double? AdresseLongitude { get; private set; }
        public string Mitarbeiter { get; private set; }
        public short? FuellrhythmusAlleWochen { get; private set; }
        public short? FuellrhythmusJeTage { get; private set; }

        // als object gehalten, damit die Klasse auch ohne WPF geladen werden kann
        private object kundeFarbe = null;
        /// <summary>
        /// Brush aus KundeFarbeText, weiß wenn leer oder nicht lesbar
        /// </summary>
        public Brush KundeFarbe
        {
            get
            {
                // Builds the brush on the first read and stores it, so later reads return the same
                // instance; if ToFrozenBrush returns null, the field stays null and the next read
                // tries again.
                if (kundeFarbe == null) kundeFarbe = KundeFarbeText.ToFrozenBrush();
                // The field is typed object, so the cast restores the Brush stored above.
                return (Brush)kundeFarbe;
            }
        }

        private int anzahlBesuche = 0;
        public int AnzahlBesuche
        {
            get { return anzahlBesuche; }
            // Raises PropertyChanged on every set, also when the count is unchanged.
            set { anzahlBesuche = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Null until LoadZaehler runs, so bindings see no counters before that.
        /// </summary>
        public ObservableCollection<ViewModels.vmObjektZaehler> Zaehler { get; private set; }

        public void LoadZaehler()
        {
            // Replaces the whole collection with a new one from the database layer instead of
            // filling the old one, so views bound to the previous instance learn of it only
            // through the notification below.
            Zaehler = AppCore.DBLayer.GetObjektZaehler(this);
            // The name must be passed because this is a method and not the Zaehler setter; without
            // the notification, bindings would keep showing the old collection.
            NotifyPropertyChanged(nameof(Zaehler));
        }
    }
}
