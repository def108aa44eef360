/*
 * "Automaten-Tourenzuordnung": the machines of a tour in visiting order. Machines are added from a
 * search or from the suggestions (customers naming the tour in USER_Tour), removed or moved; Save
 * replaces the tour's rows in netObjektTourenplanungPositionen and marks the machines as taking
 * part in the tour planning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using zenlera.Tourenplanung.ClassBase;
using zenlera.Vending.Core;

namespace zenlera.Tourenplanung
{
    /// <summary>
    /// The edited order lives in objekte, and lstObjekte is rebuilt from it after each change.
    /// Nothing reaches the database until Speichern. Choosing another tour reloads it from the
    /// database, so unsaved edits are dropped.
    /// </summary>
    public class frmObjektZuordnung : Form
    {
        /// <summary>
        /// Set only in ShowDialog(Mandant). Every load, search and save passes it on.
        /// </summary>
        private Mandant mandant = null;
        private readonly ComboBox cmbTouren = new ComboBox() { Left = 10, Top = 10, Width = 360, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ListBox lstObjekte = new ListBox() { Left = 10, Top = 40, Width = 360, Height = 330 };
        private readonly Button btnHoch = new Button() { Text = "▲", Left = 375, Top = 40, Width = 30 };
        private readonly Button btnRunter = new Button() { Text = "▼", Left = 375, Top = 70, Width = 30 };
        private readonly Button btnEntfernen = new Button() { Text = "X", Left = 375, Top = 100, Width = 30 };
        private readonly TextBox txtSuche = new TextBox() { Left = 415, Top = 10, Width = 280 };
        private readonly Button btnSuchen = new Button() { Text = "Suchen", Left = 700, Top = 9, Width = 75 };
        private readonly ListBox lstSuche = new ListBox() { Left = 415, Top = 40, Width = 360, Height = 150 };
        private readonly Button btnHinzufuegen = new Button() { Text = "Hinzufügen", Left = 415, Top = 195, Width = 100 };
        private readonly ListBox lstVorschlaege = new ListBox() { Left = 415, Top = 225, Width = 360, Height = 115 };
        private readonly Button btnVorschlag = new Button() { Text = "Vorschlag übernehmen", Left = 415, Top = 345, Width = 150 };
        private readonly Button btnSpeichern = new Button() { Text = "Speichern", Left = 620, Top = 380, Width = 75 };
        private readonly Button btnSchliessen = new Button() { Text = "Schließen", Left = 700, Top = 380, Width = 75, DialogResult = DialogResult.Cancel };

        /// <summary>
        /// CTourObjekt (zugeordnet oder gesucht) oder CZugeordneteObjekte (aus einem Vorschlag)
        /// </summary>
        private readonly List<object> objekte = new List<object>();

        /// <summary>
        /// Builds the layout in code and wires each button to a lambda. Both lists show the Text of
        /// their Eintrag entries through DisplayMember.
        /// </summary>
        public frmObjektZuordnung()
        {
            Text = "Automaten-Tourenzuordnung";
            ClientSize = new System.Drawing.Size(785, 415);
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { cmbTouren, lstObjekte, btnHoch, btnRunter, btnEntfernen, txtSuche, btnSuchen, lstSuche, btnHinzufuegen, lstVorschlaege, btnVorschlag, btnSpeichern, btnSchliessen });
            CancelButton = btnSchliessen;
            lstObjekte.DisplayMember = lstSuche.DisplayMember = "Text";
            // Each change of the selected tour reloads its machines and suggestions and drops
            // unsaved edits.
            cmbTouren.SelectedIndexChanged += (s, e) => LadeTour();
            btnSuchen.Click += (s, e) => Suchen();
            // Each selected search hit is wrapped as a CTourObjekt and appended in selection
            // order. Hinzufuegen drops hits whose machine is already listed.
            btnHinzufuegen.Click += (s, e) => { foreach (CObjektSuchErgebnis r in lstSuche.SelectedItems.Cast<Eintrag<CObjektSuchErgebnis>>().Select(x => x.Wert)) Hinzufuegen(new CTourObjekt(r)); };
            // Each selected suggestion is wrapped as a CZugeordneteObjekte. Suggestions stay in
            // their list after being added, and Hinzufuegen ignores a second add of the same
            // machine.
            btnVorschlag.Click += (s, e) => { foreach (CAutomatVorschlag v in lstVorschlaege.SelectedItems.Cast<Eintrag<CAutomatVorschlag>>().Select(x => x.Wert)) Hinzufuegen(new CZugeordneteObjekte(v)); };
            // Removal works by index because Anzeigen fills lstObjekte in the same order as
            // objekte, so item i of the list box is objekte[i].
            btnEntfernen.Click += (s, e) => { if (lstObjekte.SelectedIndex >= 0) { objekte.RemoveAt(lstObjekte.SelectedIndex); Anzeigen(); } };
            btnHoch.Click += (s, e) => Verschieben(-1);
            btnRunter.Click += (s, e) => Verschieben(1);
            btnSpeichern.Click += btnSpeichern_Click;
        }

        /// <summary>
        /// Pairs a value with its display text. ToString returns the text, so the combo box, which
        /// has no DisplayMember, shows it too.
        /// </summary>
        private class Eintrag<T>
        {
            public T Wert { get; private set; }
            public string Text { get; private set; }
            public Eintrag(T _Wert, string _Text) { Wert = _Wert; Text = _Text; }
            public override string ToString() { return Text; }
        }

        /// <summary>
        /// Null when no tour is selected, for example when no active tour exists.
        /// </summary>
        private CTourListElement AktuelleTour => (cmbTouren.SelectedItem as Eintrag<CTourListElement>)?.Wert;

        /// <summary>
        /// Gives the machine number of either kind of entry, so duplicates are found across search
        /// hits and suggestions. Returns null for any other object.
        /// </summary>
        private static string Objektnummer(object _Objekt)
        {
            return (_Objekt as CTourObjekt)?.IdObjekt ?? (_Objekt as CZugeordneteObjekte)?.Objektnummer;
        }

        /// <summary>
        /// Fills the combo box with the active tours of the Mandant in tour order, then opens the
        /// form modally.
        /// </summary>
        public DialogResult ShowDialog(Mandant _Mandant)
        {
            // Must come before SelectedIndex is set below, because that fires LadeTour, which
            // queries with this Mandant.
            mandant = _Mandant;
            cmbTouren.Items.Clear();
            IGenericCommand cmd = _Mandant.CreateCommand();
            cmd.CommandText = "SELECT t.Tour AS idTour, t.Bezeichnung AS nameTour, t.Rhythmus AS Rhytmus, t.MitarbeiterNummer AS idMitarbeiter, m.Matchcode AS nameMitarbeiter " +
                "FROM netTour t LEFT JOIN KHKMitarbeiter m ON m.Nummer=t.MitarbeiterNummer AND m.Mandant=t.Mandant WHERE t.Mandant=@Mandant AND t.Aktiv=1 ORDER BY t.Tour";
            cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    CTourListElement t = new CTourListElement(reader);
                    cmbTouren.Items.Add(new Eintrag<CTourListElement>(t, $"{t.IdTour} - {t.NameTour} ({t.NameMitarbeiter})"));
                }
            }
            // Selecting the first tour loads it before the form appears. With no active tours the
            // lists stay empty, and adding and saving do nothing.
            if (cmbTouren.Items.Count > 0) cmbTouren.SelectedIndex = 0;
            return base.ShowDialog();
        }

        /// <summary>
        /// Replaces the working list with the saved machines of the tour and refills the
        /// suggestions. It is called on every tour change.
        /// </summary>
        private void LadeTour()
        {
            objekte.Clear();
            lstVorschlaege.Items.Clear();
            if (AktuelleTour == null) { Anzeigen(); return; }
            // The rows arrive ordered by Reihenfolge, so the list starts in the saved visiting
            // order.
            objekte.AddRange(GetTourObjekte(mandant, AktuelleTour.IdTour));
            foreach (CAutomatVorschlag v in GetVorschlaege(mandant, AktuelleTour.IdTour))
                lstVorschlaege.Items.Add(new Eintrag<CAutomatVorschlag>(v, $"{v.Objektnummer} {v.Matchcode}, {v.Standort}, {v.PLZ} {v.Ort}"));
            Anzeigen();
        }

        /// <summary>
        /// Rebuilds lstObjekte from objekte. This clears the selection, which is why Verschieben
        /// sets it again afterwards.
        /// </summary>
        private void Anzeigen()
        {
            lstObjekte.Items.Clear();
            foreach (object o in objekte)
            {
                CTourObjekt t = o as CTourObjekt;
                CZugeordneteObjekte z = o as CZugeordneteObjekte;
                // objekte holds only CTourObjekt or CZugeordneteObjekte, so when t is null, z
                // supplies the text.
                lstObjekte.Items.Add(new Eintrag<object>(o, t != null ? $"{t.IdObjekt} {t.NameObjekt} - {t.NameKunde}, {t.Standort}" : $"{z.Objektnummer} {z.Name} - {z.Kto}, {z.Standort}"));
            }
        }

        private void Hinzufuegen(object _Objekt)
        {
            // Does nothing without a tour, or when the machine number is already listed, so each
            // machine appears at most once.
            if (AktuelleTour == null || objekte.Any(x => Objektnummer(x) == Objektnummer(_Objekt))) return;
            objekte.Add(_Objekt);
            Anzeigen();
        }

        /// <summary>
        /// Moves the selected entry one place up (-1) or down (+1). Example with three entries and
        /// the last one selected: down gives j = 3, which is not below Count 3, so nothing moves;
        /// up gives j = 1, so the entry is removed at 2 and inserted at 1.
        /// </summary>
        private void Verschieben(int _Richtung)
        {
            int i = lstObjekte.SelectedIndex;
            int j = i + _Richtung;
            if (i < 0 || j < 0 || j >= objekte.Count) return;
            object o = objekte[i];
            objekte.RemoveAt(i);
            objekte.Insert(j, o);
            Anzeigen();
            // Reselects the moved entry so repeated clicks keep moving the same machine.
            lstObjekte.SelectedIndex = j;
        }

        private void Suchen()
        {
            lstSuche.Items.Clear();
            // The hits are capped at 500 rows by SucheObjekte. The list is cleared first, so each
            // search replaces the previous hits.
            foreach (CObjektSuchErgebnis r in SucheObjekte(mandant, txtSuche.Text))
                lstSuche.Items.Add(new Eintrag<CObjektSuchErgebnis>(r, $"{r.IdObjekt} {r.NameObjekt} - {r.NameKunde}, {r.PLZ} {r.Ort}"));
        }

        /// <summary>
        /// Saves the current order. Errors, including those rethrown after the rollback in
        /// Speichern, are shown as a message, and the edited list stays on screen.
        /// </summary>
        private void btnSpeichern_Click(object sender, EventArgs e)
        {
            if (AktuelleTour == null) return;
            try
            {
                // The position in objekte becomes Reihenfolge, so the order on screen is the saved
                // visiting order.
                Speichern(mandant, AktuelleTour.IdTour, objekte.Select(Objektnummer).ToList());
                MessageBox.Show("Die Zuordnung wurde gespeichert.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Alle Zeilen von _Command, jede mit _Neu gelesen
        /// </summary>
        private static List<T> Lesen<T>(IGenericCommand _Command, Func<IGenericReader, T> _Neu)
        {
            List<T> result = new List<T>();
            // The reader is disposed even when _Neu throws.
            using (IGenericReader reader = _Command.ExecuteReader())
            {
                while (reader.Read()) result.Add(_Neu(reader));
            }
            return result;
        }

        /// <summary>
        /// Returns the saved machines of a tour in visiting order, joined to their customer.
        /// </summary>
        public static List<CTourObjekt> GetTourObjekte(Mandant _Mandant, string _Tour)
        {
            IGenericCommand cmd = _Mandant.CreateCommand();
            // ISNULL takes the machine's own address and falls back to the customer's address.
            cmd.CommandText = "SELECT pos.Tour, o.Objektnummer AS idObjekt, o.Bezeichnung AS nameObjekt, k.Kto AS idKunde, k.Matchcode AS nameKunde, ISNULL(o.Adresse, k.Adresse) AS idAdresse, o.Standort, o.TeilnahmeTourenplanung " +
                "FROM netObjektTourenplanungPositionen pos " +
                "\tJOIN netSMObjekte o ON o.Objektnummer=pos.Objektnummer AND o.Mandant=pos.Mandant " +
                "\tJOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant " +
                "WHERE pos.Tour=@Tour AND pos.Mandant=@Mandant ORDER BY pos.Reihenfolge";
            cmd.AppendInParameter("Tour", typeof(string), _Tour);
            cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
            return Lesen(cmd, r => new CTourObjekt(r));
        }

        /// <summary>
        /// Automaten, deren Kunde die Tour in USER_Tour nennt und die ihr noch nicht zugeordnet sind
        /// </summary>
        public static List<CAutomatVorschlag> GetVorschlaege(Mandant _Mandant, string _Tour)
        {
            IGenericCommand cmd = _Mandant.CreateCommand();
            // A suggestion needs an active machine (Aktiv=-1) whose customer names the tour in
            // USER_Tour. NOT EXISTS hides machines already saved for the tour; machines added in
            // the form but not yet saved are kept out by Hinzufuegen instead.
            cmd.CommandText = "SELECT o.Objektnummer, o.Kto, o.Bezeichnung, k.USER_Tour, o.Standort, a.LieferPLZ, a.LieferOrt " +
                "FROM netSMObjekte o " +
                "\tJOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant " +
                "\tJOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant " +
                "WHERE o.Mandant=@Mandant AND o.Aktiv=-1 AND k.USER_Tour=@Tour " +
                "\tAND NOT EXISTS (SELECT 1 FROM netObjektTourenplanungPositionen pos WHERE pos.Tour=@Tour AND pos.Objektnummer=o.Objektnummer AND pos.Mandant=o.Mandant) " +
                "ORDER BY o.Objektnummer";
            cmd.AppendInParameter("Tour", typeof(string), _Tour);
            cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
            return Lesen(cmd, r => new CAutomatVorschlag(r));
        }

        public static List<CObjektSuchErgebnis> SucheObjekte(Mandant _Mandant, string _Suchtext)
        {
            IGenericCommand cmd = _Mandant.CreateCommand();
            // Matches the text against machine number, Objektkennung, name or customer Matchcode,
            // for active machines only, at most 500 rows in machine-number order.
            cmd.CommandText = "SELECT TOP(500) o.Objektnummer AS idObjekt, o.Bezeichnung AS nameObjekt, k.Kto AS idKunde, k.Matchcode AS nameKunde, a.Adresse AS idAdresse, o.Standort, a.LieferPLZ, a.LieferOrt " +
                "FROM netSMObjekte o " +
                "\tJOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant " +
                "\tJOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant " +
                "WHERE o.Mandant=@Mandant AND o.Aktiv=-1 AND (o.Objektnummer LIKE @Suche OR o.Objektkennung LIKE @Suche OR o.Bezeichnung LIKE @Suche OR k.Matchcode LIKE @Suche) " +
                "ORDER BY o.Objektnummer";
            cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
            // Asterisks become SQL wildcards, and a trailing % makes it a prefix search, so "12*A"
            // becomes "12%A%". A null or empty text gives "%", which matches every active machine
            // up to the 500-row limit.
            cmd.AppendInParameter("Suche", typeof(string), (_Suchtext ?? "").Replace("*", "%") + "%");
            return Lesen(cmd, r => new CObjektSuchErgebnis(r));
        }

        /// <summary>
        /// Ersetzt die Automaten der Tour (Reihenfolge = Listenposition) und setzt TeilnahmeTourenplanung
        /// </summary>
        public static void Speichern(Mandant _Mandant, string _Tour, IList<string> _Objektnummern)
        {
            // The delete and all inserts and updates run in one transaction, so a failure leaves
            // the previous assignment of the tour in place.
            try
            {
                _Mandant.BeginTransaction();
                IGenericCommand cmd = _Mandant.CreateCommand();
                // All rows of the tour are removed first, so machines left out of the list drop
                // from the tour, and an empty list empties it.
                cmd.CommandText = "DELETE FROM netObjektTourenplanungPositionen WHERE Tour=@Tour AND Mandant=@Mandant";
                cmd.AppendInParameter("Tour", typeof(string), _Tour);
                cmd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
                cmd.ExecuteNonQuery();

                IGenericCommand ins = _Mandant.CreateCommand();
                ins.CommandText = "INSERT INTO netObjektTourenplanungPositionen (Tour, Mandant, Objektnummer, Reihenfolge) VALUES (@Tour, @Mandant, @Objektnummer, @Reihenfolge)";
                IGenericCommand upd = _Mandant.CreateCommand();
                // Sets the flag only to 1 and only for listed machines. It does not touch machines
                // that were removed.
                upd.CommandText = "UPDATE netSMObjekte SET TeilnahmeTourenplanung=1 WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                // Example: ["A","B"] writes A with Reihenfolge 0 and B with 1. Both commands are
                // reused, so their parameters are cleared before each row.
                for (int i = 0; i < _Objektnummern.Count; i++)
                {
                    ins.ClearParameters();
                    ins.AppendInParameter("Tour", typeof(string), _Tour);
                    ins.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
                    ins.AppendInParameter("Objektnummer", typeof(string), _Objektnummern[i]);
                    ins.AppendInParameter("Reihenfolge", typeof(int), i);
                    ins.ExecuteNonQuery();
                    upd.ClearParameters();
                    upd.AppendInParameter("Objektnummer", typeof(string), _Objektnummern[i]);
                    upd.AppendInParameter("Mandant", typeof(short), _Mandant.Id);
                    upd.ExecuteNonQuery();
                }
                _Mandant.CommitTransaction();
            }
            catch
            {
                // Rethrows after the rollback so the caller can report the error.
                _Mandant.RollbackTransaction();
                throw;
            }
        }
    }
}
