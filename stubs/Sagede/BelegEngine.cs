// Stand-in for the ERP host's document engine (Sagede.OfficeLine.Wawi.BelegEngine and its proxy
// BelegHandler): documents (Beleg) with positions, user properties, validation and saving into the
// database stand-in (StandInDatabase.SavedBelege); also the position types (Wawi.Tools) and the
// sales price functions (Wawi.Basic.Preise) over the stand-in price table StandInDatabase.VKPreise.
using System;
using System.Collections.Generic;
using System.Linq;
using Sagede.Core.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared.Customizing;
using Sagede.OfficeLine.Wawi.Tools;

namespace Sagede.OfficeLine.Wawi.Tools
{
    public enum Positionstyp { Artikel, Text, Überschrift }
}

namespace Sagede.OfficeLine.Wawi.BelegEngine.Interop90
{
    public interface AbfBeleg { }
}

namespace Sagede.OfficeLine.Wawi.BelegEngine
{
    /// <summary>A document. Save validates, gives a new Handle and records it in the database stand-in.</summary>
    public class Beleg : IDisposable, Interop90.AbfBeleg
    {
        public Beleg(Mandant _Mandant)
        {
            Mandant = _Mandant;
        }

        internal Mandant Mandant { get; }

        public int Handle { get; set; }
        public int HandleNew { get; set; }
        public string Kennzeichen { get; set; }
        public Belegart Belegart => new Belegart(Kennzeichen);
        public string A0Konto { get; set; }
        public int A1AdressNummer { get; set; }
        public DateTime Belegdatum { get; set; }
        public DateTime Liefertermin { get; set; }
        public string BelegnummerFormatiert { get; set; }
        public int Erfassungsart { get; set; }
        public string VKTour { get; set; }
        public string VKVertreter { get; set; }
        public Bag Bag { get; } = new Bag();
        public List<BelegPosition> Positionen { get; } = new List<BelegPosition>();
        public List<BelegPosition> PositionenDeleted { get; } = new List<BelegPosition>();
        public UserPropertyCollection UserProperties { get; } = new UserPropertyCollection();
        public Errors Errors { get; } = new Errors();

        public void set_UserProperty(string name, object value) => UserProperties.Set(name, value);

        /// <summary>Numbers the positions 1, 2, 3, ... in list order.</summary>
        public void Renumber()
        {
            for (int i = 0; i < Positionen.Count; i++) Positionen[i].Positionsnummer = (i + 1).ToString();
        }

        /// <summary>The stand-in keeps no totals; nothing to calculate.</summary>
        public void Calculate(bool b) { }

        /// <summary>Collects errors: document type, account, and the article number of article positions.</summary>
        public void Validate(bool b)
        {
            Errors.Clear();
            if (string.IsNullOrWhiteSpace(Kennzeichen)) Errors.Add("Belegart fehlt.");
            if (string.IsNullOrWhiteSpace(A0Konto)) Errors.Add("Konto fehlt.");
            for (int i = 0; i < Positionen.Count; i++)
                if (Positionen[i].Positionstyp == Positionstyp.Artikel && string.IsNullOrWhiteSpace(Positionen[i].Artikelnummer))
                    Errors.Add("Position " + (i + 1) + ": Artikelnummer fehlt.");
        }

        public bool Save(bool b)
        {
            Validate(b);
            if (Errors.Count > 0) return false;
            var db = Mandant.Database;
            if (Handle == 0) Handle = HandleNew != 0 ? HandleNew : db.NextHandle();
            HandleNew = Handle;
            if (string.IsNullOrEmpty(BelegnummerFormatiert)) BelegnummerFormatiert = Handle.ToString();
            foreach (var p in Positionen) if (p.Handle == 0) p.Handle = db.NextHandle();
            if (!db.SavedBelege.Contains(this)) db.SavedBelege.Add(this);
            return true;
        }

        /// <summary>Loads a document saved before (StandInDatabase.SavedBelege) by its handle; false when there is none.</summary>
        public bool Load(int handle)
        {
            var saved = Mandant.Database.SavedBelege.FirstOrDefault(x => x.Handle == handle);
            if (saved == null) return false;
            Handle = HandleNew = saved.Handle;
            Kennzeichen = saved.Kennzeichen; A0Konto = saved.A0Konto; A1AdressNummer = saved.A1AdressNummer;
            Belegdatum = saved.Belegdatum; Liefertermin = saved.Liefertermin; BelegnummerFormatiert = saved.BelegnummerFormatiert;
            Positionen.Clear(); Positionen.AddRange(saved.Positionen);
            return true;
        }

        public void Dispose() { }
    }

    public class Belegart
    {
        internal Belegart(string kennzeichen) { Kennzeichen = kennzeichen; }
        public string Kennzeichen { get; }
    }

    public class Errors
    {
        private readonly List<string> descriptions = new List<string>();
        public int Count => descriptions.Count;
        public string GetDescriptionSummary() => string.Join(Environment.NewLine, descriptions);
        internal void Add(string description) => descriptions.Add(description);
        internal void Clear() => descriptions.Clear();
    }

