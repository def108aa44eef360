/*
 * SQL for the tour planning, each call on a new command from AppCore.Mandant and always filtered
 * by the current client ID. The visit methods read, insert and update rows of one visit table and
 * are called from Toureneintrag. The pick list methods fill and read a pick list table and read
 * sales documents and their article lines; Functions uses them for stock transfers and invoices.
 * Dates are passed without their time part.
 */
using System;
using System.Collections.Generic;
using Sagede.OfficeLine.Data;
using zenlera.Vending.Core;
using zenlera.Vending.Kundentourenplanung.Models;

namespace zenlera.Vending.Kundentourenplanung
{
    /// <summary>
    /// SQL der Kundentourenplanung: Besuche (netKundentourenplanungBesuche) und Kommissionierlisten (netKundentourenplanungKommissionierung)
    /// </summary>
    public static class DBLayer
    {
        /// <summary>
        /// Shared column list for the SELECT and the INSERT. The order must match the VALUES list
        /// in InsertToureneintrag and the names read in the Toureneintrag constructor; it has 19
        /// columns, the last two of which the INSERT fills with NULL.
        /// </summary>
        private const string BesuchSpalten = "Tour, Datum, Reihenfolge, Konto, Vertreter, StatusOL, OLBelID, StatusPDA, StatusUebertragung, MobileBelID, Herkunft, " +
            "BerichtKurztext, BerichtLangtext, BerichtKurztextPDA, BerichtLangtextPDA, USERBericht, USERBerichtPDA, DatumBericht, DatumBerichtPDA";

