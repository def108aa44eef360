/*
 * One planned stop: one machine on one day of a tour. Built from a row of the day tours or of a
 * week template, from a dropped machine, or as a copy of another stop for a new day. It travels
 * through the clipboard, so the customer colour is kept as text and the brush is rebuilt from it
 * on first use.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Tourenuebersicht
{
    /// <summary>
    /// Marked serializable so a stop can travel through the clipboard; the event backing field and
    /// the brush field are excluded, so a deserialized copy has no subscribers and rebuilds
    /// KundeFarbe from KundeFarbeText.
    /// </summary>
    [Serializable]
    public class vmToureintrag : INotifyPropertyChanged
    {
        /// <summary>
        /// The field: target puts NonSerialized on the compiler-generated delegate field of the
        /// event; without it, serializing would also try to serialize every subscriber, such as
        /// bound views.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string _PropertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_PropertyName));
        }

        /// <summary>
        /// Leaves all texts null, Datum at DateTime.MinValue, MitKasse false and ItemOpacity at
        /// 1.0.
        /// </summary>
        public vmToureintrag()
        {
        }

        /// <summary>
        /// Builds a stored stop from the reader's current row; the reader is not advanced.
        /// </summary>
        public vmToureintrag(IGenericReader _Reader)
        {
            this.Tour = _Reader.GetString("Tour");
            this.Objektnummer = _Reader.GetString("Objektnummer");
            // Only the day is kept: a stored value at 14:30 becomes 00:00 of the same day, so
            // stops compare by day alone.
            this.Datum = _Reader.GetDateTime("Datum").Date;
            // The column USER_Info holds the free text of the stop.
            this.FreieEingabe = _Reader.GetString("USER_Info");
            this.Objektmatchcode = _Reader.GetString("Objektmatchcode");
            this.BelID = _Reader.GetNullableInt32("BelID");
            this.FuellzettelID = _Reader.GetNullableInt32("FuellzettelID");
            this.AngelegtAm = _Reader.GetNullableDateTime("AngelegtAm");
            this.GedrucktAm = _Reader.GetNullableDateTime("GedrucktAm");
            // A NULL Kasse reads as false.
            this.MitKasse = _Reader.GetNullableBoolean("Kasse") ?? false;
            this.AdresseId = _Reader.GetInt32("AdresseId");
            this.AdresseMatchcode = _Reader.GetString("AdresseMatchcode");
            this.AdresseName1 = _Reader.GetString("AdresseName1");
            this.AdresseName2 = _Reader.GetString("AdresseName2");
            this.ObjektLieferstrasse = _Reader.GetString("ObjektLieferstrasse");
            this.ObjektLieferPLZ = _Reader.GetString("ObjektLieferPLZ");
            this.ObjektLieferort = _Reader.GetString("ObjektLieferort");
            this.ObjektLieferland = _Reader.GetString("ObjektLieferland");
            this.KategorieKuerzel = _Reader.GetString("KategorieKuerzel");
            this.AdresseLatitude = _Reader.GetValue("AdresseLatitude").ToDouble();
            this.AdresseLongitude = _Reader.GetValue("AdresseLongitude").ToDouble();
            this.KundeId = _Reader.GetString("KundeId");
            this.KundeMatchcode = _Reader.GetString("KundeMatchcode");
            this.KundeFarbeText = _Reader.GetString("KundeFarbe");
            this.Objektkennung = _Reader.GetString("Objektkennung");
            this.ObjektStandort = _Reader.GetString("ObjektStandort");
            // A NULL visit duration becomes 0 minutes, unlike vmObjekt, which keeps it nullable.
            this.BesuchsdauerMin = _Reader.GetNullableInt32("Besuchsdauer") ?? 0;
            this.Ranking = _Reader.GetValue("Ranking").ToInt();
            this.Checkliste = _Reader.GetString("Checkliste");
        }

        /// <summary>
        /// Neuer Toureintrag für ein gezogenes Objekt
        /// </summary>
        public vmToureintrag(vmObjekt _Objekt, DateTime _Datum)
        {
            // The tour is the machine's ErsteTour; Index, FreieEingabe, Checkliste, BelID,
            // FuellzettelID and GedrucktAm stay at their defaults because the stop is new.
            this.Tour = _Objekt.ErsteTour;
            this.Datum = _Datum.Date;
            this.Objektnummer = _Objekt.Objektnummer;
            this.Objektkennung = _Objekt.Objektkennung;
            // The machine's Bezeichnung becomes the stop's Objektmatchcode.
            this.Objektmatchcode = _Objekt.Bezeichnung;
            this.ObjektStandort = _Objekt.Standort;
            this.KundeId = _Objekt.KundeId;
            this.KundeMatchcode = _Objekt.KundeMatchcode;
            // Only the colour text is copied; the brush is built on the first read of KundeFarbe.
            this.KundeFarbeText = _Objekt.KundeFarbeText;
            this.AdresseId = _Objekt.AdresseId;
            this.AdresseMatchcode = _Objekt.AdresseMatchcode;
            this.AdresseName1 = _Objekt.AdresseName1;
            this.AdresseName2 = _Objekt.AdresseName2;
            this.ObjektLieferstrasse = _Objekt.Lieferstrasse;
            this.ObjektLieferPLZ = _Objekt.LieferPLZ;
            this.ObjektLieferort = _Objekt.Lieferort;
            this.ObjektLieferland = _Objekt.Lieferland;
            this.KategorieKuerzel = _Objekt.KategorieKuerzel;
            this.AdresseLatitude = _Objekt.AdresseLatitude;
            this.AdresseLongitude = _Objekt.AdresseLongitude;
            // As in the reader constructor, a missing duration becomes 0.
            this.BesuchsdauerMin = _Objekt.Besuchsdauer ?? 0;
            this.Ranking = _Objekt.Ranking;
            // AngelegtAm is the local time of the drop.
            this.AngelegtAm = DateTime.Now;
        }

        /// <summary>
        /// Kopie eines Toureintrags für einen neuen Tag (ein neuer Besuch: Beleg, Füllzettel und Druck werden nicht übernommen)
        /// </summary>
        /// <param name="_AusZwischenablage">true: die Quelle kommt aus der Zwischenablage und hat keinen Brush, er wird aus dem Farbtext neu erstellt</param>
        public vmToureintrag(vmToureintrag _Quelle, DateTime _Datum, bool _AusZwischenablage)
        {
            this.Tour = _Quelle.Tour;
            this.Objektnummer = _Quelle.Objektnummer;
            this.Datum = _Datum.Date;
            // Index, free text, MitKasse and Checkliste carry over from the source, unlike the
            // document, fill-slip and print fields reset below.
            this.Index = _Quelle.Index;
            this.FreieEingabe = _Quelle.FreieEingabe;
            this.Objektmatchcode = _Quelle.Objektmatchcode;
            this.MitKasse = _Quelle.MitKasse;
            this.Checkliste = _Quelle.Checkliste;
            this.AdresseId = _Quelle.AdresseId;
            this.AdresseMatchcode = _Quelle.AdresseMatchcode;
            this.AdresseName1 = _Quelle.AdresseName1;
            this.AdresseName2 = _Quelle.AdresseName2;
            this.ObjektLieferstrasse = _Quelle.ObjektLieferstrasse;
            this.ObjektLieferPLZ = _Quelle.ObjektLieferPLZ;
            this.ObjektLieferort = _Quelle.ObjektLieferort;
            this.ObjektLieferland = _Quelle.ObjektLieferland;
            this.KategorieKuerzel = _Quelle.KategorieKuerzel;
            this.AdresseLatitude = _Quelle.AdresseLatitude;
            this.AdresseLongitude = _Quelle.AdresseLongitude;
            this.KundeId = _Quelle.KundeId;
            this.KundeMatchcode = _Quelle.KundeMatchcode;
            this.KundeFarbeText = _Quelle.KundeFarbeText;
            // Outside the clipboard case, the copy shares the source's brush instance, or its null
            // if none was built yet; from the clipboard, the field stays null, so KundeFarbe
            // builds a new brush from the copied text.
            if (!_AusZwischenablage) this.kundeFarbe = _Quelle.kundeFarbe;
            this.Objektkennung = _Quelle.Objektkennung;
            this.ObjektStandort = _Quelle.ObjektStandort;
            this.BesuchsdauerMin = _Quelle.BesuchsdauerMin;
            this.Ranking = _Quelle.Ranking;
            this.BelID = null;
            this.FuellzettelID = null;
            this.GedrucktAm = null;
            // AngelegtAm is the copy's own creation time, not the source's.
            this.AngelegtAm = DateTime.Now;
        }

        /// <summary>
        /// Tour, Datum, Index, FreieEingabe, MitKasse and Checkliste have public setters and can be
        /// edited after construction; the constructors fix the remaining properties.
        /// </summary>
        public string Tour { get; set; }
        public string Objektnummer { get; private set; }
        public DateTime Datum { get; set; }
        /// <summary>
        /// Not read from the database row: it is 0 for read and dropped stops and is copied in the
        /// copy constructor.
        /// </summary>
        public int Index { get; set; }
        public string FreieEingabe { get; set; }
        public string Objektmatchcode { get; private set; }
        public int? BelID { get; private set; }
        public int? FuellzettelID { get; private set; }
        public DateTime? AngelegtAm { get; private set; }
        public DateTime? GedrucktAm { get; private set; }
        public bool MitKasse { get; set; }
        public string Checkliste { get; set; }
        public int AdresseId { get; private set; }
        public string AdresseMatchcode { get; private set; }
        public string AdresseName1 { get; private set; }
        public string AdresseName2 { get; private set; }
        public string ObjektLieferstrasse { get; private set; }
        public string ObjektLieferPLZ { get; private set; }
        public string ObjektLieferort { get; private set; }
        public string ObjektLieferland { get; private set; }
        public string KategorieKuerzel { get; private set; }
        public double? AdresseLatitude { get; private set; }
        public double? AdresseLongitude { get; private set; }
        public string KundeId { get; private set; }
        public string KundeMatchcode { get; private set; }
        public string Objektkennung { get; private set; }
        public string ObjektStandort { get; private set; }
        public int BesuchsdauerMin { get; private set; }
        public int? Ranking { get; private set; }

        /// <summary>
        /// Kundenfarbe als Text (KHKKontokorrent.USER_Farbe)
        /// </summary>
        public string KundeFarbeText { get; private set; }

        /// <summary>
        /// Brush zu KundeFarbeText; als object gehalten, damit die Klasse auch ohne WPF geladen werden kann
        /// </summary>
        [NonSerialized]
        private object kundeFarbe = null;
        public Brush KundeFarbe
        {
            get
            {
                // Same lazy build as in vmObjekt: the first read stores the brush, later reads
                // return it, and a null result is retried on the next read.
                if (kundeFarbe == null) kundeFarbe = KundeFarbeText.ToFrozenBrush();
                return (Brush)kundeFarbe;
            }
            set
            {
                kundeFarbe = value;
                // Keeps the text in step with the brush so a clipboard copy can rebuild it: an
                // opaque red SolidColorBrush gives "#FFFF0000", since Color.ToString gives
                // #AARRGGBB. Any other brush type, or null, sets the text to null, and a copy
                // rebuilt from that text loses this brush.
                KundeFarbeText = (value as SolidColorBrush)?.Color.ToString();
                // Only KundeFarbe is announced; no notification is raised for KundeFarbeText.
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Starts fully opaque. It is not marked NonSerialized, so the value goes along with a
        /// clipboard copy; the setter notifies on every set.
        /// </summary>
        private double itemOpacity = 1.0;
        public double ItemOpacity
        {
            get { return itemOpacity; }
            set { itemOpacity = value; NotifyPropertyChanged(); }
        }
    }
}
