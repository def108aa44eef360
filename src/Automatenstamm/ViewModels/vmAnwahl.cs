/*
 * A view-model row for one Anwahl of an object. It holds the article, the container type, the
 * capacity and the price. Assigning Artikelnummer does not store the text directly: it runs a
 * database search that tries article numbers first and then matchcodes. A found article can fill
 * in the container and copy the price of another row with the same article from the parent.
 * Changing Preis1 pushes the new price to every other row in the parent that has the same article
 * number. The capacity comes from the chosen container type and falls back to the row's own value
 * when no container is set.
 */
using zenlera.Vending.Automatenstamm.Models;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using zenlera.Vending.Core;

namespace zenlera.Vending.Automatenstamm.ViewModels
{
    public class vmAnwahl : zenlera.Vending.Core.vmBase
    {
        /// <summary>
        /// Null when the parameterless constructor is used. In that case BehaelterListe is null,
        /// and Preis1 changes do not propagate.
        /// </summary>
        private vmAnwahlenBearbeiten parent { get; }
        private string artikelnummer = null;
        public string Artikelnummer 
        { 
            get => artikelnummer; 
            // The value only reaches the field through loadArtikel, which stores the article
            // number found in the database. Blank input, or input that matches nothing, leaves
            // Artikelnummer unchanged.
            set => loadArtikel(value);
        }

        private string anwahl = null;
        public string Anwahl 
        { 
            get => anwahl; 
            set 
            {
                refreshAnwahlen(anwahl, value);
                this.SetProperty(ref anwahl, value, nameof(Anwahl)); 
            }
        }

        private string bezeichnung = null;
        public string Matchcode { get => bezeichnung; set => this.SetProperty(ref bezeichnung, value, nameof(Matchcode)); }

        private string bemerkung = null;
        public string Bemerkung { get => bemerkung; set => this.SetProperty(ref bemerkung, value, nameof(Bemerkung)); }

        private string referenzTelemetrie = null;
        public string ReferenzTelemetrie { get => referenzTelemetrie; set => this.SetProperty(ref referenzTelemetrie, value, nameof(ReferenzTelemetrie)); }

        private BehaelterTyp behaelter = null;
        public BehaelterTyp Behaelter
        {
            get => behaelter;
            set
            {
                // The container's capacity is copied into the backing field, so that value remains
                // as Kapazitaet if the container is later cleared.
                SetProperty(ref behaelter, value, nameof(Behaelter));
                if (value != null)
                    kapazitaet = value.Kapazitaet;
                // Raised on every assignment, even null, because the Kapazitaet getter depends on
                // Behaelter.
                NotifyPropertyChanged(nameof(Kapazitaet));
            }
        }

        public int? BehaelterID
        {
            get => Behaelter?.ID;
            set
            {
                // Both null and 0 clear the container. An ID not found in BehaelterListe, or a
                // missing list, also ends in null.
                if ((value ?? 0) == 0)
                    Behaelter = null;
                else
                    Behaelter = this.BehaelterListe?.FirstOrDefault(x => x.ID == value);
            }
        }

        private decimal? kapazitaet = null;
        public decimal? Kapazitaet
        {
            // The setter is ignored while a container is set, and it raises no change notification
            // of its own.
            get => Behaelter != null ? Behaelter.Kapazitaet : kapazitaet;
            set
            {
                if (Behaelter != null)
                    return;
                kapazitaet = value;
            }
        }

        private decimal? preis1 = null;
        public decimal? Preis1
        {
            get => preis1;
            set
            {
                // The price is propagated only when the value really changed and a parent exists.
                // The other rows receive it through SetPreis, which does not call refreshPreise
                // again, so there is no endless loop.
                if (this.SetProperty(ref preis1, value, nameof(Preis1)) && parent != null)
                    refreshPreise();
            }
        }

        public List<BehaelterTyp> BehaelterListe => parent?.BehaelterListe;

        /// <summary>
        /// A new value for each instance, not loaded from the database. It is used only to skip
        /// this row when scanning the parent's rows.
        /// </summary>
        public Guid ID { get; } = Guid.NewGuid();

        public vmAnwahl()
        {
            
        }

        public vmAnwahl(vmAnwahlenBearbeiten _Parent)
        {
            this.parent = _Parent;
        }

