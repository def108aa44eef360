/*
 * One machine entry for a fill article: the machine, its Anwahl, its capacity and the number of
 * decimal places (NKS). When a container type is assigned, its capacity replaces the row's own
 * value and the capacity can no longer be edited.
 */
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace zenlera.Vending.Automatenstamm.ViewModels
{
    public class vmAutomatFuellartikel : vmBase
    {
        public string AutomatNummer { get; private set; }
        public string AutomatKennung { get; private set; }
        public string Bezeichnung { get; private set; }
        public string Anwahl { get; private set; }
        public Int16? NKS { get; private set; }

        private BehaelterTyp behaelterTyp = null;
        public BehaelterTyp BehaelterTyp
        {
            get => behaelterTyp;
            set
            {
                SetProperty(ref behaelterTyp, value, nameof(BehaelterTyp));
                NotifyPropertyChanged(nameof(Kapazitaet));
                NotifyPropertyChanged(nameof(IsKapazitaetEnabled));
            }
        }

        private decimal? kapazitaet = null;
        /// <summary>
        /// The numeric capacity, which is what vmTauschFuellartikel.Apply writes back; the
        /// Kapazitaet text is used only for display.
        /// </summary>
        public decimal? KapazitaetDec => BehaelterTyp?.Kapazitaet ?? kapazitaet;
        public string Kapazitaet
        {
            // Formatted with NKS decimal places, or none when NKS is null. For example, 12.5 with
            // NKS 2 gives "12.50" in the current culture's number format.
            get => (BehaelterTyp?.Kapazitaet ?? kapazitaet)?.ToString($"N{NKS ?? 0}");
            set
            {
                decimal val;
                // Text that does not parse sets the stored capacity to null. While a container
                // type is set, the getter still shows the container's capacity.
                if (decimal.TryParse(value, out val))
                    this.SetProperty(ref kapazitaet, val, nameof(Kapazitaet));
                else
                    this.SetProperty(ref kapazitaet, null, nameof(Kapazitaet));
            }
        }

        public bool IsKapazitaetEnabled => BehaelterTyp == null;

        public vmAutomatFuellartikel() { }

        public vmAutomatFuellartikel(IGenericReader _Reader, List<BehaelterTyp> _BehaelterTypen)
        {
            AutomatNummer = _Reader.GetString("Objektnummer");
            AutomatKennung = _Reader.GetString("Objektkennung");
            Bezeichnung = _Reader.GetString("Bezeichnung");
            Anwahl = _Reader.GetString("Anwahl");
            kapazitaet = _Reader.GetDecimal("Kapazitaet");
            NKS = _Reader.GetInt16("NKS");
            // The container is looked up only when the list has entries. An ID that is not in the
            // list leaves BehaelterTyp null and keeps the capacity editable.
            if (_BehaelterTypen != null && _BehaelterTypen.Count > 0)
                BehaelterTyp = _BehaelterTypen.FirstOrDefault(x => x.ID == _Reader.GetInt32("BehaelterTyp"));
        }
    }
}
