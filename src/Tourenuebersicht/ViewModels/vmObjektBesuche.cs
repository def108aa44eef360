/*
 * The number of planned visits of one machine in the shown week, with its fill rhythm.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    public class vmObjektBesuche
    {
        /// <summary>
        /// The two rhythm columns are nullable shorts; AnzahlBesuche must not be null.
        /// </summary>
        public vmObjektBesuche(IGenericReader _Reader)
        {
            this.Objektnummer = _Reader.GetString("Objektnummer");
            this.FuellrhythmusAlleWochen = _Reader.GetNullableInt16("FuellrhythmusAlleWochen");
            this.FuellrhythmusJeTage = _Reader.GetNullableInt16("FuellrhythmusJeTage");
            this.AnzahlBesuche = _Reader.GetInt32("AnzahlBesuche");
        }

        /// <summary>
        /// For rows built in memory; both rhythm values stay null.
        /// </summary>
        public vmObjektBesuche(string _Objektnummer, int _AnzahlBesuche)
        {
            this.Objektnummer = _Objektnummer;
            this.AnzahlBesuche = _AnzahlBesuche;
        }

        public string Objektnummer { get; private set; }
        public short? FuellrhythmusAlleWochen { get; private set; }
        public short? FuellrhythmusJeTage { get; private set; }
        /// <summary>
        /// Unlike the other properties, the visit count has a public setter, so it can be changed
        /// after construction.
        /// </summary>
        public int AnzahlBesuche { get; set; }
    }
}
