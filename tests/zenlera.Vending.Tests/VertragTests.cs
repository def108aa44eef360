using System;
using System.Collections.Generic;
using System.Linq;
using Sagede.Core.Data;
using Sagede.OfficeLine.Data;
using Xunit;
using zenlera.Vending.Core;
using zenlera.Vending.RealTimeData.AppLibraryExecute.Vertragsverwaltung;
using zenlera.Vending.Vertragsverwaltung;
using zenlera.Vending.Vertragsverwaltung.ViewModels;
using Engine = Sagede.OfficeLine.Engine;

namespace zenlera.Vending.Tests
{
    public class VertragTests
    {
        /// <summary>
        /// Starts empty in every test, so Executed only holds that test's commands.
        /// </summary>
        private readonly StandInDatabase db = new StandInDatabase();
        private readonly Engine.Mandant m;

        public VertragTests()
        {
            m = new Engine.Mandant(1, db);
            AppCore.Mandant = m;
        }

        /// <summary>
        /// Builds the host-function input from name/value pairs; a repeated name overwrites the
        /// earlier value.
        /// </summary>
        private DataContainer Data(params (string Name, object Value)[] _Werte)
        {
            var data = new DataContainer();
            foreach (var w in _Werte) data[w.Name] = w.Value;
            return data;
        }

        /// <summary>
        /// Fails the test unless exactly one recorded command contains the fragment.
        /// </summary>
        private StandInCommand Einziger(string _Fragment) => db.Executed.Single(c => c.Text.Contains(_Fragment));

        [Fact]
        public void AktuellesVertragsendeBerechnen_SetztEndeNachGanzenPerioden()
        {
            // Contract periods end 12, 24 and 36 months after a start 25 months ago; 24 has
            // already passed, so the current end is start plus 36 months. An empty string return
            // means success.
            DateTime start = DateTime.Today.AddMonths(-25);
            var data = Data(("VertragslaufzeitVon", start), ("VerlaengernUm", 12), ("VerlaengernUmErste", 12));

            Assert.Equal("", new VertragFunctions().HostRun(m, "AktuellesVertragsendeBerechnen", data));
            Assert.Equal(start.AddMonths(36), data["AktuellesVertragsende"]);
        }

        [Fact]
        public void AktuellesVertragsendeBerechnen_OhneVerlaengerung_LiefertNull()
        {
            // An extension of 0 makes the function return null and leave AktuellesVertragsende
            // unset.
            var data = Data(("VertragslaufzeitVon", DateTime.Today), ("VerlaengernUm", 0), ("VerlaengernUmErste", 12));

            Assert.Null(new VertragFunctions().HostRun(m, "AktuellesVertragsendeBerechnen", data));
            Assert.Null(data["AktuellesVertragsende"]);
        }

        [Fact]
        public void KuendigungWiderrufen_LeertSpaltenUndSchreibtHistorie()
        {
            Assert.Equal("", new VertragFunctions().HostRun(m, "KuendigungWiderrufen", Data(("Vertragsnummer", 7))));

            // Exactly two commands: the update that clears the cancellation columns, then the
            // history insert.
            Assert.Equal(2, db.Executed.Count);
            Assert.Contains("Kuendigungsdatum=NULL", db.Executed[0].Text);
            Assert.Equal(7, db.Executed[0].Parameters["VertragID"]);
            var h = db.Executed[1];
            Assert.StartsWith("INSERT INTO netVereinbarungenHistorie", h.Text);
            Assert.Equal((int)VertragAenderungTyp.KuendigungWiderrufen, h.Parameters["Typ"]);
            Assert.Equal(7, h.Parameters["VertragID"]);
            Assert.Equal("Tester", h.Parameters["Benutzer"]);
            // The history text has seven lines, starting with the cleared Kündigungsdatum.
            Assert.Equal(7, ((string)h.Parameters["Text"]).Split(new[] { Environment.NewLine }, StringSplitOptions.None).Length);
            Assert.StartsWith("Kündigungsdatum:" + Environment.NewLine, (string)h.Parameters["Text"]);
            Assert.Null(h.Parameters["Memo"]);
            Assert.False((bool)h.Parameters["ProvRel"]);
            Assert.Null(h.Parameters["BelPosID"]);
        }

        [Fact]
        public void VertragManuellVerlaengern_VerschiebtVertragsendeOhneHistorie()
        {
            Assert.Equal("", new VertragFunctions().HostRun(m, "VertragManuellVerlaengern", Data(("Vertragsnummer", 9))));

            // A single update of AktVereinbarungsende and no history row.
            var cmd = db.Executed.Single();
            Assert.Contains("SET AktVereinbarungsende=", cmd.Text);
            Assert.Equal(9, cmd.Parameters["VertragID"]);
        }

