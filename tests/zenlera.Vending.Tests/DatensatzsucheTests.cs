/*
 * Checks the SQL that the customer, address and article search view models produce. Each test
 * registers result rows on its own test database under a fragment of the expected SQL, runs one
 * AppCore.DBLayer search, and then inspects the parameters and whitespace-normalised text of the
 * single query command. Every test's constructor replaces the static AppCore.Mandant, so the class
 * joins the AppCore collection and does not run in parallel with other tests that set it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Sagede.OfficeLine.Data;
using Xunit;
using zenlera.Vending.Core;
using zenlera.Vending.Datensatzsuche.ViewModels;
using Mandant = Sagede.OfficeLine.Engine.Mandant;

namespace zenlera.Vending.Tests
{
    [Collection("AppCore")]
    public class DatensatzsucheTests
    {
        private readonly StandInDatabase db = new StandInDatabase();

        public DatensatzsucheTests()
        {
            AppCore.Mandant = new Mandant(1, db);
        }

        /// <summary>
        /// Single throws unless exactly one query ran, so each test also proves that the search
        /// issues exactly one SELECT.
        /// </summary>
        private StandInCommand Suche => db.Executed.Single(c => c.IsQuery);
        /// <summary>
        /// Collapses every run of whitespace, line breaks included, into one space, so the
        /// assertions match fragments however the SQL is laid out.
        /// </summary>
        private string Text => Regex.Replace(Suche.Text, @"\s+", " ");

        [Fact]
        public void Kundensuche_MatchcodeMitPlatzhaltern()
        {
            db.AddRows("FROM KHKKontokorrent k", new
            {
                Kto = "D1", Matchcode = "Kunde", Name1 = "Name", Name2 = (string)null, LieferStrasse = "Weg 1", LieferOrt = "Ort", LieferPLZ = "12345", LieferLand = "D", Gruppe = "Gr"
            });
            // FilterText traces to the parameter checked below: the escaped asterisk stays a
            // literal '*', the bare one becomes '%', and a trailing '%' is appended, giving
            // 'ab*c%d%'. Max500 and the active-only switches keep their defaults, which is why
            // TOP(500) and both Aktiv conditions are expected.
            var vm = new vmKundensuche { FilterText = @"ab\*c*d", FilterArt = vmKundensuche.FilterArten.Matchcode, WhereClause = " AND k.Gruppe='X'" };

            var kunden = AppCore.DBLayerG.GetKunden(vm);

            Assert.Equal("ab*c%d%", Suche.Parameters["Matchcode"]);
            Assert.Contains("TOP(500)", Text);
            Assert.Contains("k.Matchcode LIKE @Matchcode", Text);
            Assert.Contains("AND k.Aktiv=-1", Text);
            Assert.Contains("AND a.Aktiv=-1", Text);
            // The caller's WhereClause, leading AND included, is inserted verbatim just before the
            // ORDER BY.
            Assert.Contains("AND k.Gruppe='X' ORDER BY k.Kto", Text);
            // LieferStrasse from the returned row ends up in the result's Strasse.
            Assert.Equal("Weg 1", kunden.Single().Strasse);
        }

        [Fact]
        public void Adressensuche_OhneGrenzenUndNurEinAbschliessendesProzent()
        {
            db.AddRows("FROM KHKAdressen a", new
            {
                Adresse = 7, Matchcode = "Adr", Name1 = "Name", Name2 = (string)null, LieferStrasse = "Weg 2", LieferOrt = "Ort", LieferPLZ = "12345", LieferLand = "D", Gruppe = (string)null
            });
            // '12*' must yield '12%', not '12%%': a filter already ending in a wildcard gets no
            // second '%'. Without a FilterArt the Adresse column is searched.
            var vm = new vmAdressensuche { FilterText = "12*", Max500 = false, ZeigeNurAktiveAdressen = false };

            var adressen = AppCore.DBLayerG.GetAdressen(vm);

            Assert.Equal("12%", Suche.Parameters["Adresse"]);
            Assert.Contains("a.Adresse LIKE @Adresse", Text);
            // With both switches off, the row limit and every Aktiv condition disappear from the
            // query.
            Assert.DoesNotContain("TOP(500)", Text);
            Assert.DoesNotContain("Aktiv", Text);
            Assert.Equal(7, adressen.Single().AdresseID);
        }

        [Fact]
        public void Artikelsuche_AllesMitEigenerBedingung()
        {
            db.AddRows("FROM KHKArtikel a", new
            {
                Artikelnummer = "ART1", AuspraegungID = 0, Matchcode = "COLA", Bezeichnung1 = "Cola", Bezeichnung2 = (string)null, Artikelgruppe = "GR", Basismengeneinheit = "Stk"
            });
            // Without a FilterArt, the single @Filter parameter is compared against four columns
            // at once. CustomWhereClause is given without AND, and the query adds one.
            var vm = new vmArtikelsuche { FilterText = "Co", CustomWhereClause = "USER_IstObjektFuellartikel=-1" };

            var artikel = AppCore.DBLayerAT.GetArtikelSucheArtikel(vm);

            Assert.Equal("Co%", Suche.Parameters["Filter"]);
            Assert.Contains("(a.Artikelnummer LIKE @Filter OR a.Artikelgruppe LIKE @Filter OR a.Matchcode LIKE @Filter OR a.Bezeichnung1 LIKE @Filter)", Text);
            Assert.Contains("AND a.Aktiv=-1", Text);
            Assert.Contains("AND USER_IstObjektFuellartikel=-1", Text);
            Assert.Equal("Cola", artikel.Single().Bezeichnung1);
        }

        [Fact]
        public void Artikelsuche_NurArtikelgruppe()
        {
            var vm = new vmArtikelsuche { FilterText = "G", FilterArt = vmArtikelsuche.FilterArten.Artikelgruppe, Max500 = false, NurAktiveArtikel = false };

            AppCore.DBLayerAT.GetArtikelSucheArtikel(vm);

            // With FilterArt Artikelgruppe only that column is compared, directly after the
            // Mandant condition. No Aktiv term appears because NurAktiveArtikel is false.
            Assert.Contains("WHERE a.Mandant=@Mandant AND a.Artikelgruppe LIKE @Filter ORDER BY", Text);
            Assert.DoesNotContain("TOP(500)", Text);
        }
    }
}