    /// <summary>User-defined fields by name; an unknown name gives null.</summary>
    public class UserPropertyCollection
    {
        private readonly Dictionary<string, UserProperty> items = new Dictionary<string, UserProperty>(StringComparer.OrdinalIgnoreCase);

        public UserProperty this[string name] => items.TryGetValue(name, out var p) ? p : null;

        internal void Set(string name, object value)
        {
            if (!items.TryGetValue(name, out var p)) items[name] = p = new UserProperty();
            p.Value = value;
        }

        internal IEnumerable<KeyValuePair<string, UserProperty>> Items => items;
    }

    public class UserProperty
    {
        public object Value { get; set; }
        public override string ToString() => Value?.ToString();
    }

    /// <summary>A document position; the constructor does not add it to the parent's list.</summary>
    public class BelegPosition
    {
        public BelegPosition(Beleg parent) { Parent = parent; }

        public Beleg Parent { get; }
        public int Handle { get; set; }
        public string Positionsnummer { get; set; }
        public Positionstyp Positionstyp { get; set; }
        public string Artikelnummer { get; set; }
        public int AuspraegungId { get; set; }
        public string Matchcode { get; set; }
        public string Langtext { get; set; }
        public decimal Menge { get; set; }
        public decimal MengeBasis { get; set; }
        public string Mengeneinheit { get; set; }
        public string BasisMengeneinheit { get; set; }
        public ArtikelMengenart Mengenart { get; set; }
        public decimal UmrechnungsfaktorHandelME { get; set; } = 1;
        public decimal VKUmrechnungsfaktorVerpackungsME { get; set; } = 1;
        public short MengeBasisNks { get; set; } = 2;
        public short MengeHandelNks { get; set; } = 2;
        public short VKMengeVerpackungNks { get; set; } = 2;
        public decimal Einzelpreis { get; set; }
        public Bag Bag { get; } = new Bag();
        public List<PositionLagerplatz> Lagerplatz { get; } = new List<PositionLagerplatz>();
        public UserPropertyCollection UserProperties { get; } = new UserPropertyCollection();

        public object get_UserProperty(string name) => UserProperties[name]?.Value;
        public void set_UserProperty(string name, object value) => UserProperties.Set(name, value);

        /// <summary>Makes the position an article position for the article.</summary>
        public void SetArtikel(string artikelnummer, int auspraegungId)
        {
            Artikelnummer = artikelnummer;
            AuspraegungId = auspraegungId;
            Positionstyp = Positionstyp.Artikel;
        }
    }

    public class PositionLagerplatz
    {
        public decimal Menge { get; set; }
        public decimal MengeBasis { get; set; }
    }

    /// <summary>DCM context of a document list (e.g. BelegLesenDatenbeschaffung).</summary>
    public class DcmContextBeleg : IDcmContext
    {
        public DcmContextBeleg(Mandant mandant, DcmDefinitionManager.DcmListId listId, Beleg beleg)
        {
            Mandant = mandant; ListId = listId; Beleg = beleg;
        }
        public DcmDefinitionManager.DcmListId ListId { get; }
        public string Listname => ListId.ToString();
        public Mandant Mandant { get; }
        public Beleg Beleg { get; }
    }

    /// <summary>DCM context before a document is saved (BelegNachBerechnungenSchreiben).</summary>
    public class DcmContextBelegBeforeSave : IDcmContext
    {
        public DcmContextBelegBeforeSave(Mandant mandant, Beleg beleg)
        {
            Mandant = mandant; Beleg = beleg;
        }
        public DcmDefinitionManager.DcmListId ListId => DcmDefinitionManager.DcmListId.BelegNachBerechnungenSchreiben;
        public string Listname => ListId.ToString();
        public Mandant Mandant { get; }
        public Beleg Beleg { get; }
    }
}

namespace Sagede.OfficeLine.Wawi.BelegProxyEngine
{
    using Sagede.OfficeLine.Wawi.BelegEngine;

    /// <summary>
    /// Converts documents to and from the DataContainer the app-library functions get. Layout: the document's
    /// fields under their names (Handle, Kennzeichen, A0Konto, A1AdressNummer, Belegdatum, Liefertermin,
    /// BelegnummerFormatiert, Erfassungsart, VKTour, VKVertreter), "IsDirty" (short), "UserProperties"
    /// (DataContainer name → value) and "Positionen" (List&lt;DataContainer&gt;); a position has its fields under
    /// their names, "IsSelected" (short) and "UserProperties".
    /// </summary>
    public static class BelegHandler
    {
        private static readonly string[] belegFelder = { "Handle", "Kennzeichen", "A0Konto", "A1AdressNummer", "Belegdatum", "Liefertermin",
            "BelegnummerFormatiert", "Erfassungsart", "VKTour", "VKVertreter" };
        private static readonly string[] positionFelder = { "Handle", "Positionsnummer", "Positionstyp", "Artikelnummer", "AuspraegungId", "Matchcode",
            "Langtext", "Menge", "MengeBasis", "Mengeneinheit", "BasisMengeneinheit", "Mengenart", "UmrechnungsfaktorHandelME",
            "VKUmrechnungsfaktorVerpackungsME", "MengeBasisNks", "MengeHandelNks", "VKMengeVerpackungNks", "Einzelpreis" };

