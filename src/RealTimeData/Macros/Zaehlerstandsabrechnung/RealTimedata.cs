/*
 * Each class is a macro for the Office Line real-time-data host: it derives from MacroProcessBase,
 * reports its own class name as Name, and does its work in Execute. Execute reads values from the
 * NamedParameters collection, either queries the current Mandant directly or hands off to
 * zenlera.Vending services, and writes results back into that same collection before returning it.
 * Failures are not rethrown: every catch sets cancel to true and puts text in cancelMessage.
 * Several macros store the macro's Mandant in the static AppCore.Mandant before using AppCore
 * services, so that value is process-wide state shared by all of them.
 */
using System;
using System.Linq;
using System.Text;
using Sagede.OfficeLine.Shared;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.Basic;
using Sagede.OfficeLine.Wawi.BelegBasic;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.BelegProxyEngine;
using Sagede.OfficeLine.Wawi.LagerEngine;
using Sagede.OfficeLine.Wawi.Tools;
using Sagede.Core;
using Sagede.Core.Wawi;
using Sagede.Shared.Core;
using Sagede.Shared.RealTimeData.Common;
using Sagede.OfficeLine.Shared.RealTimeData;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using zenlera.Vending.Core;

#region Kunde.Fuellartikel
namespace zenlera.Vending.RealTimeData.Macros.Zaehlerstandsabrechnung
{
	#region "Macroclass" /// 
	/// <summary>
	/// Macro : Zählerstandabrechnung.
	/// </summary>
	public class Zaehlerstandabrechnung : MacroProcessBase
	{
		#region "MacroClass Methods"
		/// <summary>
		/// Name des Makros.
		/// </summary>
		/// <value></value>
		protected override string Name
		{
			// The name comes from the runtime type, so renaming the class changes the value this
			// property returns, and a subclass would report its own name.
			get { return this.GetType().Name; }
		}
		/// <summary>
		/// Methode zum Ausführen des Macros.
		/// </summary>
		/// <param name="parameters">Parameter des Makros.</param>
		/// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
		/// <param name="cancelMessage">Meldung bei Abbruch.</param>
		protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
		{
			try
			{
				// A billing object is created for each call; every range and date property is
				// assigned from the parameters before Abrechnen is called.
				zenlera.Vending.Abrechnung.Zaehlerstandsabrechnung abrechnung = new zenlera.Vending.Abrechnung.Zaehlerstandsabrechnung();
                // Customer bounds are passed through as raw strings, while address bounds are read
                // as nullable integers.
                abrechnung.KundeVon = parameters.TryGetItem("KundeVon").Value;
                abrechnung.KundeBis = parameters.TryGetItem("KundeBis").Value;
                abrechnung.AdresseVon = parameters.TryGetItem("AdresseVon").GetNullableInt32();
                abrechnung.AdresseBis = parameters.TryGetItem("AdresseBis").GetNullableInt32();
                // The parameters AutomatVon and AutomatBis feed the Objektnummer properties; the
                // parameter names and the property names differ.
                abrechnung.ObjektnummerVon = parameters.TryGetItem("AutomatVon").Value;
                abrechnung.ObjektnummerBis = parameters.TryGetItem("AutomatBis").Value;
                // Belegdatum is read as a non-nullable DateTime, while Datum and
                // StapeldruckDruckprozess are read as nullable values.
                abrechnung.Belegdatum = parameters.TryGetItem("Belegdatum").GetDateTime();
                abrechnung.Datum = parameters.TryGetItem("Datum").GetNullableDateTime();
                abrechnung.StapeldruckDruckprozess = parameters.TryGetItem("StapeldruckDruckprozess").GetNullableInt32();
                // The integer is cast straight to the Zusammenfassung enum; a C# enum cast does
                // not check the value, so an undefined number passes through unchanged.
                zenlera.Vending.Abrechnung.Zaehlerstandsabrechnung.Zusammenfassung zusammenfassung = (zenlera.Vending.Abrechnung.Zaehlerstandsabrechnung.Zusammenfassung)parameters.TryGetItem("BelegZusammenfassen").GetInt32();
                // Subtotals are switched on for every run of this macro, whatever the parameters
                // contain.
                abrechnung.ZwischensummenBilden = true;
                // Only the summary mode, protocol type and batch-print flag are passed as
                // arguments; everything else reaches the billing object through the properties set
                // above.
                abrechnung.Abrechnen(zusammenfassung, parameters.TryGetItem("ProtokollTyp").GetInt32(), parameters.TryGetItem("Stapeldruck").GetBoolean());
                // After billing succeeds, AppCore.ConnID is written into the ConnID parameter, so
                // the returned collection carries it. The error path never writes it.
                parameters.TryGetItem("ConnID").SetInt32(zenlera.Vending.Core.AppCore.ConnID);
                cancel = false;
				cancelMessage = string.Empty;
				return parameters;
			}
			catch (Exception ex)
			{
				// Any exception cancels the macro, and only the exception message is reported,
				// without type or stack trace.
				cancel = true;
                cancelMessage = ex.Message;
				return parameters;
			}
		}
        #endregion
        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {
            // This class stores its Mandant in the static AppCore here in Prepare, not inside
            // Execute. Any other macro that assigns AppCore.Mandant overwrites the same field.
            zenlera.Vending.Core.AppCore.Mandant = Mandant;
        }
        #endregion
    }
}
#endregion

