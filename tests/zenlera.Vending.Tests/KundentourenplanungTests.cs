/*
 * Customer tours (src/Kundentourenplanung): visits (Toureneintrag) and the COM functions (IFunctions) over the data stand-in.
 */
using System;
using System.Linq;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Xunit;
using zenlera.Vending.Core;
using zenlera.Vending.Kundentourenplanung;
using zenlera.Vending.Kundentourenplanung.Models;

namespace zenlera.Vending.Tests
{
    public class KundentourenplanungTests
    {
        private readonly StandInDatabase db = new StandInDatabase();

        public KundentourenplanungTests()
        {
            // The Toureneintrag tests build no mandant of their own, so the commands they assert
            // on reach db only through this InitOL call.
            new Functions().InitOL(new Mandant(1, db));
        }

        [Fact]
        public void SaveTourEintrag_Neu_FuegtEinUndUebernimmtBesuchsID()
        {
            // The identity row returns 17, and the preset BesuchsID 9 must be replaced by it, so a
            // new entry takes its ID from the insert and not from the object.
            db.AddRows("SCOPE_IDENTITY()", new { BesuchsID = 17 });
            var eintrag = new Toureneintrag { BesuchsID = 9, StatusOL = 2 };
            // A visit time of 10:00 is passed, yet the Datum parameter is expected at midnight of
            // 1 March, so only the date part is stored.
            eintrag.Create("D1", new DateTime(2024, 3, 1, 10, 0, 0), "V1", true);
            eintrag.Tour = "T1";

            Assert.True(eintrag.SaveTourEintrag(true));

            Assert.Equal(17, eintrag.BesuchsID);
            // StatusOL was preset to 2 and is expected back at 0 after a successful insert.
            Assert.Equal(0, eintrag.StatusOL);
            var insert = db.Executed.Single();
            Assert.StartsWith("INSERT INTO netKundentourenplanungBesuche", insert.Text);
            Assert.Equal("D1", insert.Parameters["Konto"]);
            Assert.Equal(new DateTime(2024, 3, 1), insert.Parameters["Datum"]);
            Assert.Equal(1, insert.Parameters["Herkunft"]);
        }

        [Fact]
        public void SaveTourEintrag_Vorhanden_AendertPerBesuchsID()
        {
            var eintrag = new Toureneintrag();
            eintrag.Create("D1", new DateTime(2024, 3, 1), "V1", false);
            // A non-zero BesuchsID with SaveTourEintrag(false) should produce one UPDATE keyed by
            // that ID and carrying OLBelID 44, not an insert.
            eintrag.BesuchsID = 5;
            eintrag.OLBelID = 44;

            Assert.True(eintrag.SaveTourEintrag(false));

            var update = db.Executed.Single();
            Assert.StartsWith("UPDATE netKundentourenplanungBesuche", update.Text);
            Assert.Equal(5, update.Parameters["BesuchsID"]);
            Assert.Equal(44, update.Parameters["OLBelID"]);
        }

        [Fact]
        public void Load_UnbekannterBesuch_Fehler()
        {
            // No rows are registered, so visit 3 is not found; Assert.Throws accepts exactly
            // System.Exception, not a subtype.
            Assert.Throws<Exception>(() => new Toureneintrag().Load(3));
        }

        [Fact]
        public void KommissionierungListeErstellen_SummiertTourbelegeDesVertreters()
        {
            // The 08:00 time is dropped, so Lieferdatum is expected at midnight, and a single
            // command inserts picking rows that sum MengeBasis for the representative's tour
            // documents.
            new Functions().KommissionierungListeErstellen("K1", "V1", new DateTime(2024, 3, 1, 8, 0, 0));
            var cmd = db.Executed.Single();
            Assert.Contains("INSERT INTO netKundentourenplanungKommissionierung", cmd.Text);
            Assert.Contains("SUM(p.MengeBasis)", cmd.Text);
            Assert.Equal("V1", cmd.Parameters["Vertreter"]);
            Assert.Equal(new DateTime(2024, 3, 1), cmd.Parameters["Lieferdatum"]);
        }

        [Fact]
        public void KommissionierungUmbuchen_BuchtJedeZeileVomHauptlagerZumVertreter()
        {
            // One picking row with 4 base units should produce exactly one booking that carries
            // the same article and quantity.
            db.AddRows("FROM netKundentourenplanungKommissionierung k", new { Artikelnummer = "A1", MengeBasis = 4m, PlatzIDVon = 1, PlatzIDNach = 9 });
            new Functions().KommissionierungUmbuchen("K1", 2024);
            var buchung = db.SavedBuchungen.Single();
            Assert.Equal("A1", buchung.Artikelnummer);
            Assert.Equal(4m, buchung.MengeBasis);
        }

        [Fact]
        public void RechnungenErstellen_OhneBelIDs_NimmtTourbelegeDesZeitraums()
        {
            // The first row answers the document query (BelID 21) and the second the position
            // query. With null BelIDs, the date range picks the documents, and the returned text
            // reports how many invoices were created.
            db.AddRows("FROM KHKVKBelege b JOIN KHKVKBelegarten", new { BelID = 21 });
            db.AddRows("FROM KHKVKBelege b JOIN KHKVKBelegePositionen", new { A0Empfaenger = "D1", A0AdressNr = 3, Artikelnummer = "A1", Menge = 2m, Einzelpreis = 1.5m });

            string r = new Functions().RechnungenErstellen("V1", new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), "RK", "VFR", 2024, new DateTime(2024, 4, 1), null);

            Assert.Equal("1 Rechnungen erstellt", r);
            var beleg = db.SavedBelege.Single();
            Assert.Equal("VFR", beleg.Kennzeichen);
            Assert.Equal("D1", beleg.A0Konto);
            Assert.Equal(1.5m, beleg.Positionen.Single().Einzelpreis);
        }
    }
}
