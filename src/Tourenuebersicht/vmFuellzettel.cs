/*
 * Represents one refill slip for a machine location: its address and document data read from a
 * database row, its billing state, the slots with their articles, and the list of refill rounds.
 * After the reader constructor has created the empty collections, callers add articles with
 * AddArtikel and assign Erfassungen. GetDataTable then turns these into a table with one row per
 * round, one column per slot and a closing sum row. Slots are identified by AnwahlBehaelterKey,
 * whose equality rests only on the slot order number, so the article dictionary and each round's
 * slot dictionary match entries through that number.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Data;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmFuellzettel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

		/// <remarks>readonly</remarks>
		public int FuellzettelID { get; private set; }
		/// <remarks>readonly</remarks>
		public String Objektnummer { get; private set; }

        /// <summary>
        /// Unveränderbare Objektkennung aus OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Kennung { get; private set; }

        /// <summary>
        /// Unveränderbarere Hauptadresse-Nummer aus OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Kto { get; private set; }

        /// <summary>
        /// Unveränderbare Adresse-Nummer, Primary Key aus OL
        /// </summary>
        /// <remarks>readonly</remarks>
        public int? Adresse { get; private set; }

        /// <summary>
        /// OL-Matchcode, enhält der Vendon-Datenbank auch hier veränderte Daten erfasst werden können
        /// </summary>
        /// <remarks>readonly</remarks>
        public String Standort { get; private set; }

        /// <summary>
        /// Befüller; Benutzer-Kurzbezeichnung (Geteilt mit WebAnwendung):
        /// Der Benutzer-Kurzbezeichnung wird verwendet, weil meistens mehrere Menschen logisch den Benutzer in der Vending-Datenbank und im OL nutzen ("VEN")
        /// </summary>
        public String Befueller { get; set; }

		/// <summary>
		/// Userkurzbezeichnung
		/// </summary>
		/// <remarks>readonly</remarks>
		public String AngelegtVon { get; private set; }

		/// <remarks>readonly</remarks>
		public DateTime AngelegtAm { get; private set; }

		/// <summary>
		/// Userkurzbezeichnung
		/// </summary>
		public String BearbeitetVon { get; set; }

		public DateTime? BearbeitetAm { get; set; }

		/// <remarks>readonly</remarks>
		public int? BelID { get; private set; }
		/// <remarks>readonly</remarks>
		public String OLBelegnummer { get; private set; }
		/// <remarks>readonly</remarks>
		public String BelegVon { get; private set; }

		/// <remarks>readonly</remarks>
		public DateTime? BelegAm { get; private set; }

		/// <summary>
		/// Unveränderbare Vending Objektkennung, 
		/// Primary Key, 
		/// wird im OL nicht verwendet
		/// </summary>
		/// <remarks>readonly</remarks>
		public String Objektkennung { get; private set; }

        /// <summary>
        /// Unveränderbare Vending Objektbezeichnung, 
        /// </summary>
        /// <remarks>readonly</remarks>
        public String ObjektBezeichnung { get; private set; }

        /// <summary>
        /// Nicht mehr anzuzeigener OL-Matchcode, enhält der OL-Datenbank auch veränderte Daten erfasst
        /// </summary>
        /// <remarks>readonly</remarks>
        public String KtoMatchcode { get; private set; }

		/// <remarks>readonly</remarks>
		public Int16? Belegjahr { get; private set; }

		/// <remarks>readonly</remarks>
		public int? Belegnummer { get; private set; }

		/// <remarks>readonly</remarks>
		public String Herkunft { get; private set; }

		public String Status_HR
		{
			get
			{
				// A positive BelID means the slip has been billed. Example: BelID 42 with
				// OLBelegnummer "R-100" yields "Abgerechnet durch Beleg R-100", BelID 42 with a
				// blank number yields "Abgerechnet", and BelID null or 0 yields "Nicht
				// abgerechnet".
				return BelID.GetValueOrDefault(0) > 0 ?
					String.IsNullOrWhiteSpace(OLBelegnummer) ?
						"Abgerechnet" :
						String.Format("Abgerechnet durch Beleg {0}", OLBelegnummer) :
					"Nicht abgerechnet";
			}
		}

        private Boolean alleErfassungenAnzeigen = false;

        /// <summary>
        /// Wenn true, dann werden auch Erfassungsrunden angezeigt, welche in geschlossenen (bereits abgerechnete) Fuellzetteln erfasst wurden.
        /// Defaulf: false
        /// </summary>
        /// <remarks>Achtung, bei Verwendung werden auch die Summen aktualisiert</remarks>
        public Boolean AlleErfassungenAnzeigen
		{
			get => alleErfassungenAnzeigen;
            // The setter only stores the flag and raises no change notification, so the totals
            // change only when GetDataTable is called again.
            set => alleErfassungenAnzeigen = value;
		}

		/// <summary>
		/// Keys are appended in the order AddArtikel first receives them, and nothing in this class
		/// reorders the list.
		/// </summary>
		public List<AnwahlBehaelterKey> AnwahlBehaelterKeyListSorted { get; private set; }
		public Dictionary<AnwahlBehaelterKey, vmArtikel> Artikel { get; private set; }

		public List<vmArtikel> ArtikelListe
		{
			// Builds a new list from the dictionary values on every read.
			get => Artikel.Values.ToList();
		}

		/// <summary>
		/// Must be assigned before GetDataTable is called, since the reader constructor sets it to
		/// null and GetDataTable enumerates it directly.
		/// </summary>
		public List<vmErfassung> Erfassungen { get; set; } = null;
		public void AddArtikel(List<vmArtikel> _Artikel)
		{
			// Both collections are created only by the reader constructor, so this method needs an
			// instance built from a reader. A null list is ignored.
			if (_Artikel == null)
				return;

			foreach (var Artikel in _Artikel)
			{
				// Articles whose key is already present are skipped. For duplicate Reihenfolge
				// values the first article wins, and the key list and the dictionary stay in step.
				if (!this.Artikel.ContainsKey(Artikel.AnwahlBehaelterKey))
				{
					AnwahlBehaelterKeyListSorted.Add(Artikel.AnwahlBehaelterKey);
					this.Artikel.Add(Artikel.AnwahlBehaelterKey, Artikel);
				}

			}
		}

        /// <summary>
        /// Enhält die Betailinformation der Spalten für die Grid-Informationen
        /// </summary>
        public ObservableCollection<System.Web.UI.WebControls.DataGridColumn> ColumnCollection { get; private set; }

        public DataTable GetDataTable()
		{
			DataTable dt = new DataTable();

			string strHeaderCenter = "dghCenterAlign";
            string strHeaderRight = "dghRightAlign";
            string strCellCenter = "dgcCenterAlign";
			string strFachCellRight = "dgcFachRightAlign";
			string strCellRight = "dgcRightAlign";
			string strHeaderFach = "dghFachCenterAlign";

			// Am Anfang müssen die Spalten des Kolonne zugefügt werden
			dt.Columns.Add(new DataColumnExt("$", typeof(String), null, "$", "", strHeaderCenter, strCellCenter));
			dt.Columns.Add(new DataColumnExt("Datum", typeof(String), null, "Datum", "", strHeaderCenter, strCellCenter));
			dt.Columns.Add(new DataColumnExt("SummeEntnahme", typeof(decimal), null, "Summe Entnahme", "C", strHeaderRight, strCellRight));
			dt.Columns.Add(new DataColumnExt("SummeKontrolle", typeof(decimal), null, "Summe Kontrolle", "C", strHeaderRight, strCellRight));
			dt.Columns.Add(new DataColumnExt("Erfassung", typeof(bool), null, "Erfassung", "", strHeaderCenter, strCellCenter));
			// One decimal column per slot follows. It is named by ColumnName, captioned with the
			// slot selection or "-" when that is blank, and formatted with the article's decimal
			// places. The slot's Summe is reset here so that totals from an earlier call do not
			// carry over.
			foreach (var ArtikelKey in Artikel.Keys)
			{
				// wir braunche die Summen später
				var a = Artikel[ArtikelKey];
				// Dezimalstellen nach Preisliste
				dt.Columns.Add(new DataColumnExt(a.ColumnName, typeof(decimal), (String.IsNullOrWhiteSpace(a.AnwahlBehaelter) ? "-" : a.AnwahlBehaelter) , a.Bezeichnung, "F" + a.DezimalstellenBasis.GetValueOrDefault().ToString(), strHeaderFach, strFachCellRight));
				a.Summe = 0;
			}
			#region Erfassungen anlegen
			decimal gesamtSummeEntnahme = 0;
			decimal gesamtSummeKontrolle = 0;

			// Each round becomes one row. Billed rounds are skipped unless AlleErfassungenAnzeigen
			// is true, and skipped rounds add nothing to any total.
			foreach (var erfassung in Erfassungen)
			{
				if (!alleErfassungenAnzeigen && erfassung.IstAbgerechnet)
					continue;

				DataRow row = dt.NewRow();
				row["$"] = erfassung.IstAbgerechnet ? "$" : "";
				// Datum must have a value for every round shown. The text uses the current
				// culture's weekday abbreviation followed by day, month and year.
				row["Datum"] = erfassung.Datum.Value.ToString("ddd, dd.MM.yyyy");
				row["SummeEntnahme"] = erfassung.SummeEntnahme.ToSqlNullable();
				row["SummeKontrolle"] = erfassung.SummeKontrolle.ToSqlNullable();
				row["Erfassung"] = erfassung.IstErfassung;

				// Grand totals count a missing round total as zero.
				gesamtSummeEntnahme += erfassung.SummeEntnahme.GetValueOrDefault(0);
				gesamtSummeKontrolle += erfassung.SummeKontrolle.GetValueOrDefault(0);

				// Only slots present in the round's dictionary get a cell, and the others stay
				// empty. The cell shows the outbound quantity MengeHin, and the slot total adds it
				// with null counted as zero. Example: rounds with 5, null and 3 for one slot give
				// a slot Summe of 8.
				if (erfassung.ErfassungAnwahl != null)
				{
					foreach (var key in Artikel.Keys)
					{
						var ArtikelObjekt = Artikel[key];
						if (erfassung.ErfassungAnwahl.ContainsKey(ArtikelObjekt.AnwahlBehaelterKey))
						{
							row[ArtikelObjekt.ColumnName] = erfassung.ErfassungAnwahl[ArtikelObjekt.AnwahlBehaelterKey].MengeHin.ToSqlNullable();
							ArtikelObjekt.Summe += erfassung.ErfassungAnwahl[ArtikelObjekt.AnwahlBehaelterKey].MengeHin.GetValueOrDefault(0);
						}
					}
				}
				dt.Rows.Add(row);
			}
			#endregion
			#region Summen
			// The sum row leaves the marker and Erfassung cells empty and writes "SUMME" into the
			// text date column. Each slot cell receives the slot's Summe from the loop above.
			DataRow sumrow = dt.NewRow();
			// Datum
			sumrow["Datum"] = "SUMME";
			sumrow["SummeEntnahme"] = gesamtSummeEntnahme;
			sumrow["SummeKontrolle"] = gesamtSummeKontrolle;
			
			foreach (var ArtikelKey in Artikel.Keys)
			{
				// wir braunche die Summen später
				var a = Artikel[ArtikelKey];
				sumrow[a.ColumnName] = a.Summe;
			}
			dt.Rows.Add(sumrow);
			#endregion
			return dt;
		}
		/// <summary>
		/// Identifies a slot within a slip. It carries article number, selection, container flag
		/// and conversion factor, but Equals and GetHashCode use only Reihenfolge. Two keys with
		/// the same order number and different articles are therefore the same dictionary key.
		/// </summary>
		public sealed class AnwahlBehaelterKey : IEquatable<AnwahlBehaelterKey>
        {
			public AnwahlBehaelterKey(int _Reihenfolge, String _ArtikelnummerElement, String _AnwahlBehaelter, Boolean _IstBehaelter, decimal _UmrechnungsfaktorVK)
			{
				reihenfolge = _Reihenfolge;
				this.artikelnummerElement = _ArtikelnummerElement;
				this.anwahlBehaelter = _AnwahlBehaelter;
				this.istBehaelter = _IstBehaelter;
                this.umrechnungsfaktorVK = _UmrechnungsfaktorVK;
            }

			private readonly int reihenfolge;
			private readonly String artikelnummerElement;
			private readonly String anwahlBehaelter;
			private readonly Boolean istBehaelter;
            private readonly decimal umrechnungsfaktorVK;

            public int Reihenfolge
			{
				get => reihenfolge;
			}
			public String ArtikelnummerElement
			{
				get => artikelnummerElement;
			}
			public String AnwahlBehaelter
			{
				get => anwahlBehaelter;
			}
			public Boolean IstBehaelter
			{
				get => istBehaelter;
			}
            public decimal UmrechnungsfaktorVK
            {
                get => umrechnungsfaktorVK;
            }
            public Boolean Equals(AnwahlBehaelterKey _Other)
            {
                // No == operator is defined, so this is a reference check against null.
                if (_Other == null)
                    return false;

                return EqualityComparer<int>.Default.Equals(this.Reihenfolge, _Other.Reihenfolge);
            }

            public override bool Equals(object o)
            {
                return Equals(o as AnwahlBehaelterKey);
            }

            public override int GetHashCode()
            {
                int hash = 13;
                // The hash depends only on Reihenfolge, matching Equals; for Reihenfolge 4 it is
                // 13 × 7 + 4 = 95.
                hash = (hash * 7) + reihenfolge.GetHashCode();
                return hash;
            }
        }
        #region Database-Methods
        public vmFuellzettel()
		{
		}

		/// <summary>
		/// Reads the slip's row and starts with an empty key list, an empty article dictionary and
		/// no rounds. Articles and rounds are attached afterwards.
		/// </summary>
		public vmFuellzettel(IGenericReader _Reader)
		{
			this.FuellzettelID = _Reader.GetInt32("FuellzettelID");
			this.Objektnummer = _Reader.GetString("Objektnummer");
			this.Kennung = _Reader.GetString("Kennung");
			this.Kto = _Reader.GetString("Kto");
			this.KtoMatchcode = _Reader.GetString("KtoMatchcode");
			this.Adresse = _Reader.GetNullableInt32("Adresse");
			this.Standort = _Reader.GetString("Standort");
			this.Befueller = _Reader.GetString("Befueller");
			this.AngelegtVon = _Reader.GetString("AngelegtVon");
			this.AngelegtAm = _Reader.GetDateTime("AngelegtAm");
			this.BearbeitetVon = _Reader.GetString("BearbeitetVon");
			this.BearbeitetAm = _Reader.GetNullableDateTime("BearbeitetAm");
			this.BelID = _Reader.GetNullableInt32("BelID");
			this.OLBelegnummer = _Reader.GetString("OLBelegnummer");
			this.BelegVon = _Reader.GetNullableString("BelegVon");
			this.BelegAm = _Reader.GetNullableDateTime("BelegAm");
			this.Herkunft = _Reader.GetString("Herkunft");
			this.Belegjahr = _Reader.GetNullableInt16("Belegjahr");
			this.Belegnummer = _Reader.GetNullableInt32("Belegnummer");
			this.Objektkennung = _Reader.GetString("Objektkennung");
			this.ObjektBezeichnung = _Reader.GetString("ObjektBezeichnung");
			this.AnwahlBehaelterKeyListSorted = new List<AnwahlBehaelterKey>();
			this.Artikel = new Dictionary<AnwahlBehaelterKey, vmArtikel>();
			this.Erfassungen = null;
		}
		#endregion
	}
}