        /// <summary>
        /// Artikelnummer and Preis1 are written to their fields directly, so loading runs neither
        /// the article search nor price propagation. Kapazitaet is set before BehaelterID. If the
        /// container ID resolves, the Behaelter setter replaces the stored capacity with the
        /// container's capacity.
        /// </summary>
        public vmAnwahl(IGenericReader _Reader, vmAnwahlenBearbeiten _Parent) : this(_Parent)
        {
            artikelnummer = _Reader.GetString("Artikelnummer");
            this.Matchcode = _Reader.GetString("Matchcode");
            this.Anwahl = _Reader.GetString("Anwahl");
            this.Bemerkung = _Reader.GetString("Bemerkung");
            this.Kapazitaet = _Reader.GetDecimal("Kapazitaet");
            this.ReferenzTelemetrie = _Reader.GetString("ReferenzTelemetrie");
            this.preis1 = _Reader.GetNullableDecimal("Preis1");
            // This must come after this(_Parent), because the ID is resolved through the parent's
            // BehaelterListe.
            this.BehaelterID = _Reader.GetNullableInt32("BehaelterTyp");
        }

        private void loadArtikel(string _Artikelnummer)
        {
            if (string.IsNullOrWhiteSpace(_Artikelnummer))
                return;

            // Erst komplette Artikelnummer suchen
            string search = _Artikelnummer.Replace('*', '%').EnsureEndsWith("%");
            // Only the first matching row by article number is taken, restricted to the current
            // Mandant and to articles flagged as Objektfuellartikel.
            var cmd = Core.AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT TOP(1) Artikelnummer, Matchcode, USER_BehaelterTyp FROM KHKArtikel WHERE Artikelnummer LIKE @Matchcode " +
                                        "AND Mandant=@Mandant " +
                                        "AND USER_IstObjektFuellartikel=-1 " + // In DB Code wurden 0 und 1 statt -1 und 0 verwendet...
                                        "ORDER BY Artikelnummer";
            cmd.AppendInParameter("Matchcode", typeof(string), search);
            cmd.AppendInParameter("Mandant", typeof(Int16), zenlera.Vending.Core.AppCore.Mandant.Id);
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.HasRows && reader.Read())
                {
                    setArtikel(reader);
                    return;
                }
            }

            // Andernfalls Matchcode durchsuchen
            cmd = Core.AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT TOP(1) Artikelnummer, Matchcode, USER_BehaelterTyp FROM KHKArtikel WHERE Matchcode LIKE @Matchcode " +
                                        "AND Mandant=@Mandant " +
                                        "AND USER_IstObjektFuellartikel=-1 " + // In DB Code wurden 0 und 1 statt -1 und 0 verwendet...
                                        "ORDER BY Artikelnummer";
            cmd.AppendInParameter("Matchcode", typeof(string), search);
            cmd.AppendInParameter("Mandant", typeof(Int16), zenlera.Vending.Core.AppCore.Mandant.Id);
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.HasRows && reader.Read())
                {
                    setArtikel(reader);
                    return;
                }
            }
        }

        private void setArtikel(IGenericReader _Reader)
        {
            // The article number comes from the database row, not from the search text, so a
            // partial input is replaced by the full number.
            this.SetProperty(ref artikelnummer, _Reader.GetString("Artikelnummer"), nameof(Artikelnummer));
            Matchcode = _Reader.GetString("Matchcode");

            // Behälter aus Artikelstamm setzen
            if (Behaelter == null && (Kapazitaet ?? 0.0M) == 0.0M)
                BehaelterID = _Reader.GetNullableInt32("USER_BehaelterTyp");

            // Preis aus ähnlichem Anwahltyp übernehmen
            decimal? preis = parent?.Anwahlen.FirstOrDefault(x => x.Artikelnummer == artikelnummer && x.ID != this.ID)?.Preis1;
            if (preis.HasValue)
                this.Preis1 = preis;
        }

        private void refreshAnwahlen(string _AnwahlAlt, string _AnwahlNeu)
        {
        }

        private void refreshPreise()
        {
            // Every row with the same Artikelnummer, except this one, receives this row's price.
            foreach (vmAnwahl anwahl in parent.Anwahlen)
            {
                if (anwahl.Artikelnummer != this.Artikelnummer || anwahl.ID == this.ID)
                    continue;

                anwahl.SetPreis(this.Preis1);
            }
        }

        public void SetPreis(decimal? _Preis)
        {
            // Performance: Kein NotifyPropertyChanged
            this.SetProperty(ref preis1, _Preis, nameof(SetPreis));
            parent.NotifyPropertyChanged(nameof(SetPreis));
        }
    }
}