#region Vertrag
namespace zenlera.Vending.RealTimeData.Macros.Vertragsverwaltung
{
    #region "Macroclass" ///
    /// <summary>
    /// Macro : VertragAbrechnungsartikelAfterUpdate.
    /// </summary>
    public class VertragAbrechnungsartikelAfterUpdate : MacroProcessBase
    {
        #region "MacroClass Methods"
        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                // The command is created for every call but is used only when both an article and
                // a customer are given.
                var cmd = Mandant.CreateCommand();

                // _Field names the field that changed. Only "Artikelnummer" is handled; any other
                // value throws NotImplementedException, which the general catch turns into a
                // cancel carrying the full exception text.
                var field = parameters.TryGetItem("_Field")?.Value;
                if (string.IsNullOrWhiteSpace(field))
                    throw new ArgumentNullException("_Field");
                var aId = field switch
                {
                    "Artikelnummer" => parameters.TryGetItem("_Artikelnummer")?.Value,
                    _ => throw new NotImplementedException()
                };

                // The customer account is optional here; without it, the branch below clears all
                // outputs instead of looking anything up.
                var debNr = parameters.TryGetItem("_Kto")?.Value;

                // All five output parameters are checked before any database access. If one is
                // missing, an ArgumentNullException cancels the macro, and no output has been
                // written at that point.
                var pBz = parameters.TryGetItem("_Bezeichnung") ?? throw new ArgumentNullException("_Bezeichnung");
                var pBME = parameters.TryGetItem("_BME") ?? throw new ArgumentNullException("_BME");
                var pNKS = parameters.TryGetItem("_NKS") ?? throw new ArgumentNullException("_NKS");
                var pEP = parameters.TryGetItem("_Einzelpreis") ?? throw new ArgumentNullException("_Einzelpreis");
                var pRB = parameters.TryGetItem("_Rabatt") ?? throw new ArgumentNullException("_Rabatt");

