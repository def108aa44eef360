/*
 * Holds the object, customer and delivery address assignment for one purchase document position
 * and writes it back to the position's user properties. Setting the object number can fill an
 * empty customer from netSMObjekte, and setting the customer can fill an empty address from
 * KHKKontokorrent, so one entry may cascade down the chain. Each changed value also reloads its
 * display text.
 */
using zenlera.Vending.Core;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.Tools;
using System;
using System.Collections.Generic;
using System.Text;

namespace zenlera.Vending.Einkauf.ViewModels
{
    public class vmZuordnungEinkaufsposition : vmBase
    {
        private string objektnummer;
        private string objektBezeichnung;
        private string kunde;
        private string kundeBezeichnung;
        private int? adresse;
        private string adresseBezeichnung;

        public BelegPosition Position { get; }

        /// <summary>
        /// When true, Save writes the assignment to every article position of the parent document
        /// instead of only Position.
        /// </summary>
        public Boolean AllePositionen { get; set; } = false;

        public string Objektnummer
        {
            get { return objektnummer; }
            set
            {
                if (SetProperty(ref objektnummer, value))
                {
                    ObjektBezeichnung = AppCore.DBLayerAT.GetObjektBezeichnung(value);
                    // The customer is derived from the object only while none is set yet, so a
                    // customer already entered is not replaced here.
                    if (!string.IsNullOrWhiteSpace(objektnummer) && string.IsNullOrWhiteSpace(kunde))
                        Kunde = DbLookup.GetString("Kto", "netSMObjekte", "Objektnummer="+objektnummer.ToSQL(), true);
                }
            }
        }

        public string ObjektBezeichnung
        {
            get { return objektBezeichnung; }
            set { SetProperty(ref objektBezeichnung, value); }
        }

        public string Kunde
        {
            get { return kunde; }
            set
            {
                if (SetProperty(ref kunde, value))
                {
                    KundeBezeichnung = AppCore.DBLayerG.GetKundeMatchcode(value);
                    // A null or zero address counts as unset; only then is the customer's address
                    // looked up, which in turn runs the Adresse setter and its description lookup.
                    if (!string.IsNullOrWhiteSpace(kunde) && adresse.GetValueOrDefault() == 0)
                        Adresse = DbLookup.GetInt32("Adresse", "KHKKontokorrent", "Kto="+kunde.ToSQL(), true);
                }
            }
        }

        public string KundeBezeichnung
        {
            get { return kundeBezeichnung; }
            set { SetProperty(ref kundeBezeichnung, value); }
        }

        public int? Adresse
        {
            get { return adresse; }
            set
            {
                if (SetProperty(ref adresse, value))
                    AdresseBezeichnung = AppCore.DBLayerG.GetAdresseMatchcode(value);
            }
        }

        public string AdresseBezeichnung
        {
            get { return adresseBezeichnung; }
            set { SetProperty(ref adresseBezeichnung, value); }
        }

        public vmZuordnungEinkaufsposition(BelegPosition _Pos)
        {
            Position = _Pos;

            // Order matters: assigning Objektnummer may already fill Kunde and Adresse through the
            // cascade, but the following assignments from the position's own user properties
            // replace those values.
            Objektnummer = _Pos.get_UserProperty("USER_Objektnummer")?.ToString();
            // Descriptions are loaded again explicitly because a setter skips its lookup when the
            // value is unchanged, e.g. a null object number on a new view model.
            ObjektBezeichnung = AppCore.DBLayerAT.GetObjektBezeichnung(Objektnummer);
            Kunde = _Pos.get_UserProperty("USER_Kundennummer")?.ToString();
            KundeBezeichnung = AppCore.DBLayerG.GetKundeMatchcode(Kunde);
            Adresse = _Pos.get_UserProperty("USER_Lieferadresse").ToInt();
            // A stored 0 is treated as no address and kept as null.
            if (Adresse == 0) Adresse = null;
            AdresseBezeichnung = AppCore.DBLayerG.GetAdresseMatchcode(Adresse);
        }

        public void Save()
        {
            if (AllePositionen)
            {
                // Only article-type positions are changed; positions of other types keep their
                // values.
                foreach (BelegPosition pos in Position.Parent.Positionen)
                {
                    if (pos.Positionstyp == Positionstyp.Artikel)
                    {
                        pos.set_UserProperty("USER_Objektnummer", Objektnummer);
                        pos.set_UserProperty("USER_Kundennummer", Kunde);
                        // A missing address is stored as 0, which the constructor reads back as
                        // null.
                        pos.set_UserProperty("USER_Lieferadresse", Adresse.GetValueOrDefault());
                    }
                }
            }
            else
            {
                Position.set_UserProperty("USER_Objektnummer", Objektnummer);
                Position.set_UserProperty("USER_Kundennummer", Kunde);
                Position.set_UserProperty("USER_Lieferadresse", Adresse.GetValueOrDefault());
            }
        }
    }
}
