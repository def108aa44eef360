/*
 * A customer visit record that COM callers fill through Create or Load and store through
 * SaveTourEintrag, with the SQL done in DBLayer. InitOL must be called first so the core layer has
 * a client. Planning fields have public setters, while account, rep, status, PDA and report fields
 * can only be set inside the class by these methods or the reader constructor.
 */
using System;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;

namespace zenlera.Vending.Kundentourenplanung.Models
{
    /// <summary>
    /// Besuch eines Kunden an einem Tag durch einen Vertreter
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Toureneintrag : IToureneintrag
    {
        /// <summary>
        /// Parameterless constructor for COM callers; all fields start at their defaults.
        /// </summary>
        public Toureneintrag() { }

        /// <summary>
        /// Expects the columns of the BesuchSpalten list plus BesuchsID on the current reader row;
        /// DBLayer.GetToureneintrag uses it.
        /// </summary>
        public Toureneintrag(IGenericReader _Reader)
        {
            BesuchsID = _Reader.GetInt32("BesuchsID");
            Tour = _Reader.GetString("Tour");
            Datum = _Reader.GetDateTime("Datum");
            Reihenfolge = _Reader.GetInt32("Reihenfolge");
            Konto = _Reader.GetString("Konto");
            Vertreter = _Reader.GetString("Vertreter");
            StatusOL = _Reader.GetInt32("StatusOL");
            OLBelID = _Reader.GetInt32("OLBelID");
            StatusPDA = _Reader.GetInt32("StatusPDA");
            StatusUebertragung = _Reader.GetInt32("StatusUebertragung");
            MobileBelID = _Reader.GetInt32("MobileBelID");
            Herkunft = _Reader.GetInt32("Herkunft");
            BerichtKurztext = _Reader.GetString("BerichtKurztext");
            BerichtLangtext = _Reader.GetString("BerichtLangtext");
            BerichtKurztextPDA = _Reader.GetString("BerichtKurztextPDA");
            BerichtLangtextPDA = _Reader.GetString("BerichtLangtextPDA");
            USERBericht = _Reader.GetString("USERBericht");
            USERBerichtPDA = _Reader.GetString("USERBerichtPDA");
            DatumBericht = _Reader.GetDateTime("DatumBericht");
            DatumBerichtPDA = _Reader.GetDateTime("DatumBerichtPDA");
        }

        public string Tour { get; set; }
        public DateTime Datum { get; set; }
        public int Reihenfolge { get; set; }
        public int StatusOL { get; set; }
        public int OLBelID { get; set; }
        public int BesuchsID { get; set; }
        public string Konto { get; private set; }
        public string Vertreter { get; private set; }
        public string BerichtKurztext { get; private set; }
        public string BerichtKurztextPDA { get; private set; }
        public string BerichtLangtext { get; private set; }
        public string BerichtLangtextPDA { get; private set; }
        public string USERBericht { get; private set; }
        public string USERBerichtPDA { get; private set; }
        public DateTime DatumBericht { get; private set; }
        public DateTime DatumBerichtPDA { get; private set; }
        public int Herkunft { get; private set; }
        public int MobileBelID { get; private set; }
        public int StatusPDA { get; private set; }
        public int StatusUebertragung { get; private set; }

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            OLStartBase.InitCoreMandant(_Mandant);
        }

        /// <summary>
        /// With _IstNeu false only account, date and rep change and everything else is kept, so a
        /// loaded visit can be moved. With _IstNeu true the ID, statuses and report texts are
        /// cleared as well, while Tour, Reihenfolge, OLBelID and MobileBelID keep their values.
        /// </summary>
        public void Create(string _Kto, DateTime _Datum, string _Vertreter, bool _IstNeu)
        {
            Konto = _Kto;
            Datum = _Datum;
            Vertreter = _Vertreter;
            if (_IstNeu)
            {
                // An ID of 0 marks an unsaved visit; SaveTourEintrag(true) then replaces it with
                // the ID from the database.
                BesuchsID = 0;
                StatusOL = StatusPDA = StatusUebertragung = 0;
                BerichtKurztext = BerichtKurztextPDA = BerichtLangtext = BerichtLangtextPDA = USERBericht = USERBerichtPDA = null;
                // Herkunft 1 = im Büro (OL) angelegt
                Herkunft = 1;
            }
        }

        public void Load(int _BesuchsID)
        {
            // The visit is read into a separate instance and then copied field by field, because
            // this object cannot be rebuilt through the reader constructor.
            Toureneintrag eintrag = DBLayer.GetToureneintrag(_BesuchsID);
            if (eintrag == null) throw new Exception("Besuch " + _BesuchsID + " wurde nicht gefunden");
            BesuchsID = eintrag.BesuchsID; Tour = eintrag.Tour; Datum = eintrag.Datum; Reihenfolge = eintrag.Reihenfolge;
            Konto = eintrag.Konto; Vertreter = eintrag.Vertreter; StatusOL = eintrag.StatusOL; OLBelID = eintrag.OLBelID;
            StatusPDA = eintrag.StatusPDA; StatusUebertragung = eintrag.StatusUebertragung; MobileBelID = eintrag.MobileBelID; Herkunft = eintrag.Herkunft;
            BerichtKurztext = eintrag.BerichtKurztext; BerichtLangtext = eintrag.BerichtLangtext; BerichtKurztextPDA = eintrag.BerichtKurztextPDA;
            BerichtLangtextPDA = eintrag.BerichtLangtextPDA; USERBericht = eintrag.USERBericht; USERBerichtPDA = eintrag.USERBerichtPDA;
            DatumBericht = eintrag.DatumBericht; DatumBerichtPDA = eintrag.DatumBerichtPDA;
        }

        /// <summary>
        /// True inserts: BesuchsID gets the new identity and the result is whether it is positive.
        /// False updates the row with the current BesuchsID and returns whether one matched.
        /// </summary>
        public bool SaveTourEintrag(bool _Eintragen)
        {
            if (_Eintragen)
                BesuchsID = DBLayer.InsertToureneintrag(this);
            else
                return DBLayer.UpdateToureneintrag(this);
            return BesuchsID > 0;
        }
    }
}