                // Both keys are needed. If, for example, the article number is cleared,
                // description and unit become null, and decimal places, price and discount become
                // 0.
                if (!string.IsNullOrWhiteSpace(aId) && !string.IsNullOrWhiteSpace(debNr))
                {
                    // The query is parameterized on article number and Mandant id, so the article
                    // number is never concatenated into the SQL.
                    cmd.CommandText = "SELECT Bezeichnung1, Basismengeneinheit, DezimalstellenBasis FROM KHKArtikel WHERE Artikelnummer=@Artikelnummer AND Mandant=@Mandant";
                    cmd.AppendInParameter("Artikelnummer", typeof(string), aId);
                    cmd.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                    using (var reader = cmd.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                    {
                        // If no article row matches, description, unit and decimal places keep
                        // their previous values, while the price lookup below still runs and
                        // overwrites price and discount.
                        if (reader.Read())
                        {
                            pBz.Value = reader.GetString("Bezeichnung1");
                            pBME.Value = reader.GetString("Basismengeneinheit");
                            // DezimalstellenBasis is read as Int16 and widened to Int32 when it is
                            // stored.
                            pNKS.SetInt32(reader.GetInt16("DezimalstellenBasis"));
                        }
                    }

                    // These locals receive the ref outputs of the two price calls. preisDez is
                    // shared by both calls, so the discount call can overwrite the value the price
                    // call left.
                    decimal pe = 0;
                    int preisDez = 0;
                    string steuerschluessel = null;
                    bool hatBesondereBesteuerung = false;
                    Int16 taxid = 0;
                    decimal rabatt = 0;
                    bool istAktion = false;

                    // Preis aus Vk-Preisen vom Kunde
                    Preise.GetVKEinzelpreis(Mandant, aId, 0, debNr, DateTime.Now.Date, 1, ref pe, ref preisDez, ref steuerschluessel, false, ref hatBesondereBesteuerung, ref taxid);
                    // The discount uses the same article, customer, date and quantity; the
                    // promotion flag it returns is not used.
                    Preise.GetVKRabattsatz(Mandant, aId, 0, debNr, DateTime.Now.Date, 1, ref rabatt, ref preisDez, ref istAktion);

                    // Price and discount are written as decimals in every run of this branch, even
                    // when the article row was not found.
                    pEP.SetDecimal(pe);
                    pRB.SetDecimal(rabatt);
                }
                else
                {
                    pBz.Value = null;
                    pBME.Value = null;
                    pNKS.SetInt32(0);
                    pEP.SetDecimal(0);
                    pRB.SetDecimal(0);
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Vending.Core.MessageException ex)
            {
                // A MessageException is treated as a user-facing message and reports only its
                // text. Any other exception, in the next catch, reports ToString, which includes
                // the type and stack trace.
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
        #endregion
        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {

        }
        #endregion
    }
    #region "Macroclass" ///
    /// <summary>
    /// Macro : Vertrag - OnCurrent.
    /// </summary>
    public class VertragOnCurrent : MacroProcessBase
    {
        #region "MacroClass Methods"
        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                // _OE is required as the output; if it is absent, the macro cancels before the
                // query runs.
                var pOE = parameters.TryGetItem("_OE") ?? throw new ArgumentNullException("_OE");
                var cmd = Mandant.CreateCommand();
                // The current user's organisational unit is read from the employee table. TOP(1)
                // returns a single row even when several employees share that user name.
                cmd.CommandText = "SELECT TOP(1) USER_OE FROM KHKMitarbeiter WHERE UserName=@UserName AND Mandant=@Mandant";
                cmd.AppendInParameter("UserName", typeof(string), Mandant.Benutzer.Name);
                cmd.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                using (var reader = cmd.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                {
                    // If no employee row matches, _OE keeps its previous value. If USER_OE is
                    // NULL, the nullable int's ToString gives an empty string rather than null.
                    if (reader.Read())
                        pOE.Value = reader.GetNullableInt32("USER_OE").ToString();
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Vending.Core.MessageException ex)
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
        #endregion
        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {

        }
        #endregion
    }

    #region "Macroclass" ///
    /// <summary>
    /// Macro : Vertrag - AfterUpdate.
    /// </summary>
    public class VertragAfterUpdate : MacroProcessBase
    {
        #region "MacroClass Methods"
        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                var cmd = Mandant.CreateCommand();

                // This uses the same field dispatch as the contract article macro: only "Kunde" is
                // handled, and it reads the account from the parameter Kto, which has no leading
                // underscore.
                var field = parameters.TryGetItem("_Field")?.Value;
                if (string.IsNullOrWhiteSpace(field))
                    throw new ArgumentNullException("_Field");
                var cId = field switch
                {
                    "Kunde" => parameters.TryGetItem("Kto")?.Value,
                    _ => throw new NotImplementedException()
                };

                // Both outputs must exist before anything is read or written.
                var pAdr = parameters.TryGetItem("_Adresse") ?? throw new ArgumentNullException("_Adresse");
                var pAbrGr = parameters.TryGetItem("_Abrechnungsgruppe") ?? throw new ArgumentNullException("_Abrechnungsgruppe");

                // A blank customer sets both address and billing group to null; a non-blank one
                // looks up the first matching account row for this Mandant.
                if (!string.IsNullOrWhiteSpace(cId))
                {
                    cmd.CommandText = "SELECT TOP(1) Adresse, Besteuerung FROM KHKKontokorrent WHERE Kto=@Kunde AND Mandant=@Mandant";
                    cmd.AppendInParameter("Kunde", typeof(string), cId);
                    cmd.AppendInParameter("Mandant", typeof(Int16), Mandant.Id);
                    using (var reader = cmd.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                    {
                        // If no account row matches, both outputs keep their previous values.
                        if (reader.Read())
                        {
                            // A NULL address becomes an empty string. On the next line, only the
                            // one Besteuerung value gives "OE"; every other value, including 0,
                            // gives "Kunde".
                            pAdr.Value = reader.GetNullableInt32("Adresse").ToString();
                            // Besteuerung OE, Wert = 4
                            pAbrGr.Value = reader.GetInt16("Besteuerung") == 4 ? "OE" : "Kunde";
                        }
                    }
                }
                else
                {
                    pAdr.Value = null;
                    pAbrGr.Value = null;
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Vending.Core.MessageException ex)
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
        #endregion
        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {

        }
        #endregion
    }
}
#endregion

#region Vertrag.Vertragspositionen
namespace zenlera.Vending.RealTimeData.Macros.Servicemanagement
{
    #region "Macroclass" ///
    /// <summary>
    /// Macro : WiederkehrenderVorgangBelegErstellen.
    /// </summary>
    public class WiederkehrenderVorgangBelegErstellen : MacroProcessBase
    {
        #region "MacroClass Methods"
        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {

            }
            catch (Exception ex)
            {
                cancel = true;
                cancelMessage = ex.ToString();
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {

        }
        #endregion
    }
}
#endregion

#region Ma Stamm
namespace zenlera.Vending.RealTimeData.Macros.Mitarbeiterstamm
{
    #region "Macroclass" ///
    /// <summary>
    /// Macro : MitarbeiterstammEigenschaftOnLoead.
    /// </summary>
    public class MitarbeiterstammEigenschaftOnLoad : MacroProcessBase
    {
        #region "MacroClass Methods"
        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                var cmd = Mandant.CreateCommand();

                // The four matchcode and short-name outputs are required; the matching article
                // numbers and storage place id are optional inputs.
                var pAMC = parameters.TryGetItem("_ArtikelArbeitzeitMatchcode") ?? throw new ArgumentNullException("_ArtikelArbeitzeitMatchcode");
                var pEMC = parameters.TryGetItem("_ArtikelFahrKMMatchcode") ?? throw new ArgumentNullException("_ArtikelFahrKMMatchcode");
                var pFMC = parameters.TryGetItem("_ArtikelFahrzeitMatchcode") ?? throw new ArgumentNullException("_ArtikelFahrzeitMatchcode");
                var pKB = parameters.TryGetItem("_LagerplatzKurzbezeichnung") ?? throw new ArgumentNullException("_LagerplatzKurzbezeichnung");

                var aA = parameters.TryGetItem("_ArtikelArbeitzeit")?.Value;
                var aE = parameters.TryGetItem("_ArtikelFahrKM")?.Value;
                var aF = parameters.TryGetItem("_ArtikelFahrzeit")?.Value;

                // The storage place id is converted with ToInt, and the null-conditional operators
                // turn a missing parameter or value into null.
                var lId = parameters.TryGetItem("_LagerplatzID")?.Value?.ToInt();

                // Each non-blank article number is resolved to its matchcode through
                // Lookup.GetString. The number is quoted with ToSQL, and the Mandant id is added
                // to the filter. A blank number clears the matchcode.
                if (!string.IsNullOrWhiteSpace(aA))
                    pAMC.Value = Mandant.MainDevice.Lookup.GetString("Matchcode", "KHKArtikel", $"Artikelnummer={aA.ToSQL()} AND Mandant={Mandant.Id}");
                else
                    pAMC.Value = null;
                if (!string.IsNullOrWhiteSpace(aE))
                    pEMC.Value = Mandant.MainDevice.Lookup.GetString("Matchcode", "KHKArtikel", $"Artikelnummer={aE.ToSQL()} AND Mandant={Mandant.Id}");
                else
                    pEMC.Value = null;
                if (!string.IsNullOrWhiteSpace(aF))
                    pFMC.Value = Mandant.MainDevice.Lookup.GetString("Matchcode", "KHKArtikel", $"Artikelnummer={aF.ToSQL()} AND Mandant={Mandant.Id}");
                else
                    pFMC.Value = null;
                // A null or non-positive id clears the short name. For example, "0" gives null,
                // while 17 looks up PlatzID=17 for this Mandant.
                if (lId.GetValueOrDefault(0) > 0)
                    pKB.Value = Mandant.MainDevice.Lookup.GetString("Kurzbezeichnung", "KHKLagerplaetze", $"PlatzID={lId} AND Mandant={Mandant.Id}");
                else
                    pKB.Value = null;

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Vending.Core.MessageException ex)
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
        #endregion
        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {

        }
        #endregion
    }
}
#endregion

#region Füllzettel
namespace zenlera.Vending.RealTimeData.Macros.Fuellzettel
{
    #region "Macroclass" ///
    /// <summary>
    /// Macro : AuswertungErfassungLagerbuchung.
    /// </summary>
    public class AuswertungErfassungLagerbuchung : MacroProcessBase
    {
        #region "MacroClass Methods"

        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                // AppCore.Mandant is set before any AppCore data layer is used in this method.
                zenlera.Vending.Core.AppCore.Mandant = Mandant;
                string erfStr = parameters.TryGetItem("ErfassungID").Value;
                if (string.IsNullOrWhiteSpace(erfStr))
                    throw new ArgumentNullException("ErfassungID");
                // The semicolon list is split, and entries for which ToInt yields null are
                // dropped. If "x" and empty entries yield null, "12;x;;15" becomes [12, 15].
                int[] idArr = erfStr.Split(';').Where(x => x.ToInt() != null).Select(x => x.ToInt().Value).ToArray();
                // ToArray never returns null, so this check fires only when no entry survived
                // parsing. The text of this exception becomes the cancel message.
                if (idArr?.Length == 0)
                    throw new Exception("Keine gültigen ErfassungIDs übergeben oder ungültig");

                // Only entries the data layer returns as open are booked; IDs it does not return
                // are skipped without an error.
                var erfassungen = zenlera.Vending.Core.AppCore.DBLayerFZ.GetOffeneFuellzettelErfassungLagerbuchung(idArr);
                // The return storage place comes from a named base setting; a missing or
                // non-numeric setting becomes 0.
                int platzIDRuecknahme = zenlera.Vending.Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "LagerFuellartikelRuecknahme").ToInt().GetValueOrDefault(0);
                // The entries are booked one after another. An exception ends the loop, and this
                // method does not undo the bookings made in earlier iterations.
                foreach (var erfassung in erfassungen.Values)
                    zenlera.Vending.Fuellzettel.Functions.FuellzettelLagerbuchung.DoLagerbuchung(erfassung, platzIDRuecknahme, true, true);

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Exception ex)
            {
                cancel = true;
                cancelMessage = ex.Message;
                return parameters;
            }
        }
        #endregion
        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {

        }
        #endregion
    }