        [Fact]
        public void VertragFunctions_OhneVertragsnummer_SchreibtNichts()
        {
            // Without a contract number the function returns null and runs no command.
            Assert.Null(new VertragFunctions().HostRun(m, "KuendigungWiderrufen", Data(("Vertragsnummer", null))));
            Assert.Empty(db.Executed);
        }

        [Fact]
        public void VertragAenderungTyp_ZahlenWieInDerDatenbank()
        {
            // The numbers are stored as Typ in history rows, so renumbering the enum would change
            // the meaning of stored rows.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 10, 11, 12, 99 }, Enum.GetValues(typeof(VertragAenderungTyp)).Cast<int>().ToArray());
        }

        /// <summary>
        /// Example: start 2023-01-01 with 12 months and 3 months' notice gives end 2024-01-01 and
        /// deadline 2023-10-01. A key date of 2023-09-15 still meets it, but 2023-10-02 does not,
        /// which moves both dates one period to 2025-01-01 and 2024-10-01. With an extension of 0
        /// only the first term counts, and a start on the 31st keeps month-end dates.
        /// </summary>
        [Theory]
        [InlineData(null, 12, 12, 3, "2024-03-01", null, null)]              // ohne Beginn
        [InlineData("2020-01-01", 0, 12, 3, "2024-03-01", null, null)]       // ohne erste Laufzeit
        [InlineData("2020-01-01", 24, 0, 3, "2024-03-01", "2022-01-01", "2021-10-01")] // keine Verlängerung: nur erste Laufzeit
        [InlineData("2023-01-01", 12, 12, 3, "2023-09-15", "2024-01-01", "2023-10-01")] // Frist noch erreichbar
        [InlineData("2023-01-01", 12, 12, 3, "2023-10-02", "2025-01-01", "2024-10-01")] // Frist verpasst: eine Periode weiter
        [InlineData("2023-01-31", 1, 1, 0, "2023-04-15", "2023-04-30", "2023-04-30")]   // Monatsende bleibt Monatsende
        public void VertragsterminBerechnen_Regeln(string _Beginn, int _Erste, int _Um, int _Frist, string _Stichtag, string _Ende, string _Termin)
        {
            vmVertragKuendigen.VertragsterminBerechnen(_Beginn == null ? (DateTime?)null : DateTime.Parse(_Beginn), _Erste, _Um, _Frist,
                DateTime.Parse(_Stichtag), out DateTime? ende, out DateTime? termin);

            Assert.Equal(_Ende == null ? (DateTime?)null : DateTime.Parse(_Ende), ende);
            Assert.Equal(_Termin == null ? (DateTime?)null : DateTime.Parse(_Termin), termin);
        }

        [Fact]
        public void GetKuendigungDaten_FuelltViewModelAusZeileUndGruenden()
        {
            DateTime start = DateTime.Today.AddMonths(-6);
            db.AddRows("FROM netVereinbarungen v", new { Kto = "D10001", VertragslaufzeitVon = start, VerlaengernUm = 1, VerlaengernUmErste = 12, Kuendigungsfrist = 3, Matchcode = "Muster GmbH", AbgerechnetZum = (DateTime?)null });
            db.AddRows("FROM KHKGruppen g", new { Gruppe = "PR", Bezeichnung = "Preis" }, new { Gruppe = "UM", Bezeichnung = "Umzug" });

            // VertragID is taken from the argument; the other values come from the canned row.
            var vm = AppCore.DBLayerV.GetKuendigungDaten(5);

            Assert.Equal(5, vm.VertragID);
            Assert.Equal("Muster GmbH", vm.KundeMatchcode);
            Assert.Equal(start, vm.Vertragsbeginn);
            // The term strings use singular for 1 and plural otherwise.
            Assert.Equal("1 Monat", vm.VerlaengerungUmString);
            Assert.Equal("12 Monate", vm.VerlaengerungUmErsteString);
            Assert.Equal("3 Monate", vm.KuendigungsfristString);
            Assert.Null(vm.AbgerechnetZum);
            Assert.Equal(new[] { "PR", "UM" }, vm.ListKuendigungsgrund.Select(g => g.Key));
            // First term 12 months from a start 6 months ago, so the earliest end is start plus 12
            // and, with 3 months' notice, the latest cancellation date is start plus 9.
            Assert.Equal(start.AddMonths(12), vm.FruehestesVertragsende);
            Assert.Equal(start.AddMonths(9), vm.SpaetesterKuendigungstermin);
        }

