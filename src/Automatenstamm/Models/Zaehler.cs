/*
 * Holds one meter of a machine with its last reading, date, remark and version, read from a reader
 * row. Every value except Version is fixed after construction. UpdateVersion refreshes Version
 * from the data layer by machine number and meter ID.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;

namespace zenlera.Vending.Automatenstamm.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Zaehler : zenlera.Vending.Automatenstamm.Interfaces.IZaehler
    {
        public string Objektnummer { get; }
        public int ZaehlerID { get; }
        public string Bezeichnung { get; }
        public string IntervallTyp { get; }
        public short? Intervall { get; }
        public decimal? Zaehlerstand { get; }

        /// <summary>
        /// Formats with NKS decimals in the current culture; for example, NKS 2 turns 1234.5 into
        /// 1,234.50 under an English culture. Returns null when there is no reading.
        /// </summary>
        public string ZaehlerstandString
        {
            get { return Zaehlerstand?.ToString(string.Format("N{0}", NKS)); }
        }


        public DateTime? Datum { get; }
        public string Bemerkung { get; }
        /// <summary>
        /// The setter is private, so after loading only UpdateVersion can change this value.
        /// </summary>
        public int Version { get; private set; }
        public short NKS { get; }

        #region Constructors

        public Zaehler() { }

        public Zaehler(IGenericReader _Reader)
        {
            this.Objektnummer = _Reader.GetString("Objektnummer");
            this.ZaehlerID = _Reader.GetInt32("ZaehlerID");
            this.Bezeichnung = _Reader.GetString("Bezeichnung1");
            this.IntervallTyp = _Reader.GetString("IntervallTyp");
            this.Intervall = _Reader.GetNullableInt16("Intervall");
            this.Zaehlerstand = _Reader.GetNullableDecimal("Stand");
            this.Bemerkung = _Reader.GetString("Bemerkung");
            this.Datum = _Reader.GetNullableDateTime("Datum");
            this.Version = _Reader.GetInt32("ZaehlerVersion");
            this.NKS = _Reader.GetInt16("NKS");
        }

        #endregion

        // aktuelle Version holen
        public void UpdateVersion()
        {
            Version = AppCore.DBLayerAT.GetZaehlerVersion(Objektnummer, ZaehlerID);
        }
    }
}
