/*
 * Reacts to a change of one field named by _Field by querying the database and writing dependent
 * values back into output parameters. A customer change fills the address, currency and price
 * flag. A delivery address change fills the cost center. An Objektkennung change rejects
 * duplicates within the client. An Artikelnummer change fills the proof flag. The three share
 * fields are kept so that they add up to 1. A MessageException cancels with its message for the
 * user, and other exceptions, including unknown fields, cancel with their full text.
 */
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using System;
using System.Data;
using System.Data.SqlTypes;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatAfterUpdate : MacroProcessBase
    {
        protected override string Name { get { return this.GetType().Name; } }

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                // One command serves the whole call, and each branch sets its text and parameters
                // exactly once.
                IGenericCommand ocmd = Mandant.CreateCommand();
                string sField = parameters.TryGetItem("_Field")?.Value;
                if (string.IsNullOrWhiteSpace(sField)) throw new ArgumentNullException("_Field");
                switch (sField)
                {
                    case "Kunde":
                        {
                            string sKto = parameters.TryGetItem("Kunde")?.Value;
                            NamedParameter para_Lieferadresse = parameters.TryGetItem("_Lieferadresse") ?? throw new ArgumentNullException("_Lieferadresse");
                            // Only _Lieferadresse is required. The price flag and currency
                            // parameters are used only when the customer row is found.
                            NamedParameter para_Preiskennzeichen = parameters.TryGetItem("_Preiskennzeichen");
                            NamedParameter para_WKz = parameters.TryGetItem("_WKz");

                            if (!string.IsNullOrWhiteSpace(sKto))
                            {
                                // All lookups are filtered by the current client id (Mandant.Id),
                                // so account numbers from other clients never match.
                                ocmd.CommandText = "SELECT TOP(1) Adresse, WKz, Preiskennzeichen FROM KHKKontokorrent WHERE Kto=@Kunde AND Mandant=@Mandant";
                                ocmd.AppendInParameter("Kunde", typeof(string), sKto);
                                ocmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                                using (IGenericReader ord = ocmd.ExecuteReader())
                                {
                                    if (ord.Read())
                                    {
                                        // A null address becomes an empty string, because ToString
                                        // on an empty nullable int returns "".
                                        para_Lieferadresse.Value = ord.GetNullableInt32("Adresse").ToString();
                                        para_WKz.Value = ord.GetString("WKz");
                                        // A stored value of -1 maps to 1, and every other value
                                        // maps to 0.
                                        para_Preiskennzeichen.SetInt32(ord.GetInt16("Preiskennzeichen") == -1 ? 1 : 0);
                                    }
                                }
                            }
                            else para_Lieferadresse.Value = null;
                        }
                        break;

                    case "Lieferadresse":
                        {
                            string sKto = parameters.TryGetItem("Kunde")?.Value;
                            int? nAdresse = parameters.TryGetItem("Lieferadresse")?.GetNullableInt32();
                            NamedParameter para_Kostenstelle = parameters.TryGetItem("_Kostenstelle");
                            NamedParameter para_KostenstelleBezeichnung = parameters.TryGetItem("_KostenstelleBezeichnung");

                            // COALESCE picks the cost center from the chosen delivery address
                            // first, then from the customer's main address, then from the account
                            // itself. The LEFT JOIN lets a missing delivery address fall through.
                            // If no row comes back, both output parameters stay unchanged.
                            ocmd.CommandText = @"SELECT kst.KstStelle, kst.Bezeichnung
                                                        FROM (
	                                                        SELECT COALESCE(a2.USER_Kostenstelle, a1.USER_Kostenstelle, k.Kostenstelle) AS Kostenstelle
	                                                        FROM KHKKontokorrent k
		                                                        JOIN KHKAdressen a1 ON a1.Adresse=k.Adresse AND a1.Mandant=k.Mandant
		                                                        LEFT JOIN KHKAdressen a2 ON a2.Adresse=@Adresse AND a2.Mandant=k.Mandant
	                                                        WHERE k.Kto=@Kto AND k.Mandant=@Mandant
                                                        ) tmp
	                                                        JOIN KHKKostenstellen kst ON kst.KstStelle=tmp.Kostenstelle AND kst.Mandant=@Mandant";
                            ocmd.AppendInParameter("Adresse", typeof(int), nAdresse);
                            ocmd.AppendInParameter("Kto", typeof(string), sKto);
                            ocmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                            using (IGenericReader ord = ocmd.ExecuteReader())
                            {
                                if (ord.Read())
                                {
                                    para_Kostenstelle.Value = ord.GetString("KstStelle");
                                    para_KostenstelleBezeichnung.Value = ord.GetString("Bezeichnung");
                                }
                            }
                        }
                        break;

                    case "Objektkennung":
                        {
                            string sObjnr = parameters.TryGetItem("Objektnummer")?.Value;
                            string sObjkennung = parameters.TryGetItem("Objektkennung")?.Value;
                            if (string.IsNullOrWhiteSpace(sObjkennung)) throw new ArgumentNullException("Objektkennung");

                            // When an Objektnummer is given, that record is excluded so it does
                            // not clash with itself. A new record without a number is checked
                            // against all records.
                            ocmd.CommandText = "SELECT Objektnummer FROM netSMObjekte WHERE (@Objektnummer IS NULL OR Objektnummer<>@Objektnummer) AND Mandant=@Mandant AND Objektkennung=@Objektkennung";
                            ocmd.AppendInParameter("Objektnummer", typeof(string), sObjnr);
                            ocmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                            ocmd.AppendInParameter("Objektkennung", typeof(string), sObjkennung);
                            using (IGenericReader ord = ocmd.ExecuteReader())
                            {
                                // Any matching row cancels with a message naming the record that
                                // already uses the identifier.
                                if (ord.Read() && ord.HasRows) throw new MessageException("Die Kennung wird schon bei Automat " + ord.GetString("Objektnummer") + " verwendet!");
                            }
                        }
                        break;

                    case "Artikelnummer":
                        {
                            string sArtikel = parameters.TryGetItem("Artikelnummer")?.Value;
                            if (string.IsNullOrWhiteSpace(sArtikel)) throw new ArgumentNullException("Artikelnummer");

                            NamedParameter para_Nachweispflicht = parameters.TryGetItem("ArtikelnummerNachweispflicht") ?? throw new ArgumentNullException("ArtikelnummerNachweispflicht");
                            // Set to "0" before the lookup so that an unknown article leaves the
                            // flag at 0.
                            para_Nachweispflicht.Value = "0";

                            ocmd.CommandText = "SELECT TOP(1) Nachweispflicht FROM KHKArtikel WHERE Artikelnummer=@Artikelnummer AND Mandant=@Mandant";
                            ocmd.AppendInParameter("Artikelnummer", typeof(string), sArtikel);
                            ocmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                            using (IGenericReader ord = ocmd.ExecuteReader())
                            {
                                if (ord.Read()) para_Nachweispflicht.Value = ord.GetInt32("Nachweispflicht").ToString();
                            }
                        }
                        break;

                    // Only SC0 and SC2 can be edited, and SC1 is always derived as the remainder.
                    // Negative inputs are raised to 0. If the two editable shares add up to more
                    // than 1, the field just edited is cut back. For example, SC0 edited to 0.7
                    // with SC2 at 0.5 gives 1.2, so SC0 becomes 0.5 and SC1 becomes 0. SC0 at -0.2
                    // with SC2 at 0.3 gives SC0 0 and SC1 0.7.
                    case "AnteilSC0":
                    case "AnteilSC2":
                        {
                            NamedParameter para_Anteil_0 = parameters.TryGetItem("AnteilSC0") ?? throw new ArgumentNullException("AnteilSC0");
                            NamedParameter para_Anteil_1 = parameters.TryGetItem("AnteilSC1") ?? throw new ArgumentNullException("AnteilSC1");
                            NamedParameter para_Anteil_2 = parameters.TryGetItem("AnteilSC2") ?? throw new ArgumentNullException("AnteilSC2");
                            if (para_Anteil_0.GetDecimal() < 0M) para_Anteil_0.SetDecimal(0M);
                            if (para_Anteil_2.GetDecimal() < 0M) para_Anteil_2.SetDecimal(0M);

                            if (para_Anteil_0.GetDecimal() + para_Anteil_2.GetDecimal() > 1M)
                            {
                                if (sField == "AnteilSC0") para_Anteil_0.SetDecimal(1M - para_Anteil_2.GetDecimal());
                                if (sField == "AnteilSC2") para_Anteil_2.SetDecimal(1M - para_Anteil_0.GetDecimal());
                            }

                            para_Anteil_1.SetDecimal(1M - para_Anteil_0.GetDecimal() - para_Anteil_2.GetDecimal());
                        }
                        break;

                    // Fields without a handler raise NotImplementedException, which ends as a
                    // cancel with the full exception text.
                    default: throw new NotImplementedException();
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (MessageException ex)
            {
                cancel = true;
                cancelMessage = ex.Message;

                return parameters;
            }
            catch (Exception ex)
            {
                cancel = true;
                cancelMessage = ex.ToString();
                return parameters;
            }
        }

        protected override void Prepare()
        {
        }

    }
}