        /// <summary>
        /// Contract starting 2022-01-01 with a first term of 24, extension 12 and notice 3; the
        /// reason is the first group row, or null when _MitGrund adds none.
        /// </summary>
        private vmVertragKuendigen Kuendigung(bool _MitGrund)
        {
            db.AddRows("FROM netVereinbarungen v", new { Kto = "D10001", VertragslaufzeitVon = new DateTime(2022, 1, 1), VerlaengernUm = 12, VerlaengernUmErste = 24, Kuendigungsfrist = 3, Matchcode = "Muster", AbgerechnetZum = (DateTime?)null });
            if (_MitGrund) db.AddRows("FROM KHKGruppen g", new { Gruppe = "PR", Bezeichnung = "Preis" });
            var vm = AppCore.DBLayerV.GetKuendigungDaten(4);
            vm.Kuendigungsdatum = new DateTime(2025, 2, 1);
            vm.GekuendigtZum = new DateTime(2026, 1, 1);
            vm.BestaetigterKuendigungstermin = new DateTime(2026, 1, 1);
            vm.Kuendigungsgrund = vm.ListKuendigungsgrund.FirstOrDefault();
            vm.Kuendigungsweg = "Brief";
            return vm;
        }

        [Fact]
        public void VertragKuendigen_SchreibtSpaltenUndHistorie()
        {
            var vm = Kuendigung(true);

            Assert.True(AppCore.DBLayerV.VertragKuendigen(vm));

            var upd = Einziger("UPDATE netVereinbarungen SET Kuendigungsdatum");
            // Both the contract end and the current end take the GekuendigtZum date.
            Assert.Equal(new DateTime(2026, 1, 1), upd.Parameters["VertragslaufzeitBis"]);
            Assert.Equal(new DateTime(2026, 1, 1), upd.Parameters["AktVereinbarungsende"]);
            Assert.Equal("PR", upd.Parameters["Kuendigungsgrund"]);
            Assert.Equal("Brief", upd.Parameters["Kuendigungsweg"]);
            var h = Einziger("netVereinbarungenHistorie");
            Assert.Equal((int)VertragAenderungTyp.Kuendigung, h.Parameters["Typ"]);
            // The cancellation history text has eight lines, one more than a revocation.
            Assert.Equal(8, ((string)h.Parameters["Text"]).Split(new[] { Environment.NewLine }, StringSplitOptions.None).Length);
            // Without the setting row in netGrundlagen, no GueltigBis update is written.
            Assert.DoesNotContain(db.Executed, c => c.Text.Contains("GueltigBis"));
            Assert.DoesNotContain(db.Executed, c => c.RolledBack);
        }

        [Fact]
        public void VertragKuendigen_MitEinstellung_SetztGueltigBis()
        {
            // This setting value makes VertragKuendigen also write the GueltigBis update.
            db.AddRows("FROM netGrundlagen", new { Wert = "True" });
            var vm = Kuendigung(true);

            Assert.True(AppCore.DBLayerV.VertragKuendigen(vm));

            var cmd = Einziger("SET GueltigBis=@GueltigBis");
            Assert.Equal(new DateTime(2026, 1, 1), cmd.Parameters["GueltigBis"]);
            Assert.Equal(4, cmd.Parameters["VertragID"]);
        }

        [Fact]
        public void VertragKuendigen_OhneGrund_WirdGespeichert()
        {
            Assert.True(AppCore.DBLayerV.VertragKuendigen(Kuendigung(false)));

            // A missing reason binds null, while the history text still gets an empty
            // "Kündigungsgrund: " line.
            Assert.Null(Einziger("UPDATE netVereinbarungen SET Kuendigungsdatum").Parameters["Kuendigungsgrund"]);
            Assert.Contains("Kündigungsgrund: ", (string)Einziger("netVereinbarungenHistorie").Parameters["Text"]);
            Assert.DoesNotContain(db.Executed, c => c.RolledBack);
        }

        [Fact]
        public void VertragKuendigen_Fehler_RolltZurueck()
        {
            var vm = Kuendigung(true);
            vm.Kuendigungsdatum = null; // ohne Kündigungsdatum scheitert die Historie

            // The catch shows the error through WPF, which Mono lacks; only the recorded statements are checked.
            try { AppCore.DBLayerV.VertragKuendigen(vm); } catch (Exception) { }

            // The update ran but was rolled back and no history insert was recorded, so a failing
            // history write undoes the contract update.
            Assert.True(Einziger("UPDATE netVereinbarungen SET Kuendigungsdatum").RolledBack);
            Assert.DoesNotContain(db.Executed, c => c.Text.Contains("netVereinbarungenHistorie"));
        }

