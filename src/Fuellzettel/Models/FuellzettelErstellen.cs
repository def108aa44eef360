using zenlera.Vending.Core;
using System;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Fuellzettel.Models
{
    /// <summary>
    /// Legt Füllzettel aus den aktuellen Füllartikeln der Automaten an: für Bereiche (COM) oder für die Tagestour eines Befüllers.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FuellzettelErstellen : Interfaces.IFuellzettelErstellen
    {
        public FuellzettelErstellen() { }

        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            OLStartBase.InitCoreMandant(_Mandant);
        }

        public bool Create(string _TourVon, string _TourBis, string _KundeVon, string _KundeBis, string _ObjektVon, string _ObjektBis, string _BefuellerVon, string _BefuellerBis, bool _Quiet = false)
        {
            bool ok = true;

            foreach (string objektnummer in AppCore.DBLayerFZ.GetObjektnummernFuellzettelErstellen(_TourVon, _TourBis, _KundeVon, _KundeBis, _ObjektVon, _ObjektBis, _BefuellerVon, _BefuellerBis))
            {
                try
                {
                    if (!Create(objektnummer))
                        ok = false;
                }
                catch (Exception ex)
                {
                    ok = false;
                    if (!_Quiet)
                        ExMessageBox.Show(ex, "Füllzettel erstellen", $"Der Füllzettel für den Automaten {objektnummer} konnte nicht erstellt werden.");
                }
            }

            return ok;
        }

        /// <summary>
        /// Legt für jeden Eintrag der Tagestour des Befüllers, dem noch kein Füllzettel zugeordnet ist, einen neuen Füllzettel an.
        /// </summary>
        public void Create(string _Befueller, DateTime _Datum)
        {
            foreach (string objektnummer in AppCore.DBLayerFZ.GetObjektnummernOhneFuellzettel(_Befueller, _Datum))
                Create(objektnummer);
        }

        private bool Create(string _Objektnummer)
        {
            FuellzettelKopf fz = new FuellzettelKopf();
            return fz.Create(_Objektnummer) && fz.Save();
        }
    }
}