    #region "Macroclass" ///
    /// <summary>
    /// Macro : SetFuellzettelStatusGesperrt.
    /// </summary>
    public class SetFuellzettelStatusGesperrt : MacroProcessBase
    {
        #region "MacroClass Methods"

        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                zenlera.Vending.Core.AppCore.Mandant = Mandant;
                string erfStr = parameters.TryGetItem("ErfassungID").Value;
                // Both inputs are checked for blanks in order: ErfassungID first, then _Aktion. ID
                // parsing runs only after both checks pass.
                string action = parameters.TryGetItem("_Aktion").Value;
                if (string.IsNullOrWhiteSpace(erfStr))
                    throw new ArgumentNullException("ErfassungID");
                if (string.IsNullOrWhiteSpace(action))
                    throw new ArgumentNullException("_Aktion");
                // The IDs are parsed exactly as in AuswertungErfassungLagerbuchung; if no ID
                // survives parsing, the macro cancels before the action is checked.
                int[] idArr = erfStr.Split(';').Where(x => x.ToInt() != null).Select(x => x.ToInt().Value).ToArray();
                if (idArr?.Length == 0)
                    throw new Exception("Keine gültigen ErfassungIDs übergeben oder ungültig");

                // The action is compared after ToUpperInvariant, so "sperren" and "Sperren" both
                // lock. "Entsperren" unlocks, and any other word cancels with an
                // ArgumentOutOfRangeException message.
                switch (action.ToUpperInvariant())
                {
                    case "SPERREN":
                        zenlera.Vending.Core.AppCore.DBLayerFZ.SetErfassungSperrstatus(idArr, true);
                        break;
                    case "ENTSPERREN":
                        zenlera.Vending.Core.AppCore.DBLayerFZ.SetErfassungSperrstatus(idArr, false);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("_Aktion");
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Exception ex)
            {
                cancel = true;
                cancelMessage = ex.Message;
                return parameters;
            }
        }
        #endregion
        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {

        }
        #endregion
    }
}
#endregion

