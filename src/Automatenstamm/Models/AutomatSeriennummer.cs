/*
 * Pairs machine numbers with serial numbers and bundles them with a template machine number and a
 * copy-customer flag, for exchange as compact JSON. The collection is a List subclass that
 * Json.NET writes as an object through its private Items property. ToJSON produces that text.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Automatenstamm.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class AutomatSeriennummer : zenlera.Vending.Automatenstamm.Interfaces.IAutomatSeriennummer
    {
        [JsonProperty("obj")]
        public string Objektnummer { get; set; }

        [JsonProperty("ser")]
        public string Seriennummer { get; set; }
    }
    /// <summary>
    /// JsonObject with OptIn makes Json.NET write this list as an object containing only the marked
    /// members, not as a plain array.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class AutomatSeriennummern : List<AutomatSeriennummer>, zenlera.Vending.Automatenstamm.Interfaces.IAutomatSeriennummern {

        [JsonProperty("vo")]
        public string VorlageObjektnummer { get; set; }

        [JsonProperty("vk")]
        public bool VorlageKundeKopieren { get; set; } = false;
        public new AutomatSeriennummer this[int index] { get { return base[index]; } }
        public new int Count { get { return base.Count; } }
        public new void Add(AutomatSeriennummer item) { base.Add(item); }
        public new void Clear() { base.Clear(); }
        public new void Remove(AutomatSeriennummer item) { base.Remove(item); }

        /// <summary>
        /// The getter hands out a copy. Replace makes the deserializer assign a new list to the
        /// setter, which refills this collection instead of adding to a discarded copy.
        /// </summary>
        [JsonProperty("items", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<AutomatSeriennummer> Items { get { return new List<AutomatSeriennummer>(this); } set { base.Clear(); if (value != null) base.AddRange(value); } }

        public string ToJSON()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