        public static Toureneintrag GetToureneintrag(int _BesuchsID)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // The client filter means a BesuchsID that belongs to another client gives null, just
            // like an unknown ID.
            cmd.CommandText = "SELECT BesuchsID, " + BesuchSpalten + " FROM netKundentourenplanungBesuche WHERE BesuchsID=@BesuchsID AND Mandant=@Mandant";
            cmd.AppendInParameter("BesuchsID", typeof(int), _BesuchsID);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                // At most one row is read; a missing visit gives null, and callers must handle
                // that.
                if (reader.Read()) return new Toureneintrag(reader);
            }
            return null;
        }

        public static int InsertToureneintrag(Toureneintrag _Eintrag)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Insert and identity query run as one batch in one command, so SCOPE_IDENTITY returns
            // the ID generated by this INSERT. The two report date columns are always written as
            // NULL.
            cmd.CommandText = "INSERT INTO netKundentourenplanungBesuche (Mandant, " + BesuchSpalten + ") VALUES (@Mandant, @Tour, @Datum, @Reihenfolge, @Konto, @Vertreter, @StatusOL, @OLBelID, @StatusPDA, @StatusUebertragung, @MobileBelID, @Herkunft, " +
                "@BerichtKurztext, @BerichtLangtext, @BerichtKurztextPDA, @BerichtLangtextPDA, @USERBericht, @USERBerichtPDA, NULL, NULL); SELECT CAST(SCOPE_IDENTITY() AS int) AS BesuchsID";
            // Adds client and the seven shared fields; the remaining ten insert values are
            // appended below.
            AppendParameter(cmd, _Eintrag);
            cmd.AppendInParameter("StatusPDA", typeof(int), _Eintrag.StatusPDA);
            cmd.AppendInParameter("StatusUebertragung", typeof(int), _Eintrag.StatusUebertragung);
            cmd.AppendInParameter("MobileBelID", typeof(int), _Eintrag.MobileBelID);
            cmd.AppendInParameter("Herkunft", typeof(int), _Eintrag.Herkunft);
            cmd.AppendInParameter("BerichtKurztext", typeof(string), _Eintrag.BerichtKurztext);
            cmd.AppendInParameter("BerichtLangtext", typeof(string), _Eintrag.BerichtLangtext);
            cmd.AppendInParameter("BerichtKurztextPDA", typeof(string), _Eintrag.BerichtKurztextPDA);
            cmd.AppendInParameter("BerichtLangtextPDA", typeof(string), _Eintrag.BerichtLangtextPDA);
            cmd.AppendInParameter("USERBericht", typeof(string), _Eintrag.USERBericht);
            cmd.AppendInParameter("USERBerichtPDA", typeof(string), _Eintrag.USERBerichtPDA);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                if (reader.Read()) return reader.GetInt32("BesuchsID");
            }
            // Reached only if the batch returned no row, so a successful insert always yields an
            // ID.
            throw new Exception("Besuch konnte nicht gespeichert werden: SCOPE_IDENTITY() hat keinen Wert zurückgegeben");
        }

        public static bool UpdateToureneintrag(Toureneintrag _Eintrag)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Only the seven planning columns are changed; status, PDA and report columns keep
            // their stored values. The client condition stops updates across clients.
            cmd.CommandText = "UPDATE netKundentourenplanungBesuche SET Tour=@Tour, Datum=@Datum, Konto=@Konto, Vertreter=@Vertreter, StatusOL=@StatusOL, OLBelID=@OLBelID, Reihenfolge=@Reihenfolge " +
                "WHERE BesuchsID=@BesuchsID AND Mandant=@Mandant";
            AppendParameter(cmd, _Eintrag);
            cmd.AppendInParameter("BesuchsID", typeof(int), _Eintrag.BesuchsID);
            // True when at least one row matched; an unknown BesuchsID gives false instead of an
            // exception.
            return cmd.ExecuteNonQuery() > 0;
        }

        private static void AppendParameter(IGenericCommand _Command, Toureneintrag _Eintrag)
        {
            _Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            _Command.AppendInParameter("Tour", typeof(string), _Eintrag.Tour);
            // The time part is dropped, so a visit at 14:30 is stored at midnight of that day.
            _Command.AppendInParameter("Datum", typeof(DateTime), _Eintrag.Datum.Date);
            _Command.AppendInParameter("Reihenfolge", typeof(int), _Eintrag.Reihenfolge);
            _Command.AppendInParameter("Konto", typeof(string), _Eintrag.Konto);
            _Command.AppendInParameter("Vertreter", typeof(string), _Eintrag.Vertreter);
            _Command.AppendInParameter("StatusOL", typeof(int), _Eintrag.StatusOL);
            _Command.AppendInParameter("OLBelID", typeof(int), _Eintrag.OLBelID);
        }

        /// <summary>
        /// Legt die Kommissionierliste an: Summe der Basismengen je Artikel aus den Tourbelegen des Vertreters zum Liefertermin
        /// </summary>
        public static int KommissionierungListeErstellen(string _Bezeichnung, string _Vertreter, DateTime _Lieferdatum)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // The DELETE runs first, so calling again with the same Bezeichnung replaces the list
            // instead of adding to it. Only document types with USER_TourStatus above zero and
            // lines with an article number count, and Liefertermin must equal the date exactly.
            // Example: two matching documents with 3 and 5 base units of one article give a single
            // row with MengeBasis 8.
            cmd.CommandText = @"DELETE FROM netKundentourenplanungKommissionierung WHERE Bezeichnung=@Bezeichnung AND Mandant=@Mandant;
                INSERT INTO netKundentourenplanungKommissionierung (Mandant, Bezeichnung, Vertreter, Lieferdatum, Artikelnummer, MengeBasis)
                SELECT b.Mandant, @Bezeichnung, @Vertreter, @Lieferdatum, p.Artikelnummer, SUM(p.MengeBasis)
                FROM KHKVKBelege b
                    JOIN KHKVKBelegarten ba ON ba.Kennzeichen=b.Belegkennzeichen
                    JOIN KHKVKBelegePositionen p ON p.BelID=b.BelID AND p.Mandant=b.Mandant
                WHERE b.VKVertreter=@Vertreter AND b.Liefertermin=@Lieferdatum AND b.Mandant=@Mandant AND ba.USER_TourStatus > 0 AND p.Artikelnummer IS NOT NULL
                GROUP BY b.Mandant, p.Artikelnummer";
            cmd.AppendInParameter("Bezeichnung", typeof(string), _Bezeichnung);
            cmd.AppendInParameter("Vertreter", typeof(string), _Vertreter);
            cmd.AppendInParameter("Lieferdatum", typeof(DateTime), _Lieferdatum.Date);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            // Returns the affected-row count the provider reports for the whole batch; the COM
            // wrapper in Functions drops it.
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Zeilen der Kommissionierliste mit Hauptlagerplatz des Artikels und Lagerplatz des Vertreters
        /// </summary>
        public static List<Tuple<string, decimal, int, int>> GetKommissionierung(string _Bezeichnung)
        {
            var retval = new List<Tuple<string, decimal, int, int>>();
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Inner joins drop lines whose article or sales rep has no row for this client.
            // PlatzIDVon is the article's storage place and PlatzIDNach the rep's USER_PlatzID.
            cmd.CommandText = @"SELECT k.Artikelnummer, k.MengeBasis, a.PlatzID AS PlatzIDVon, v.USER_PlatzID AS PlatzIDNach
                FROM netKundentourenplanungKommissionierung k
                    JOIN KHKArtikel a ON a.Artikelnummer=k.Artikelnummer AND a.Mandant=k.Mandant
                    JOIN KHKVertreter v ON v.Vertreter=k.Vertreter AND v.Mandant=k.Mandant
                WHERE k.Bezeichnung=@Bezeichnung AND k.Mandant=@Mandant";
            cmd.AppendInParameter("Bezeichnung", typeof(string), _Bezeichnung);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    retval.Add(Tuple.Create(reader.GetString("Artikelnummer"), reader.GetDecimal("MengeBasis"), reader.GetInt32("PlatzIDVon"), reader.GetInt32("PlatzIDNach")));
            }
            return retval;
        }

        /// <summary>
        /// Tourbelege des Vertreters mit Liefertermin im Zeitraum
        /// </summary>
        public static List<int> GetTourbelege(string _Vertreter, DateTime _DatumVon, DateTime _DatumBis)
        {
            var retval = new List<int>();
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // BETWEEN includes both dates. Sorting by BelID sets the order in which
            // RechnungenErstellen creates invoices.
            cmd.CommandText = @"SELECT b.BelID FROM KHKVKBelege b
                    JOIN KHKVKBelegarten ba ON ba.Kennzeichen=b.Belegkennzeichen
                WHERE b.VKVertreter=@Vertreter AND b.Liefertermin BETWEEN @DatumVon AND @DatumBis AND b.Mandant=@Mandant AND ba.USER_TourStatus > 0
                ORDER BY b.BelID";
            cmd.AppendInParameter("Vertreter", typeof(string), _Vertreter);
            cmd.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon.Date);
            cmd.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis.Date);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read()) retval.Add(reader.GetInt32("BelID"));
            }
            return retval;
        }

        /// <summary>
        /// Kopf und Artikelpositionen eines VK-Belegs
        /// </summary>
        public static List<Tuple<string, int, string, decimal, decimal>> GetBelegPositionen(int _BelID)
        {
            var retval = new List<Tuple<string, int, string, decimal, decimal>>();
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            // Header fields repeat on each line row, so callers take recipient and address number
            // from the first tuple. Lines without an article number are left out, and an unknown
            // BelID gives an empty list.
            cmd.CommandText = @"SELECT b.A0Empfaenger, b.A0AdressNr, p.Artikelnummer, p.Menge, p.Einzelpreis
                FROM KHKVKBelege b JOIN KHKVKBelegePositionen p ON p.BelID=b.BelID AND p.Mandant=b.Mandant
                WHERE b.BelID=@BelID AND b.Mandant=@Mandant AND p.Artikelnummer IS NOT NULL";
            cmd.AppendInParameter("BelID", typeof(int), _BelID);
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    retval.Add(Tuple.Create(reader.GetString("A0Empfaenger"), reader.GetInt32("A0AdressNr"), reader.GetString("Artikelnummer"), reader.GetDecimal("Menge"), reader.GetDecimal("Einzelpreis")));
            }
            return retval;
        }
    }
}