#region Automatenstamm
namespace zenlera.Vending.RealTimeData.Macros.Automatenstamm
{
    #region "Macroclass" ///
    /// <summary>
    /// Macro : Automatenstamm Beleg - BeforeSave.
    /// </summary>
    public class AutomatFuellartikelBeforeSave : MacroProcessBase
    {
        #region "MacroClass Methods"
        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                // The check applies only to updated records whose parent has AnwahlenPflicht set.
                // Comparing ToBool() with true means a null flag counts as not required, and new
                // records are never checked.
                if (IsUpdateRecord && GetNewOrOldValueFromParent("AnwahlenPflicht").ToBool() == true)
                {
                    // GetNewOrOldValue reads the Anwahlen column by name, and the result is
                    // converted with ToString before the blank check.
                    var anwahlen = GetNewOrOldValue("Anwahlen").ToString();
                    // A blank value raises a MessageException, so the catch sets cancel and
                    // reports only this German text, without a stack trace.
                    if (string.IsNullOrWhiteSpace(anwahlen))
                        throw new Vending.Core.MessageException("Bitte geben Sie min. eine Anwahl ein.");
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Vending.Core.MessageException ex)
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
        #endregion

        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {
            // As in the billing macro, the Mandant is stored in the static AppCore during Prepare.
            zenlera.Vending.Core.AppCore.Mandant = Mandant;
        }
        #endregion
    }

