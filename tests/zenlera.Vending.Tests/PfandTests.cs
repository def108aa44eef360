using System.Linq;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Xunit;
using zenlera.Vending.Core;
using zenlera.Vending.Pfanderfassung.Models;
using zenlera.Vending.Pfanderfassung.ViewModels;
using Engine = Sagede.OfficeLine.Engine;

namespace zenlera.Vending.Tests
{
    public class PfandTests
    {
        private readonly StandInDatabase db = new StandInDatabase();
        private readonly Beleg beleg;

        public PfandTests()
        {
            var m = new Engine.Mandant(1, db);
            AppCore.Mandant = m;
            beleg = new Beleg(m);
        }

        /// <summary>
        /// Registers one deposit-article row, KASTEN, with the given Berechnungsart, a sales factor
        /// of 6 by default and no packing factor; passing null for _FaktorVK exercises the
        /// fallback.
        /// </summary>
        private void Pfandartikel(short _Berechnungsart, decimal? _FaktorVK = 6)
        {
            db.AddRows("FROM netPfandArtikelVerkauf", new
            {
                PfandArtikelnummer = "KASTEN", Berechnungsart = _Berechnungsart, Matchcode = "Kasten", Basismengeneinheit = "Stk",
                Verkaufsmengeneinheit = "Stk", VerpackungseinheitVK = "Pal", UmrechnungsfaktorVK = _FaktorVK, UmrechnungsfaktorVPVK = (decimal?)null
            });
        }

        /// <summary>
        /// Appends a line whose Menge and MengeBasis are equal and whose factors are 1, so its
        /// quantity reads the same in every unit. A null article leaves an empty line, and _Pfand
        /// marks the line as an existing deposit line with -1.
        /// </summary>
        private BelegPosition Position(string _Artikel, decimal _Menge, ArtikelMengenart _Mengenart = ArtikelMengenart.Handelsmenge, bool _Pfand = false)
        {
            var pos = new BelegPosition(beleg);
            if (_Artikel != null) pos.SetArtikel(_Artikel, 0);
            pos.Mengenart = _Mengenart;
            pos.Menge = _Menge;
            pos.MengeBasis = _Menge;
            pos.UmrechnungsfaktorHandelME = 1;
            pos.VKUmrechnungsfaktorVerpackungsME = 1;
            if (_Pfand) pos.set_UserProperty("USER_Pfandartikel", -1);
            beleg.Positionen.Add(pos);
            return pos;
        }

        [Fact]
        public void PfandErfassung_SchlaegtPfandAusVerkauftenPositionenVor()
        {
            // 5 sold and 2 returned COLA, with an empty line between them, should give one KASTEN
            // position with 5 out and 2 back; a negative line counts as a return of its absolute
            // value.
            Pfandartikel(4);
            Position("COLA", 5);
            Position(null, 0);
            Position("COLA", -2);

            var vm = new vmPfandErfassung(beleg);

            Assert.Equal(2, vm.PfandMedien.Count);
            var pp = Assert.Single(vm.PfandPositionen);
            Assert.Equal("KASTEN", pp.Artikelnummer);
            Assert.Equal(5, pp.MengeBasisHin);
            Assert.Equal(2, pp.MengeBasisZurueck);

            // Reload must rebuild from the document rather than add to the earlier result, so Hin
            // stays at 5.
            vm.Reload();
            Assert.Equal(5, Assert.Single(vm.PfandPositionen).MengeBasisHin);
        }

        [Fact]
        public void PfandErfassung_VorhandenePfandzeilen_GruppiertNachArtikel()
        {
            Position("COLA", 5);
            var hin = Position("KASTEN", 3, _Pfand: true);
            Position("KASTEN", 2, _Pfand: true);
            var zurueck = Position("KASTEN", -4, _Pfand: true);

            var vm = new vmPfandErfassung(beleg);

            // Existing deposit lines are grouped by article: 3 + 2 give 5 out and -4 gives 4 back.
            // The first outgoing line and the return line are kept as the references.
            var pp = Assert.Single(vm.PfandPositionen);
            Assert.Equal(5, pp.MengeBasisHin);
            Assert.Equal(4, pp.MengeBasisZurueck);
            Assert.Same(hin, pp.BelegPositionHin);
            Assert.Same(zurueck, pp.BelegPositionZurueck);
            Assert.Empty(vm.PfandMedien);
        }