        public static Beleg FromDataContainer(Mandant m, DateTime date, DataContainer data)
        {
            var beleg = new Beleg(m) { Belegdatum = date };
            Lesen(beleg, belegFelder, data);
            beleg.Bag.ShortValues["IsDirty"] = data.GetValue<short>("IsDirty");
            LesenUserProperties(beleg.UserProperties, data["UserProperties"] as DataContainer);
            if (data["Positionen"] is IEnumerable<DataContainer> positionen)
                foreach (var pd in positionen)
                {
                    var p = new BelegPosition(beleg);
                    Lesen(p, positionFelder, pd);
                    p.Bag.ShortValues["IsSelected"] = pd.GetValue<short>("IsSelected");
                    LesenUserProperties(p.UserProperties, pd["UserProperties"] as DataContainer);
                    beleg.Positionen.Add(p);
                }
            return beleg;
        }

        public static DataContainer ToDataContainer(Mandant m, Beleg b)
        {
            var data = Schreiben(b, belegFelder);
            data["IsDirty"] = b.Bag.ShortValues.TryGetValue("IsDirty", out var d) ? d : (short)0;
            data["UserProperties"] = SchreibenUserProperties(b.UserProperties);
            data["Positionen"] = b.Positionen.Select(p =>
            {
                var pd = Schreiben(p, positionFelder);
                pd["IsSelected"] = p.Bag.ShortValues.TryGetValue("IsSelected", out var s) ? s : (short)0;
                pd["UserProperties"] = SchreibenUserProperties(p.UserProperties);
                return pd;
            }).ToList();
            return data;
        }

        private static void Lesen(object target, string[] felder, DataContainer data)
        {
            foreach (var f in felder)
            {
                if (!data.Contains(f)) continue;
                var prop = target.GetType().GetProperty(f);
                prop.SetValue(target, data.GetValue(f, prop.PropertyType));
            }
        }

        private static DataContainer Schreiben(object source, string[] felder)
        {
            var data = new DataContainer();
            foreach (var f in felder) data[f] = source.GetType().GetProperty(f).GetValue(source);
            return data;
        }

        private static void LesenUserProperties(UserPropertyCollection target, DataContainer data)
        {
            if (data == null) return;
            foreach (var n in data.Names) target.Set(n, data[n]);
        }

        private static DataContainer SchreibenUserProperties(UserPropertyCollection source)
        {
            var data = new DataContainer();
            foreach (var item in source.Items) data[item.Key] = item.Value.Value;
            return data;
        }
    }
}

namespace Sagede.OfficeLine.Wawi.Basic
{
    using Sagede.OfficeLine.Data;

    /// <summary>Sales prices and discounts from the stand-in price table (StandInDatabase.VKPreise): the customer's
    /// own row before a row for every customer, then the highest "AbMenge" not above the quantity.</summary>
    public static class Preise
    {
        private static StandInVKPreis Finden(Mandant m, string artikelnummer, string kto, decimal menge)
            => m.Database.VKPreise
                .Where(p => string.Equals(p.Artikelnummer, artikelnummer, StringComparison.OrdinalIgnoreCase)
                            && (p.Konto == null || string.Equals(p.Konto, kto, StringComparison.OrdinalIgnoreCase))
                            && p.AbMenge <= menge)
                .OrderByDescending(p => p.Konto != null).ThenByDescending(p => p.AbMenge)
                .FirstOrDefault();

        public static bool GetVKEinzelpreis(Mandant m, string artikelnummer, int auspraegungId, string kto, DateTime datum, decimal menge,
            ref decimal einzelpreis, ref int preisDezimalstellen, ref string steuerschluessel, bool flag, ref bool besondereBesteuerung, ref short taxId)
        {
            var p = Finden(m, artikelnummer, kto, menge);
            if (p == null) return false;
            einzelpreis = p.Einzelpreis;
            preisDezimalstellen = p.Dezimalstellen;
            steuerschluessel = p.Steuerschluessel;
            besondereBesteuerung = p.BesondereBesteuerung;
            taxId = p.TaxId;
            return true;
        }

        public static bool GetVKRabattsatz(Mandant m, string artikelnummer, int auspraegungId, string kto, DateTime datum, decimal menge,
            ref decimal rabatt, ref int dezimalstellen, ref bool istAktion)
        {
            var p = Finden(m, artikelnummer, kto, menge);
            if (p == null) return false;
            rabatt = p.Rabatt;
            dezimalstellen = 2;
            istAktion = p.IstAktion;
            return true;
        }
    }
}
