/*
 * Tests the shared core helpers: the extension conversions and string/date helpers, the
 * change-logging `TrackableList` and `TrackableDictionary`, the SQL row readers, the `Grundlagen`
 * settings, label-printer saving and preferences. Tests that touch the database call `NewMandant`
 * first. It binds a fresh test database to the static `AppCore.Mandant`, registers the rows a
 * query should return, and checks the commands recorded in `Executed`.
 */
using System;
using System.Globalization;
using System.Threading;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Xunit;
using zenlera.Vending.Core;

namespace zenlera.Vending.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Every database test needs its own `Mandant`, because the helpers read the database
        /// through the static `AppCore.Mandant`.
        /// </summary>
        private static StandInDatabase NewMandant()
        {
            var db = new StandInDatabase();
            AppCore.Mandant = new Mandant(1, db);
            return db;
        }

        [Fact]
        public void Conversions_ReturnNullForUnparsableAndDbNull()
        {
            Assert.Equal(42, "42".ToInt());
            Assert.Null("abc".ToInt());
            Assert.Null(DBNull.Value.ToInt());
            // 70000 exceeds the range of `short`, so the result is null instead of an overflow.
            Assert.Null("70000".ToShort());
            Assert.Equal(5000000000L, "5000000000".ToLong());
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The German culture makes "1,5" parse as 1.5. The `finally` block restores the
                // original culture so that other tests are not affected.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(1.5m, "1,5".ToDecimal());
                Assert.Null(((object)null).ToDecimal());
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void ToBool_ReadsWordsNumbersAndFallsBackToFalse()
        {
            Assert.True("TRUE".ToBool());
            Assert.False("false".ToBool());
            // "-1" counts as true. A string that is neither a word nor a number falls back to
            // false, while `DBNull` gives null.
            Assert.True("-1".ToBool());
            Assert.False("0".ToBool());
            Assert.False("abc".ToBool());
            Assert.Null(DBNull.Value.ToBool());
        }

        [Fact]
        public void StringAndDateHelpers()
        {
            Assert.Equal("abc%", "abc".EnsureEndsWith("%"));
            Assert.Equal("abc%", "abc%".EnsureEndsWith("%"));
            Assert.Equal("'O''Neil'", "O'Neil".ToSQL());
            Assert.Equal("NULL", ((string)null).ToSQL());
            // 1899-12-31 is treated as an unset date.
            Assert.True(((DateTime?)new DateTime(1899, 12, 31)).IsNullOrNotSet());
            Assert.False(((DateTime?)new DateTime(2024, 1, 1)).IsNullOrNotSet());
            // From November 2023 to January 2025 is 14 months, and swapping the arguments gives
            // the same count.
            Assert.Equal(14, new DateTime(2023, 11, 30).MonthDiff(new DateTime(2025, 1, 1)));
            Assert.Equal(14, new DateTime(2025, 1, 1).MonthDiff(new DateTime(2023, 11, 30)));
            int days = new DateTime(2024, 3, 1).To1970Date();
            Assert.Equal(new DateTime(2024, 3, 1), days.From1970Date());
            // A day count of 0 gives null instead of a date.
            Assert.Null(0.From1970Date());
            // Monday 2024-12-30 falls in ISO week 1 of 2025.
            Assert.Equal(1, new DateTime(2024, 12, 30).GetWeekOfYearISO8601());
            // Sunday 2024-03-10 goes back to Monday 2024-03-04, and the time of day is dropped.
            Assert.Equal(new DateTime(2024, 3, 4), new DateTime(2024, 3, 10, 15, 0, 0).StartOfWeek(DayOfWeek.Monday));
        }

        [Fact]
        public void TrackableList_LogsChangesAndCancelsRemoveThenAdd()
        {
            var list = new TrackableList<string>(new[] { "a", "b" });
            list.Add("c");
            list.Remove("a");
            list.Add("a");
            // The list is now [b, c, a], so this removes "b". Re-adding "a" cancelled its removal,
            // which leaves "c" added and "b" removed.
            list.RemoveAt(0);
            list.Move(0, 1);
            Assert.Equal(new[] { "a", "c" }, list);
            Assert.Equal(new[] { "c" }, list.ItemsAdded);
            Assert.Equal(new[] { "b" }, list.ItemsRemoved);
            list.Add("x");
            list.Remove("x");
            Assert.DoesNotContain("x", list.ItemsAdded);
            Assert.DoesNotContain("x", list.ItemsRemoved);
        }

        [Fact]
        public void TrackableDictionary_LogsChanges()
        {
            var dict = new TrackableDictionary<int, string>(new System.Collections.Generic.Dictionary<int, string> { { 1, "a" } });
            dict.Remove(1);
            dict.Add(1, "a");
            dict.Add(2, "b");
            // Removing key 1 and adding it back cancels out, so nothing is logged as removed.
            Assert.Empty(dict.ItemsRemoved);
            Assert.Equal("b", dict.ItemsAdded[2]);
            dict.Add(3, "c");
            dict.Remove(3);
            Assert.False(dict.ItemsAdded.ContainsKey(3) || dict.ItemsRemoved.ContainsKey(3));
            // Keys 1 and 2 remain, and clearing logs both as removed.
            dict.Clear();
            Assert.Equal(2, dict.ItemsRemoved.Count);
            // Removing a key that is not present throws instead of returning false.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => dict.Remove(9));
        }

        [Fact]
        public void SqlReaders_BuildObjectsFromRows()
        {
            var db = NewMandant();
            db.AddRows("FROM netTour", new { Tour = "T1", Bezeichnung = "Nord", Rhythmus = 7, Startzeitpunkt = (DateTime?)null },
                new { Tour = "T2", Bezeichnung = "Süd", Rhythmus = (int?)null, Startzeitpunkt = new DateTime(2024, 1, 1) });
            var reader = new SqlListReader<Models.Tour>(AppCore.Mandant.MainDevice.GenericConnection);
            reader.Command.CommandText = "SELECT Tour, Bezeichnung, Rhythmus, Startzeitpunkt FROM netTour";
            // `AlleTouren` puts an entry with an empty ID ahead of the rows that were read, and a
            // null `Rhythmus` stays null.
            var list = reader.GetList(Models.Tour.AlleTouren);
            Assert.Equal(new[] { "", "T1", "T2" }, list.ConvertAll(t => t.ID));
            Assert.Null(list[2].Rhythmus);

            db.AddRows("FROM netTour WHERE Tour='T2'", new { Tour = "T2", Bezeichnung = "Süd", Rhythmus = (int?)null, Startzeitpunkt = (DateTime?)null });
            var one = new SqlObjectReader<Models.Tour>(AppCore.Mandant.MainDevice.GenericConnection);
            one.Command.CommandText = "SELECT Tour, Bezeichnung, Rhythmus, Startzeitpunkt FROM netTour WHERE Tour='T2'";
            Assert.Equal("Süd", one.GetObject().Bezeichnung);
            one.Command.CommandText = "SELECT Tour FROM netKeineTour";
            // A query that returns no row makes `GetObject` return null.
            Assert.Null(one.GetObject());
        }

        [Fact]
        public void Grundlagen_TypedGettersDefaultsAndUnknownKey()
        {
            var db = NewMandant();
            db.AddRows("FROM netGrundlagen", new { Eigenschaft = "Zahl", Wert = "42" }, new { Eigenschaft = "Text", Wert = "abc" },
                new { Eigenschaft = "Leer", Wert = (string)null }, new { Eigenschaft = "Null", Wert = "0" });
            var g = new Grundlagen("Vending");
            Assert.Equal(42, g.GetInt("Zahl"));
            // A null value falls back to the given default. Non-numeric text also falls back when
            // a default is given, but throws `FormatException` without one.
            Assert.Equal(5, g.GetInt("Leer", 5));
            Assert.Equal(7L, g.GetLong("Text", 7L));
            Assert.Throws<FormatException>(() => g.GetInt("Text"));
            Assert.False(g.GetBool("Null"));
            Assert.True(g.GetBool("Text"));
            // An unknown key throws `Exception` itself, not a subclass.
            Assert.Throws<Exception>(() => g.GetString("Fehlt"));
            Assert.Equal("Vending", db.Executed[0].Parameters["AddIn"]);
        }

        [Fact]
        public void SaveLabelPrinter_CommitsWithoutRollback()
        {
            var db = NewMandant();
            db.AddRows("FROM netEtikett", new { Etikett = new byte[] { 1 }, Drucker = new byte[] { 2 }, ProjektTyp = 1 });
            Assert.True(AppCore.DBLayerG.SaveLabelPrinter(AppCore.DBLayerG.GetLabelPrinter("A", "K", "E")));
            // The third recorded command is the write, and it carries the label bytes that were
            // read before.
            Assert.Equal(new byte[] { 1 }, db.Executed[2].Parameters["Etikett"]);
            Assert.DoesNotContain(db.Executed, c => c.RolledBack);
        }

        [Fact]
        public void Preferences_AreStoredPerResourceAsText()
        {
            var db = NewMandant();
            // The key is built from the type name of the object passed in. The value is stored as
            // text, and reading it back by that name gives "5".
            AppCore.SetPreference(new CoreTests(), "Breite", 5);
            Assert.Equal("5", db.Preferences["Tester/Abf/netVending/CoreTests/Breite"]);
            Assert.Equal("5", AppCore.GetPreference("CoreTests", "Breite"));
            // A resource with no stored value returns the given default.
            Assert.Equal("x", AppCore.GetPreference("Andere", "Breite", "x"));
        }
    }
}
