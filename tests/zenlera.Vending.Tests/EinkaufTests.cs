/*
 * Tests the view model that assigns a purchase document position to an automat, a customer and a
 * delivery address. The constructor registers one row per lookup: the automat's name, its
 * customer, the customer's matchcode, the customer's address and the address matchcode. Setting
 * Objektnummer therefore cascades through these reads. Save writes the values into user properties
 * of the view model's position or, with AllePositionen, into those of every article position.
 */
using System.Linq;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Sagede.OfficeLine.Wawi.Tools;
using Xunit;
using zenlera.Vending.Core;
using zenlera.Vending.Einkauf.ViewModels;
using Engine = Sagede.OfficeLine.Engine;

namespace zenlera.Vending.Tests
{
    public class EinkaufTests
    {
        private readonly StandInDatabase db = new StandInDatabase();
        private readonly Beleg beleg;

        public EinkaufTests()
        {
            var m = new Engine.Mandant(1, db);
            AppCore.Mandant = m;
            beleg = new Beleg(m);
            db.AddRows("SELECT Bezeichnung FROM netSMObjekte", new { Bezeichnung = "Automat Halle 2" });
            db.AddRows("SELECT TOP(1) Kto FROM netSMObjekte", new { Kto = "D10001" });
            db.AddRows("SELECT Matchcode FROM KHKKontokorrent", new { Matchcode = "Muster GmbH" });
            db.AddRows("SELECT TOP(1) Adresse FROM KHKKontokorrent", new { Adresse = 77 });
            db.AddRows("SELECT Matchcode FROM KHKAdressen", new { Matchcode = "Muster Lager" });
        }

        /// <summary>
        /// Creates a position of the given type and adds it to the shared document, so tests can
        /// build documents with several positions.
        /// </summary>
        private BelegPosition Position(Positionstyp _Typ)
        {
            var pos = new BelegPosition(beleg) { Positionstyp = _Typ };
            beleg.Positionen.Add(pos);
            return pos;
        }

        [Fact]
        public void Zuordnen_AutomatFuelltKundeUndAdresse_SpeichertAnEigenerPosition()
        {
            var pos = Position(Positionstyp.Artikel);
            var andere = Position(Positionstyp.Artikel);

            var vm = new vmZuordnungEinkaufsposition(pos);
            Assert.Empty(db.Executed); // ohne Zuordnung wird nichts nachgeschlagen

            // Setting Objektnummer starts the chain of lookups: the automat's name and customer,
            // then the customer's matchcode and address, then the address matchcode.
            vm.Objektnummer = "4711";
            Assert.Equal("Automat Halle 2", vm.ObjektBezeichnung);
            Assert.Equal("D10001", vm.Kunde);
            Assert.Equal("Muster GmbH", vm.KundeBezeichnung);
            Assert.Equal(77, vm.Adresse);
            Assert.Equal("Muster Lager", vm.AdresseBezeichnung);

            vm.Save();
            Assert.Equal("4711", pos.get_UserProperty("USER_Objektnummer"));
            Assert.Equal("D10001", pos.get_UserProperty("USER_Kundennummer"));
            Assert.Equal(77, pos.get_UserProperty("USER_Lieferadresse"));
            // Only the view model's own position is written; the other article position stays
            // untouched.
            Assert.Null(andere.get_UserProperty("USER_Objektnummer"));
        }

        [Fact]
        public void Save_AllePositionen_NurArtikelpositionen_AdresseNullAlsNull()
        {
            var pos = Position(Positionstyp.Artikel);
            var zweite = Position(Positionstyp.Artikel);
            var text = Position(Positionstyp.Text);

            var vm = new vmZuordnungEinkaufsposition(pos) { AllePositionen = true };
            vm.Kunde = "D2";
            vm.Adresse = null;
            vm.Save();

            Assert.Equal("D2", zweite.get_UserProperty("USER_Kundennummer"));
            // A null Adresse is stored as 0, not as null.
            Assert.Equal(0, zweite.get_UserProperty("USER_Lieferadresse"));
            // The text position is skipped even with AllePositionen set.
            Assert.Null(text.get_UserProperty("USER_Kundennummer"));
        }

        [Fact]
        public void Vorbelegung_NurWennFeldLeer()
        {
            var pos = Position(Positionstyp.Artikel);
            pos.set_UserProperty("USER_Kundennummer", "D9");
            pos.set_UserProperty("USER_Lieferadresse", 5);

            var vm = new vmZuordnungEinkaufsposition(pos);
            // Counting the commands so far means only lookups caused by the property changes below
            // are checked.
            int n = db.Executed.Count;
            vm.Objektnummer = "4711";
            // The preset Kunde D9 survives, even though the automat's customer lookup would give
            // D10001.
            Assert.Equal("D9", vm.Kunde);
            vm.Kunde = "D8";

            // The preset address 5 is kept after Kunde changes. No TOP(1) lookup runs, so neither
            // the customer nor the address is overwritten.
            Assert.Equal(5, vm.Adresse);
            Assert.DoesNotContain(db.Executed.Skip(n), c => c.Text.Contains("SELECT TOP(1)"));
        }
    }
}
