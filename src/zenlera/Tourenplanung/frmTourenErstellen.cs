/*
 * "Toureinträge erstellen": generates the daily stops of the chosen tours in a date range from
 * each tour's rhythm, active months and (optionally) the company calendar. Days of a tour that
 * already carry documents stay as they are; other days are written anew from the tour's machines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using zenlera.Tourenplanung.ClassBase;
using zenlera.Vending;
using zenlera.Vending.Core;

namespace zenlera.Tourenplanung
{
    /// <summary>
    /// Holds the Mandant and the chosen range. The static ToureintraegeErstellen takes all its
    /// inputs as parameters and reads no controls.
    /// </summary>
    public class frmTourenErstellen : Form
    {
        private Mandant mandant = null;
        private readonly DateTimePicker dtpVon = new DateTimePicker() { Format = DateTimePickerFormat.Short, Left = 90, Top = 10, Width = 120 };
        private readonly DateTimePicker dtpBis = new DateTimePicker() { Format = DateTimePickerFormat.Short, Left = 90, Top = 40, Width = 120 };
        private readonly CheckedListBox lstTouren = new CheckedListBox() { Left = 10, Top = 75, Width = 360, Height = 250, CheckOnClick = true };
        private readonly Button btnErstellen = new Button() { Text = "Erstellen", Left = 210, Top = 335, Width = 75 };
        private readonly Button btnSchliessen = new Button() { Text = "Schließen", Left = 295, Top = 335, Width = 75, DialogResult = DialogResult.Cancel };

        public frmTourenErstellen()
        {
            Text = "Toureinträge erstellen";
            ClientSize = new System.Drawing.Size(380, 370);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label() { Text = "Von:", Left = 10, Top = 13, Width = 70 });
            Controls.Add(new Label() { Text = "Bis:", Left = 10, Top = 43, Width = 70 });
            Controls.AddRange(new Control[] { dtpVon, dtpBis, lstTouren, btnErstellen, btnSchliessen });
            CancelButton = btnSchliessen;
            btnErstellen.Click += btnErstellen_Click;
        }

        /// <summary>
        /// The default range is today plus 27 days, 28 days in all, and every listed tour starts
        /// checked.
        /// </summary>
        public DialogResult ShowDialog(Mandant _Mandant)
        {
            mandant = _Mandant;
            dtpVon.Value = DateTime.Today;
            dtpBis.Value = DateTime.Today.AddDays(27);
            lstTouren.Items.Clear();
            // Only active tours other than the special tour are listed, as read by GetTouren.
            foreach (CTour tour in GetTouren(_Mandant)) lstTouren.Items.Add(new TourEintrag(tour), true);
            return base.ShowDialog();
        }

        private void btnErstellen_Click(object sender, EventArgs e)
        {
            try
            {
                // With no tour checked, the run writes nothing and still reports 0 entries.
                List<string> touren = lstTouren.CheckedItems.Cast<TourEintrag>().Select(x => x.Tour.IdTour).ToList();
                // The dates are passed without time of day, so the whole of both end days is
                // included.
                int anzahl = ToureintraegeErstellen(mandant, dtpVon.Value.Date, dtpBis.Value.Date, touren);
                MessageBox.Show($"Es wurden {anzahl} Toureinträge erstellt.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private class TourEintrag
        {
            public CTour Tour { get; private set; }
            public TourEintrag(CTour _Tour) { Tour = _Tour; }
            public override string ToString() { return $"{Tour.IdTour} - {Tour.NameTour} ({Tour.NameMitarbeiter})"; }
        }

        /// <summary>
        /// Returns the active tours in tour order, leaving out the special tour, which never gets
        /// generated entries.
        /// </summary>
        private static List<CTour> GetTouren(Mandant _Mandant)
        {
            List<CTour> result = new List<CTour>();
            IGenericCommand cmd = _Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            cmd.CommandText = "SELECT t.Tour AS idTour, t.Bezeichnung AS nameTour, t.Rhythmus, t.MitarbeiterNummer AS idMitarbeiter, m.Matchcode AS nameMitarbeiter " +
                "FROM netTour t LEFT JOIN KHKMitarbeiter m ON m.Nummer=t.MitarbeiterNummer AND m.Mandant=t.Mandant " +
                "WHERE t.Mandant=@Mandant AND t.Aktiv=1 AND t.Rhythmus<>@Sondertour ORDER BY t.Tour";
            cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
            cmd.AppendInParameter("Sondertour", typeof(int), RhythmusSondertour);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read()) result.Add(new CTour(reader));
            }
            return result;
        }

        /// <summary>
        /// Rhythmus der Sondertour (netTour.Rhythmus = 6); sie bekommt nie erzeugte Einträge
        /// </summary>
        public const int RhythmusSondertour = 6;

        /// <summary>
        /// Abstand zwischen zwei Touren je Rhythmus-Code: 0 täglich, 1-4 alle 1-4 Wochen, 5 monatlich; null: keine Erzeugung (Sondertour, unbekannt)
        /// </summary>
        public static Func<DateTime, DateTime> Intervall(int _Rhythmus)
        {
            // Example: rhythm 2 gives d => d plus 14 days. Rhythm 5 uses AddMonths, which moves to
            // the last day when the month is shorter, so 31 Jan gives 28 or 29 Feb, and the next
            // step starts from that day.
            switch (_Rhythmus)
            {
                case 0: return d => d.AddDays(1);
                case 1:
                case 2:
                case 3:
                case 4: return d => d.AddDays(7 * _Rhythmus);
                case 5: return d => d.AddMonths(1);
                // The special tour (6) and unknown codes give null, which FaelligeTage treats as
                // having no due days.
                default: return null;
            }
        }

        /// <summary>
        /// Fällige Tage einer Tour im Zeitraum: ab dem letzten Eintrag (sonst dem Startzeitpunkt) im Rhythmus weiter,
        /// nur in aktiven Monaten (netTour.Monate, '1' = aktiv) und mit Arbeitstage nur an Arbeitstagen
        /// </summary>
        internal static List<DateTime> FaelligeTage(CTour _Tour, string _Monate, DateTime _Von, DateTime _Bis, CBetriebskalender _Kalender)
        {
            List<DateTime> result = new List<DateTime>();
            Func<DateTime, DateTime> naechster = Intervall(_Tour.Rhythmus);
            if (naechster == null) return result;
            // Starts one step after the last entry so the rhythm continues from it; without a last
            // entry, the start point itself is the first candidate. Example, weekly rhythm 1, last
            // entry on the 3rd, range 8th to 24th: the candidates are the 10th, 17th and 24th.
            DateTime tag = _Tour.LetzterEintrag.HasValue ? naechster(_Tour.LetzterEintrag.Value.Date) : _Tour.StartZeitPunkt.Date;
            for (; tag <= _Bis.Date; tag = naechster(tag))
            {
                // Days before the range are stepped through rather than jumped over, so the rhythm
                // keeps its phase.
                if (tag < _Von.Date) continue;
                // Character month-1 of Monate holds the flag, so "111111000000" drops July to
                // December. A null string, or one too short for the month, applies no month
                // filter.
                if (_Monate != null && _Monate.Length >= tag.Month && _Monate[tag.Month - 1] != '1') continue;
                // The calendar is built for the range only, and only dates in the range reach this
                // check.
                if (_Tour.Arbeitstage && !_Kalender.IstArbeittag(tag.Date)) continue;
                result.Add(tag);
            }
            return result;
        }

        /// <summary>
        /// Erstellt die Toureinträge der Touren im Zeitraum und gibt die Anzahl der geschriebenen Einträge zurück
        /// </summary>
        public static int ToureintraegeErstellen(Mandant _Mandant, DateTime _Von, DateTime _Bis, IEnumerable<string> _Touren)
        {
            // The calendar for the whole range is built once, before the transaction, and shared
            // by all tours.
            CBetriebskalender kalender = new CBetriebskalender();
            kalender.Erstellen(_Von.Date, _Bis.Date, _Mandant);
            int anzahl = 0;
            try
            {
                // All tours run in one transaction, so any failure rolls back every tour and no
                // count is returned.
                _Mandant.BeginTransaction();
                foreach (string idTour in _Touren)
                {
                    CTour tour = null;
                    string monate = null;
                    IGenericCommand cmd = _Mandant.CreateCommand();
                    cmd.CommandText = "SELECT Tour AS idTour, Rhythmus, Arbeitstage, Startzeitpunkt, Monate FROM netTour WHERE Tour=@Tour AND Mandant=@Mandant";
                    cmd.AppendInParameter("Tour", typeof(string), idTour);
                    cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
                    using (IGenericReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Built with the Mandant and the range start. Its LetzterEintrag and
                            // StartZeitPunkt decide the first due day in FaelligeTage.
                            tour = new CTour(reader, _Mandant, _Von.Date);
                            monate = reader.GetString("Monate");
                        }
                    }
                    // A tour id not found in netTour for this Mandant is skipped.
                    if (tour == null) continue;

                    Dictionary<DateTime, CTagesTourInfo> vorhanden = new Dictionary<DateTime, CTagesTourInfo>();
                    cmd = _Mandant.CreateCommand();
                    // Reads one row per existing day in the range: its stop count and whether any
                    // stop carries a document (BelID).
                    cmd.CommandText = "SELECT Datum, COUNT(*) AS AnzahlObjekte, CAST(MAX(CASE WHEN BelID IS NULL THEN 0 ELSE 1 END) AS bit) AS hatBelege " +
                        "FROM netObjektTourenplanungTagesTouren WHERE Tour=@Tour AND Mandant=@Mandant AND Datum BETWEEN @DatumVon AND @DatumBis GROUP BY Datum";
                    cmd.AppendInParameter("Tour", typeof(string), idTour);
                    cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
                    cmd.AppendInParameter("DatumVon", typeof(DateTime), _Von.Date);
                    cmd.AppendInParameter("DatumBis", typeof(DateTime), _Bis.Date);
                    using (IGenericReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            CTagesTourInfo info = new CTagesTourInfo(reader);
                            // Keyed by the date without time, which matches the dates FaelligeTage
                            // yields.
                            vorhanden[info.Datum.Value.Date] = info;
                        }
                    }

                    // Only due days are handled, so existing days in the range that are not due
                    // are left as they are.
                    foreach (DateTime tag in FaelligeTage(tour, monate, _Von, _Bis, kalender))
                    {
                        // A day with documents is kept. TryGetValue leaves info at its default,
                        // null, when the day has no rows, so info != null below means rows without
                        // documents exist.
                        if (vorhanden.TryGetValue(tag, out CTagesTourInfo info) && info.HatBelege) continue;
                        if (info != null)
                        {
                            cmd = _Mandant.CreateCommand();
                            // Those rows are deleted, and the day is written again from the
                            // current machine list.
                            cmd.CommandText = "DELETE FROM netObjektTourenplanungTagesTouren WHERE Tour=@Tour AND Mandant=@Mandant AND Datum=@Datum";
                            cmd.AppendInParameter("Tour", typeof(string), idTour);
                            cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
                            cmd.AppendInParameter("Datum", typeof(DateTime), tag);
                            cmd.ExecuteNonQuery();
                        }

                        List<CAutomat> automaten = new List<CAutomat>();
                        cmd = _Mandant.CreateCommand();
                        // Reads only active machines (Aktiv=-1) with TeilnahmeTourenplanung=1, in
                        // saved order. @Datum comes back as a column so each CAutomat carries the
                        // day.
                        cmd.CommandText = "SELECT pos.Objektnummer, o.Kto, ISNULL(o.Adresse, k.Adresse) AS Adresse, pos.Tour, @Datum AS Datum " +
                            "FROM netObjektTourenplanungPositionen pos " +
                            "\tJOIN netSMObjekte o ON o.Objektnummer=pos.Objektnummer AND o.Mandant=pos.Mandant " +
                            "\tJOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant " +
                            "WHERE pos.Tour=@Tour AND pos.Mandant=@Mandant AND o.Aktiv=-1 AND o.TeilnahmeTourenplanung=1 ORDER BY pos.Reihenfolge";
                        cmd.AppendInParameter("Datum", typeof(DateTime), tag);
                        cmd.AppendInParameter("Tour", typeof(string), idTour);
                        cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
                        using (IGenericReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read()) automaten.Add(new CAutomat(reader));
                        }

                        cmd = _Mandant.CreateCommand();
                        cmd.CommandText = "INSERT INTO netObjektTourenplanungTagesTouren (Tour, Mandant, Objektnummer, Datum, Periode, Kto, Adresse, Reihenfolge, AngelegtAm) VALUES (@Tour, @Mandant, @Objektnummer, @Datum, @Periode, @Kto, @Adresse, @Reihenfolge, GETDATE())";
                        // Reihenfolge is renumbered from 0 over the machines read, so gaps close:
                        // saved positions A 0, B 1 (inactive) and C 2 give A 0 and C 1. A day with
                        // no eligible machines writes no rows.
                        for (int i = 0; i < automaten.Count; i++)
                        {
                            cmd.ClearParameters();
                            cmd.AppendInParameter("Tour", typeof(string), automaten[i].Tour);
                            cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
                            cmd.AppendInParameter("Objektnummer", typeof(string), automaten[i].IdObjekt);
                            cmd.AppendInParameter("Datum", typeof(DateTime), tag);
                            cmd.AppendInParameter("Periode", typeof(int), _Mandant.PeriodenManager.Perioden.Date2Periode(tag).Value);
                            cmd.AppendInParameter("Kto", typeof(string), automaten[i].IdKunde);
                            cmd.AppendInParameter("Adresse", typeof(int), automaten[i].IdAdresse);
                            cmd.AppendInParameter("Reihenfolge", typeof(int), i);
                            cmd.ExecuteNonQuery();
                            // Counts rows written, not days, and a rewritten day is counted again.
                            anzahl++;
                        }
                    }
                }
                _Mandant.CommitTransaction();
            }
            catch
            {
                // Rethrows after the rollback so btnErstellen_Click shows the message.
                _Mandant.RollbackTransaction();
                throw;
            }
            return anzahl;
        }
    }
}
