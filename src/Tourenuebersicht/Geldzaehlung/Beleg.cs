/*
 * Holds one cash counting document as read from a database row, with its counted sums, meter
 * reading, change, test and deposit amounts, and cash split shares. The reader constructor maps
 * each column to a property, and the parameterless constructor leaves everything at its default.
 * Missing flags and shares become false and zero, while missing change, test and deposit amounts
 * stay null, so an absent amount can be told apart from zero. The BelegPosition properties are
 * never filled here; they start as null and are only set through their public setters.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using System;

namespace zenlera.Vending.Tourenuebersicht.Geldzaehlung
{
    public class Beleg
    {
        public int ID { get; private set; }
        public string Objektnummer { get; private set; }
        public string Objektkennung { get; private set; }
        public string Kto { get; private set; }
        public int KtoAdresse { get; private set; }
        public int Adresse { get; private set; }
        public string Befueller { get; private set; }
        public decimal? Zaehlerstand { get; private set; }
        public DateTime Erfassung { get; private set; }
        public decimal SummeMuenzen { get; private set; }
        public decimal SummeJetons { get; private set; }
        public int? SummeScheine { get; private set; }
        public decimal SummeGesamt { get; private set; }
        public int? FuellzettelID { get; private set; }
        public string Belegnummer { get; private set; }

        public string Datenquelle { get; private set; }

        public bool AufteilungBargeldDynamisch { get; private set; }
        public decimal AnteilSC0 { get; private set; }
        public decimal AnteilSC1 { get; private set; }
        public decimal AnteilSC2 { get; private set; }

        /// <summary>
        /// Publicly settable, unlike most of the properties, and filled from the column
        /// "Wechselgeld", whose name lacks the Summe prefix.
        /// </summary>
        public Decimal? SummeWechselgeld { get; set; }
        public bool IsWechselgeldAusBargeld { get; private set; }

        /// <summary>
        /// Publicly settable as well, and filled from the column "Testgeld".
        /// </summary>
        public Decimal? SummeTestgeld { get; set; }
        public bool IsTestgeldAusBargeld { get; private set; }

        /// <summary>
        /// Unlike the change and test amounts, this one has a private setter, so it only comes from
        /// the "Pfandgeld" column.
        /// </summary>
        public Decimal? SummePfandgeld { get; private set; }
        public bool IsPfandgeldAusBargeld { get; private set; }

        public BelegPosition BelPosASC1 { get; set; } = null;
        public BelegPosition BelPosASC2 { get; set; } = null;
        public BelegPosition BelPosWSC1 { get; set; } = null;
        public BelegPosition BelPosWSC2 { get; set; } = null;
        public BelegPosition BelPosTSC1 { get; set; } = null;
        public BelegPosition BelPosTSC2 { get; set; } = null;
        public BelegPosition BelPosPSC1 { get; set; } = null;
        public BelegPosition BelPosPSC2 { get; set; } = null;

        public Beleg() { }

        public Beleg(IGenericReader _Reader)
        {
            ID = _Reader.GetInt32("ID");
            Objektnummer = _Reader.GetString("Objektnummer");
            Objektkennung = _Reader.GetString("Objektkennung");
            Kto = _Reader.GetString("Kto");
            KtoAdresse = _Reader.GetInt32("KtoAdresse");
            Adresse = _Reader.GetInt32("Adresse");
            Befueller = _Reader.GetString("Befueller");
            Zaehlerstand = _Reader.GetNullableDecimal("Zaehlerstand");
            Erfassung = _Reader.GetDateTime("Erfassung");
            SummeMuenzen = _Reader.GetDecimal("SummeMuenzen");
            SummeJetons = _Reader.GetDecimal("SummeJetons");
            // Banknotes are read as a nullable whole number, whereas the coin and token sums are
            // non-null decimals.
            SummeScheine = _Reader.GetNullableInt32("SummeScheine");
            SummeGesamt = _Reader.GetDecimal("SummeGesamt");
            FuellzettelID = _Reader.GetNullableInt32("FuellzettelID");
            // Belegnummer and Datenquelle may be null when a row has no value for them.
            Belegnummer = _Reader.GetNullableString("Belegnummer");
            Datenquelle = _Reader.GetNullableString("Datenquelle");
            // A NULL flag becomes false, so a row without this column value is treated as not
            // dynamic.
            AufteilungBargeldDynamisch = _Reader.GetNullableBoolean("AufteilungBargeldDynamisch").GetValueOrDefault(false);
            // A NULL share becomes zero; for example, a row with AnteilSC1 NULL yields AnteilSC1 =
            // 0.
            AnteilSC0 = _Reader.GetNullableDecimal("AnteilSC0").GetValueOrDefault(decimal.Zero);
            AnteilSC1 = _Reader.GetNullableDecimal("AnteilSC1").GetValueOrDefault(decimal.Zero);
            AnteilSC2 = _Reader.GetNullableDecimal("AnteilSC2").GetValueOrDefault(decimal.Zero);
            SummeWechselgeld = _Reader.GetNullableDecimal("Wechselgeld");
            IsWechselgeldAusBargeld = _Reader.GetNullableBoolean("WechselgeldAusBargeld").GetValueOrDefault(false);
            SummeTestgeld = _Reader.GetNullableDecimal("Testgeld");
            IsTestgeldAusBargeld = _Reader.GetNullableBoolean("TestgeldAusBargeld").GetValueOrDefault(false);
            SummePfandgeld = _Reader.GetNullableDecimal("Pfandgeld");
            IsPfandgeldAusBargeld = _Reader.GetNullableBoolean("PfandgeldAusBargeld").GetValueOrDefault(false);
        }
    }
}