    /// <summary>
    /// Macro : Automatenstamm Beleg - OnCurrent.
    /// </summary>
    public class AutomatFuellartikelOnCurrent : MacroProcessBase
    {
        #region "MacroClass Methods"
        /// <summary>
        /// Name des Makros.
        /// </summary>
        /// <value></value>
        protected override string Name
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Methode zum Ausführen des Macros.
        /// </summary>
        /// <param name="parameters">Parameter des Makros.</param>
        /// <param name="cancel">Bestätigung nach-Verarbeitung.</param>
        /// <param name="cancelMessage">Meldung bei Abbruch.</param>
        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            // This assignment runs before the try block, so it is not covered by the error
            // handling below.
            zenlera.Vending.Core.AppCore.Mandant = Mandant;

            try
            {
                var cmd = Mandant.CreateCommand();

                var artikelnummer = parameters.TryGetItem("Artikelnummer")?.Value;
                var objektnummer = parameters.TryGetItem("_Objektnummer")?.Value;

                // _Verbrauch receives the result, and _Property supplies the number that selects
                // the consumption period.
                var p1 = parameters.TryGetItem("_Verbrauch");
                var p2 = parameters.TryGetItem("_Property");

                // An unparsable property value becomes 0. The cast to ArtikelVerbrauchZeitraum
                // does not check the number, so any integer passes through.
                var anwahlen = p2?.Value.ToInt().GetValueOrDefault(0);
                var zeitraum = (zenlera.Vending.Automatenstamm.ArtikelVerbrauchZeitraum)anwahlen.Value;

                var tools = new zenlera.Vending.Automatenstamm.Tools();
                // Consumption is computed for this object number and article over the chosen
                // period and written as a decimal. The last argument is passed as null.
                p1.SetDecimal(tools.GetAutomatArtikelVerbrauch(objektnummer, artikelnummer, zeitraum, null));

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (Vending.Core.MessageException ex)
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
        #endregion

        /// <summary>
        /// Prepare-Aufruf.
        /// </summary>
        protected override void Prepare()
        {
        }
    }
}
#endregion