        // Faktoren: 1 VKME = 6 BME, 1 VPME = 4 VKME
        [Theory]
        [InlineData(1, ArtikelMengenart.Verpackungsmenge, 2, 48, 0)]
        [InlineData(1, ArtikelMengenart.Handelsmenge, -2, 0, 12)]
        [InlineData(1, ArtikelMengenart.Basismenge, 5, 5, 0)]
        [InlineData(4, ArtikelMengenart.Verpackungsmenge, 2, 8, 0)]
        [InlineData(4, ArtikelMengenart.Handelsmenge, 3, 3, 0)]
        [InlineData(4, ArtikelMengenart.Basismenge, 7, 2, 0)]
        [InlineData(4, ArtikelMengenart.Basismenge, -7, 0, 2)]   // Rückgabe rundet wie die Ausgabe auf
        [InlineData(8, ArtikelMengenart.Handelsmenge, 3, 3, 0)]
        [InlineData(8, ArtikelMengenart.Verpackungsmenge, 3, 0, 0)]
        [InlineData(12, ArtikelMengenart.Verpackungsmenge, -2, 0, 8)]
        [InlineData(12, ArtikelMengenart.Basismenge, 7, 0, 0)]
        [InlineData(16, ArtikelMengenart.Verpackungsmenge, 2, 2, 0)]
        [InlineData(16, ArtikelMengenart.Handelsmenge, 5, 2, 0)]
        [InlineData(16, ArtikelMengenart.Handelsmenge, -5, 0, 2)]
        [InlineData(16, ArtikelMengenart.Basismenge, -25, 0, 2)]
        [InlineData(32, ArtikelMengenart.Verpackungsmenge, 2, 2, 0)]
        [InlineData(32, ArtikelMengenart.Handelsmenge, 2, 0, 0)]
        public void Add_Berechnungsart(short _Berechnungsart, ArtikelMengenart _Mengenart, int _Menge, int _Hin, int _Zurueck)
        {
            // Add receives factors 6 and 4, and the table traces as follows. Mode 1 with 2 packing
            // units gives 2 × 4 × 6 = 48 base units. Mode 4 with 7 base units rounds up to 2 sales
            // units. Mode 16 with 5 sales units rounds up to 2 packing units. Mode 16 with -25
            // base units gives 2 back, because 25 / 24 rounds up.
            Pfandartikel(_Berechnungsart);
            var pc = new PfandPositionCollection();

            pc.Add(AppCore.DBLayerG.GetPfandartikelVerkauf("COLA").Single(), _Mengenart, _Menge, 6, 4);

            Assert.Equal(_Hin, pc.Single().MengeBasisHin);
            Assert.Equal(_Zurueck, pc.Single().MengeBasisZurueck);
        }

        [Fact]
        public void PfandartikelVerkauf_FehlendeFaktorenSindEins()
        {
            // A null sales factor and the absent packing factor both read back as 1, and
            // Berechnungsart 16 maps to InVPME.
            Pfandartikel(16, null);

            var pv = AppCore.DBLayerG.GetPfandartikelVerkauf("COLA").Single();

            Assert.Equal(1, pv.UmrechnungsfaktorVK);
            Assert.Equal(1, pv.UmrechnungsfaktorVPVK);
            Assert.Equal(PfandartikelVerkauf.BerechnungsartEnum.InVPME, pv.Berechnungsart);
        }

        [Fact]
        public void Add_Auswahl_DoppelterArtikelLiefertVorhandenen_ClearSetztZurueck()
        {
            db.AddRows("WHERE a.USER_Pfandartikel=-1", new { Artikelnummer = "KASTEN", Matchcode = "Kasten", Bezeichnung1 = "Kasten 20x0,5", Bezeichnung2 = (string)null, Basismengeneinheit = "Stk" });
            var item = AppCore.DBLayerG.GetPfandartikelAuswahlItems().Single();
            var pc = new PfandPositionCollection();

            // Adding a selection item returns null when it creates a new position. For a repeated
            // article it returns the existing position and adds no second one. After Clear, the
            // same item creates a position again.
            Assert.Null(pc.Add(item));
            Assert.Same(pc.Single(), pc.Add(item));

            pc.Clear();
            Assert.Null(pc.Add(item));
            Assert.Single(pc);
        }
    }
}
