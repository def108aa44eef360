/*
 * Fills in the derived fields of a filling article after a field changes, and does work only when
 * _Field is "Artikelnummer". It runs three queries in order: the article's master data with tax
 * rate and purchase prices; then the purchase cost, summed over the recipe or taken from the
 * single article and grossed up with the tax rate from the first query; and, when an add-in
 * setting allows it, the unit price from AppCore.DBLayerAT. A MessageException cancels with its
 * plain message, any other exception with its full text, and the parameters are returned either
 * way.
 */
using System;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using zenlera.Vending.Core;

namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    public class AutomatFuellartikelAfterUpdate : MacroProcessBase
    {
        protected override string Name { get => GetType().Name; }

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            // Set first so the shared AppCore holds this macro's company before AppCore.DBLayerAT
            // is called further down.
            AppCore.Mandant = Mandant;

            try
            {
                IGenericCommand command = Mandant.CreateCommand();

                var spezifikation = parameters.TryGetItem("_Field")?.Value;
                // A missing or blank input throws here and ends in the general catch, which
                // cancels with the exception text.
                if (string.IsNullOrWhiteSpace(spezifikation)) throw new ArgumentNullException("_Field");
                var artikelnummer = parameters.TryGetItem("Artikelnummer")?.Value;
                if (string.IsNullOrWhiteSpace(artikelnummer)) throw new ArgumentNullException("Artikelnummer");

                // Any _Field value other than "Artikelnummer" skips the switch and returns success
                // with the parameters untouched.
                switch (spezifikation)
                {
                    case "Artikelnummer":
                        // Every output parameter is fetched before any query runs, so a form
                        // lacking one of them cancels before any value is written.
                        var pArtikelMatchcode = parameters.TryGetItem("_ArtikelMatchcode") ?? throw new ArgumentNullException("_ArtikelMatchcode");
                        var pArtikelBezeichnung = parameters.TryGetItem("_ArtikelBezeichnung") ?? throw new ArgumentNullException("_ArtikelBezeichnung");
                        var pArtikelBezeichnung2 = parameters.TryGetItem("_ArtikelBezeichnung2") ?? throw new ArgumentNullException("_ArtikelBezeichnung2");
                        var pArtikelgruppe = parameters.TryGetItem("_Artikelgruppe") ?? throw new ArgumentNullException("_Artikelgruppe");
                        var pHatRezeptur = parameters.TryGetItem("_HatRezeptur") ?? throw new ArgumentNullException("_HatRezeptur");
                        var pME = parameters.TryGetItem("_ME") ?? throw new ArgumentNullException("_ME");
                        var pNKS = parameters.TryGetItem("_NKS") ?? throw new ArgumentNullException("_NKS");
                        var pSummeEKBrutto = parameters.TryGetItem("_SummeEKBrutto") ?? throw new ArgumentNullException("_SummeEKBrutto");
                        var pLEK = parameters.TryGetItem("_LEK") ?? throw new ArgumentNullException("_LEK");
                        var pMEK = parameters.TryGetItem("_MEK") ?? throw new ArgumentNullException("_MEK");
                        var pKEK = parameters.TryGetItem("_KEK") ?? throw new ArgumentNullException("_KEK");
                        var pPreis1 = parameters.TryGetItem("_Preis1") ?? throw new ArgumentNullException("_Preis1");
                        var pPreislisteID = parameters.TryGetItem("_PreislisteID") ?? throw new ArgumentNullException("_PreislisteID");
                        var pKto = parameters.TryGetItem("_Kto") ?? throw new ArgumentNullException("_Kto");

                        // Declared outside the reader so the gross-up after the second query can
                        // use the rate read here; the only path that leaves it null is the one
                        // that throws.
                        var steuersatz = default(decimal?);

                        // Reads the base variant (AuspraegungID 0) together with the tax rate from
                        // the tax class row for land '*' and its delivery tax code; HatRezeptur is
                        // -1 when the article has bill-of-material lines, else 0. Because all
                        // joins are inner joins, an article lacking a base variant, tax class, tax
                        // code or group returns no row.
                        command.CommandText = @"SELECT a.Matchcode, a.Bezeichnung1, a.Bezeichnung2, a.Basismengeneinheit, a.DezimalstellenBasis, st.Steuersatz,
                                (CASE WHEN EXISTS(SELECT 1 FROM KHKArtikelStueckliste WHERE Stueckliste=a.Artikelnummer AND Mandant=a.Mandant) THEN -1 ELSE 0 END) AS HatRezeptur,
                                v.LetzterEK, v.MittlererEK, v.KalkulatorischerEK, ag.Bezeichnung AS ArtikelgruppeBezeichnung
                            FROM KHKArtikel a
                                JOIN KHKArtikelVarianten v ON v.Artikelnummer=a.Artikelnummer AND v.AuspraegungID=0 AND v.Mandant=a.Mandant
                                JOIN KHKSteuerklassen s ON s.Steuerklasse=a.Steuerklasse AND s.Land='*'
                                JOIN KHKSteuertabelle st ON st.Steuercode=s.Lieferung AND st.Land=s.Land
                                JOIN KHKArtikelgruppen ag ON ag.Mandant=a.Mandant AND ag.Hauptartikelgruppe=a.Hauptartikelgruppe AND ag.Artikelgruppe=a.Artikelgruppe AND ag.VaterArtikelgruppe=a.VaterArtikelgruppe
                            WHERE a.Artikelnummer=@Artikelnummer AND a.Mandant=@Mandant";
                        command.AppendInParameter("Artikelnummer", typeof(string), artikelnummer);
                        command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        using (var dr = command.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                pArtikelMatchcode.Value = dr.GetString("Matchcode");
                                pArtikelBezeichnung.Value = dr.GetString("Bezeichnung1");
                                pArtikelBezeichnung2.Value = dr.GetString("Bezeichnung2");
                                pArtikelgruppe.Value = dr.GetString("ArtikelgruppeBezeichnung");
                                pME.Value = dr.GetString("Basismengeneinheit");
                                pNKS.SetInt32((int)dr.GetInt16("DezimalstellenBasis"));
                                // A null result from ToBool counts as no recipe.
                                pHatRezeptur.SetBoolean(dr.GetInt32("HatRezeptur").ToBool() ?? false);
                                steuersatz = dr.GetDecimal("Steuersatz");

                                pLEK.SetDecimal(dr.GetDecimal("LetzterEK"));
                                pMEK.SetDecimal(dr.GetDecimal("MittlererEK"));
                                pKEK.SetDecimal(dr.GetDecimal("KalkulatorischerEK"));
                            }
                            else
                                throw new MessageException("Artikel konnte nicht gefunden werden");
                        }

                        // A fresh command starts with no parameters, so Artikelnummer and Mandant
                        // can be appended again for the next query.
                        command = Mandant.CreateCommand();
                        // Reads back the flag written from the first query, which is why that
                        // query has to run first.
                        if (pHatRezeptur.GetBoolean())
                        {
                            // For a recipe the cost is the sum over components of quantity times
                            // purchase price, and company property 40034 picks the price: 1 the
                            // calculated EK, 2 the last EK, anything else the average EK. Example:
                            // 2 × 1.50 plus 0.5 × 4.00 gives 5.00.
                            command.CommandText = @"SELECT SUM(EKPreis * Menge) AS SummeEK
                                FROM (
                                 	SELECT ISNULL(a.USER_UmrechnungsfaktorRezept, 0) AS UmrechnungsfaktorRezept, st.Menge,
                                 		CASE (SELECT CAST(Wert AS int) FROM KHKMandanten WHERE Mandant=@Mandant AND Eigenschaft=40034)
                                 			WHEN 1 THEN av.KalkulatorischerEK
                                 			WHEN 2 THEN av.LetzterEK
                                				ELSE av.MittlererEK
                                			END AS EKPreis
                                		FROM KHKArtikelStueckliste st
                                			JOIN KHKArtikel a ON a.Artikelnummer=st.Element AND a.Mandant=st.Mandant
                                			JOIN KHKArtikelVarianten av ON av.Artikelnummer=st.Element AND av.AuspraegungID=st.AuspraegungID AND av.Mandant=st.Mandant
                                		WHERE st.Stueckliste=@Artikelnummer AND st.Mandant=@Mandant
                                ) tmp";
                        }
                        else
                        {
                            // Without a recipe the same property picks one of the three prices of
                            // the base variant; a missing property row yields NULL, which falls to
                            // the average EK.
                            command.CommandText = @"SELECT CASE (SELECT CAST(Wert AS int) FROM KHKMandanten WHERE Mandant=@Mandant AND Eigenschaft=40034)
                                 	WHEN 1 THEN (SELECT KalkulatorischerEK FROM KHKArtikelVarianten WHERE Artikelnummer=@Artikelnummer AND AuspraegungID=0 AND Mandant=@Mandant)
                                 	WHEN 2 THEN (SELECT LetzterEK FROM KHKArtikelVarianten WHERE Artikelnummer=@Artikelnummer AND AuspraegungID=0 AND Mandant=@Mandant)
                                 	ELSE (SELECT MittlererEK FROM KHKArtikelVarianten WHERE Artikelnummer=@Artikelnummer AND AuspraegungID=0 AND Mandant=@Mandant)
                                END AS SummeEK";
                        }
                        command.AppendInParameter("Artikelnummer", typeof(string), artikelnummer);
                        command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        using (var dr = command.ExecuteReader())
                        {
                            // Gross equals net times (rate / 100 + 1): a net 10.00 at rate 19
                            // gives 10.00 × 1.19 = 11.90, and a null rate leaves the net value.
                            if (dr.Read())
                                pSummeEKBrutto.SetDecimal(dr.GetDecimal("SummeEK") * ((steuersatz ?? 0) / 100 + 1));
                        }

                        command = Mandant.CreateCommand();
                        // Only a row whose value is '-1' can match, so HasRows alone tells whether
                        // the price lookup runs; with no such row _Preis1 keeps its value.
                        command.CommandText = "SELECT Wert FROM netGrundlagen WHERE AddIn='zenlera.Vending.Automat' AND Eigenschaft='FuellartikelPreisfindung' AND Mandant=@Mandant AND Wert='-1'";
                        command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
                        using (var dr = command.ExecuteReader())
                        {
                            // The unit price is looked up for this article, the optional price
                            // list ID and the account in _Kto.
                            if (dr.HasRows)
                                pPreis1.SetDecimal(AppCore.DBLayerAT.GetAutomatFuellartikelEinzelpreis(artikelnummer, pPreislisteID.GetNullableInt32(), pKto.Value));
                        }

                        break;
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

        protected override void Prepare() { }
    }
}