        [Fact]
        public void WriteVertragHistorie_AufrufformenBindenRichtig()
        {
            // Three call forms: text plus BelPosID, memo only, and an array of lines with ProvRel
            // set.
            AppCore.DBLayerV.WriteVertragHistorie(3, VertragAenderungTyp.AutomatAufstellung, "Automat 4711", null, false, 55);
            AppCore.DBLayerV.WriteVertragHistorie(3, VertragAenderungTyp.ManuellerEintrag, null, "Notiz");
            AppCore.DBLayerV.WriteVertragHistorie(3, VertragAenderungTyp.Vertragsaenderung, new[] { " a", "b " }, "M", true);

            Assert.Equal("Automat 4711", db.Executed[0].Parameters["Text"]);
            // AutomatAufstellung is stored as 10 and ManuellerEintrag as 99.
            Assert.Equal(10, db.Executed[0].Parameters["Typ"]);
            Assert.Equal(55, db.Executed[0].Parameters["BelPosID"]);
            Assert.Null(db.Executed[1].Parameters["Text"]);
            Assert.Equal("Notiz", db.Executed[1].Parameters["Memo"]);
            Assert.Equal(99, db.Executed[1].Parameters["Typ"]);
            // Each array line is trimmed, and the lines are joined with Environment.NewLine.
            Assert.Equal("a" + Environment.NewLine + "b", db.Executed[2].Parameters["Text"]);
            Assert.True((bool)db.Executed[2].Parameters["ProvRel"]);
        }

        /// <summary>
        /// Tools must get the Mandant through InitOL before use; contract 12 is always requested.
        /// </summary>
        private string Kopftext(string _Template, bool _Entfernen)
        {
            var tools = new Vertragsverwaltung.Tools();
            tools.InitOL(m);
            return tools.GetVertragAbrechnungKopftext(12, _Template, _Entfernen);
        }

        /// <summary>
        /// Placeholders name table.column; Name1 appears twice, and Name2 will be null.
        /// </summary>
        private const string Vorlage = "Vertrag {netVereinbarungen.Vertragsnummer}\n{KHKAdressen.Name1}\nz. Hd. {KHKAdressen.Name2}\nGruß an {KHKAdressen.Name1}";

        [Fact]
        public void GetVertragAbrechnungKopftext_FuelltPlatzhalterAusVertrag()
        {
            db.AddRows("FROM netVereinbarungen JOIN KHKKontokorrent", new Dictionary<string, object>
            { ["netVereinbarungen.Vertragsnummer"] = 12, ["KHKAdressen.Name1"] = "Muster GmbH", ["KHKAdressen.Name2"] = null });

            // A null column becomes empty text, and a repeated placeholder is filled at both
            // places.
            Assert.Equal("Vertrag 12\nMuster GmbH\nz. Hd. \nGruß an Muster GmbH", Kopftext(Vorlage, false));

            var sel = db.Executed.Single();
            // The SELECT lists each distinct placeholder once, in order of first use; carriage
            // returns are stripped so line endings don't affect the check.
            Assert.StartsWith("SELECT netVereinbarungen.Vertragsnummer, KHKAdressen.Name1, KHKAdressen.Name2" + "\n", sel.Text.Replace("\r", ""));
            Assert.Equal(12, sel.Parameters["VertragID"]);
            // InitOL leaves AppCore.Mandant as the same instance.
            Assert.Same(m, AppCore.Mandant);
        }

        [Fact]
        public void GetVertragAbrechnungKopftext_EntferntLeereZeilen()
        {
            db.AddRows("FROM netVereinbarungen JOIN KHKKontokorrent", new Dictionary<string, object>
            { ["netVereinbarungen.Vertragsnummer"] = 12, ["KHKAdressen.Name1"] = "Muster GmbH", ["KHKAdressen.Name2"] = null });

            // With removal on, the "z. Hd. " line, whose only placeholder is empty, is dropped
            // together with its fixed text.
            Assert.Equal("Vertrag 12\nMuster GmbH\nGruß an Muster GmbH", Kopftext(Vorlage, true));
        }

        [Fact]
        public void GetVertragAbrechnungKopftext_OhneVertrag_LeereWerte()
        {
            // With no matching contract row, placeholders become empty and every line is kept.
            Assert.Equal("Vertrag \n\nz. Hd. \nGruß an ", Kopftext(Vorlage, false));
            // A template without placeholders comes back unchanged, whitespace included, and runs
            // no query, so only the first call recorded a command.
            Assert.Equal("  ", Kopftext("  ", true));
            Assert.Single(db.Executed);
        }
    }
}
