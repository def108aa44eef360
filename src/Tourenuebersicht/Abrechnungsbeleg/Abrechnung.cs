/*
 * Data holders filled from IGenericReader rows. Beleg carries one header row and Positionen one
 * line row, both read by column name. BelegGruppe combines Kto, Lieferadresse, Objektnummer and
 * FuellzettelID into a string Key that can be used to group Belege.
 */
using zenlera.Vending.Core;
using Newtonsoft.Json;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Data.Devices.Main;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegBasic;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.BelegEngine.Artikel;
using Sagede.OfficeLine.Wawi.LagerEngine;
using System;
using System.Text;

namespace zenlera.Vending.Tourenuebersicht.Abrechnungsbeleg
{
    /// <summary>
    /// The reader constructor needs the query to return Kto, FuellzettelID, Datum, Adresse,
    /// Objektnummer, Kennung, Standort and Bezeichnung. The parameterless constructor leaves every
    /// property at its default.
    /// </summary>
    public class Beleg
    {
        public string Kto { get; private set; }
        public int FuellzettelID { get; private set; }
        public DateTime Datum { get; private set; }
        public int Lieferadresse { get; private set; }
        public string Objektnummer { get; private set; }
        public string Standort { get; private set; }
        public string Kennung { get; private set; }
        public string Bezeichnung { get; private set; }
        public Beleg()
        {
        }
        public Beleg(IGenericReader _Reader)
        {
            Kto = _Reader.GetString("Kto");
            FuellzettelID = _Reader.GetInt32("FuellzettelID");
            Datum = _Reader.GetDateTime("Datum");
            // The delivery address is read from the column named Adresse, not Lieferadresse.
            Lieferadresse = _Reader.GetInt32("Adresse");
            Objektnummer = _Reader.GetString("Objektnummer");
            Kennung = _Reader.GetString("Kennung");
            Standort = _Reader.GetString("Standort");
            Bezeichnung = _Reader.GetString("Bezeichnung");
        }
    }
    public class BelegGruppe
    {
        public string Kto { get; private set; }
        public int? Lieferadresse { get; private set; }
        public string Objektnummer { get; private set; }
        public int FuellzettelID { get; private set; }
        public string Key
        {
            get { return string.Format("{0}.{1}.{2}.{3}", Kto, Lieferadresse ?? 0, Objektnummer, FuellzettelID); }
        }

        public BelegGruppe(string _Kto, int? _Lieferadresse, string _Objektnummer, int _FuellzettelID)
        {
            Kto = _Kto;
            Lieferadresse = _Lieferadresse;
            FuellzettelID = _FuellzettelID;
            Objektnummer = _Objektnummer;
        }
    }
    public class Positionen
    {
        public string Artikelnummer { get; private set; }
        public decimal Menge { get; private set; }
        public decimal MengeBasis { get; private set; }
        public decimal Einzelpreis { get; private set; }
        public DateTime Datum { get; private set; }

        public Positionen()
        {
        }
        public Positionen(IGenericReader _Reader)
        {
            // The article number comes from the column ArtikelnummerElement. Menge and MengeBasis
            // are read separately, and nothing here converts between them.
            Artikelnummer = _Reader.GetString("ArtikelnummerElement");
            Menge = _Reader.GetDecimal("Menge");
            MengeBasis = _Reader.GetDecimal("MengeBasis");
            Einzelpreis = _Reader.GetDecimal("Einzelpreis");
            Datum = _Reader.GetDateTime("Datum");
        }
    }
}
