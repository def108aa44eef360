/*
 * One saved week template (head row of netObjektTourenplanungVorlagenKopf with its position counts).
 */
using System;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
    /// <summary>
    /// Read-only after construction; the parameterless constructor leaves every value at its
    /// default.
    /// </summary>
    public class vmWochenVorlage
    {
        public vmWochenVorlage()
        {
        }

        /// <summary>
        /// The column names, including the lowercase idVorlage and nameVorlage, must match the
        /// query exactly.
        /// </summary>
        public vmWochenVorlage(IGenericReader _Reader)
        {
            this.Id = _Reader.GetInt32("idVorlage");
            this.NameVorlage = _Reader.GetString("nameVorlage");
            this.Beschreibung = _Reader.GetString("Beschreibung");
            this.AngelegtVon = _Reader.GetString("AngelegtVon");
            // Creation and change timestamps are nullable and may be missing.
            this.AngelegtAm = _Reader.GetNullableDateTime("AngelegtAm");
            this.GeaendertVon = _Reader.GetString("GeaendertVon");
            this.GeaendertAm = _Reader.GetNullableDateTime("GeaendertAm");
            // Both counts are read as non-null ints from the head row's query.
            this.AnzahlPositionen = _Reader.GetInt32("AnzahlPositionen");
            this.AnzahlPositionenInTouren = _Reader.GetInt32("AnzahlPositionenInTouren");
        }

        public int Id { get; private set; }
        public string NameVorlage { get; private set; }
        public string Beschreibung { get; private set; }
        public string AngelegtVon { get; private set; }
        public DateTime? AngelegtAm { get; private set; }
        public string GeaendertVon { get; private set; }
        public DateTime? GeaendertAm { get; private set; }
        public int AnzahlPositionen { get; private set; }
        public int AnzahlPositionenInTouren { get; private set; }
    }
}
