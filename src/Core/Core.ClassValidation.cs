/*
 * A WPF validation rule that checks a bound field's text against master data, with the kind of
 * record chosen by OLClass.ClassName. Empty input passes only when OLClass.Nullable is true.
 * Otherwise each class looks up the first matching row by code, optionally also by name or
 * matchcode, and reports a German error message when none exists.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using zenlera.Vending.Servicemanagement.Converter;
using Sagede.OfficeLine.Engine;
namespace zenlera.Vending.Core
{
    public class ClassValidation : ValidationRule
    {
        /// <summary>
        /// Must be set before Validate runs; Validate reads it at once and would throw on null.
        /// </summary>
        public OLClass OLClass { get; set; }

        #region ValidationRule etc.

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Whitespace-only input counts as empty, and a null Nullable is treated like false.
            if (OLClass.Nullable == true && string.IsNullOrWhiteSpace(value?.ToString()))
            {
                value = null;
                return ValidationResult.ValidResult;
            }
            if (OLClass.Nullable != true && string.IsNullOrWhiteSpace(value?.ToString()))
                return new ValidationResult(false, "Das Feld darf nicht leer sein");

            string result, code;
            switch (OLClass.ClassName)
            {
                case "AutomatKennung":
                    // Asterisks become SQL LIKE wildcards, so input "AT*" becomes "AT%" and
                    // matches every Objektkennung starting with "AT". With AllowMatchcodeSearch
                    // true, the clause reads (Objektkennung LIKE code OR Bezeichnung LIKE code);
                    // otherwise the concatenated null adds nothing and only the code column is
                    // compared. Only rows with Aktiv=-1 are searched.
                    code = value.ToString().Replace('*', '%');
                    result = DbLookup.GetString("Objektkennung", "netSMObjekte", "Aktiv=-1 AND (Objektkennung LIKE " + code.ToSQL() + " " +
                        (OLClass.AllowMatchcodeSearch == true ? "OR Bezeichnung LIKE " + code.ToSQL() : null) +
                        ")", true);
                    if (string.IsNullOrWhiteSpace(result))
                        return new ValidationResult(false, "Automat nicht gefunden");
                    value = result;
                    break;
                case "AutomatNummer":
                    // Same lookup as above, but against Objektnummer.
                    code = value.ToString().Replace('*', '%');
                    result = DbLookup.GetString("Objektnummer", "netSMObjekte", "Aktiv=-1 AND (Objektnummer LIKE " + code.ToSQL() + " " +
                        (OLClass.AllowMatchcodeSearch == true ? "OR Bezeichnung LIKE " + code.ToSQL() : null) +
                        ")", true);
                    if (string.IsNullOrWhiteSpace(result))
                        return new ValidationResult(false, "Automat nicht gefunden");
                    value = result;
                    break;
                case "Artikel":
                    // Here the text is used as given, so an asterisk is not turned into a
                    // wildcard.
                    code = string.Format("{0}", value);
                    result = DbLookup.GetString("Artikelnummer", "KHKArtikel", "Aktiv=-1 AND (Artikelnummer LIKE " + code.ToSQL() + " " +
                        (OLClass.AllowMatchcodeSearch == true ? "OR Matchcode LIKE " + code.ToSQL() : null) +
                        ")", true);
                    if (string.IsNullOrWhiteSpace(result))
                        return new ValidationResult(false, "Artikel nicht gefunden");
                    value = result;
                    break;
                case "Kunde":
                    code = value.ToString().Replace('*', '%');
                    // Besides the Aktiv filter, only KHKKontokorrent rows with KtoArt='D' are
                    // searched.
                    result = DbLookup.GetString("Kto", "KHKKontokorrent", "Aktiv=-1 AND KtoArt='D' AND (Kto LIKE " + code.ToSQL() + " " +
                        (OLClass.AllowMatchcodeSearch == true ? "OR Matchcode LIKE " + code.ToSQL() : null) +
                        ")", true);
                    if (string.IsNullOrWhiteSpace(result))
                        return new ValidationResult(false, "Kunde nicht gefunden");
                    value = result;
                    break;
                case "Adresse":
                    code = value.ToString().Replace('*', '%');
                    // Looks up an integer Adresse; both a null result and 0 count as not found.
                    int? adrId = DbLookup.GetInt32("Adresse", "KHKAdressen", "Aktiv=-1 AND (Adresse LIKE " + code.ToSQL() + " " +
                        (OLClass.AllowMatchcodeSearch == true ? "OR Matchcode LIKE " + code.ToSQL() : null) +
                        ")", true);
                    if (adrId.GetValueOrDefault(0) == 0)
                        return new ValidationResult(false, "Adresse nicht gefunden");
                    value = adrId;
                    break;
                case "Fuellzettel":
                    // The value must first pass IntValidation; only then is it put into the
                    // existence query.
                    ValidationResult resVal = new IntValidation().Validate(value, cultureInfo);
                    if (!resVal.IsValid)
                        return resVal;
                    if (!DbLookup.Exists("netObjektTourenplanungFuellzettel", $"FuellzettelID={value}", true))
                        return new ValidationResult(false, "Füllzettel nicht gefunden");
                    break;
                case "Fuellartikel":
                    code = value.ToString().Replace('*', '%');
                    // Unlike the other cases, this one has no Aktiv filter; instead the article
                    // must carry USER_IstObjektFuellartikel=-1.
                    result = DbLookup.GetString("Artikelnummer", "KHKArtikel",
                        $@"(Artikelnummer LIKE {code.ToSQL()} {(OLClass.AllowMatchcodeSearch == true ? "OR Matchcode LIKE " + code.ToSQL() : null)}) AND USER_IstObjektFuellartikel=-1", true);
                    if (string.IsNullOrWhiteSpace(result))
                        return new ValidationResult(false, "Füllartikel nicht gefunden");
                    value = result;
                    break;
                default:
                    // An unknown ClassName fails every input, with the class name shown in the
                    // message.
                    return new ValidationResult(false, "Interner Fehler: Klasse " + OLClass.ClassName + " nicht gefunden");
            }
            return ValidationResult.ValidResult;
        }
        #endregion
    }
}
