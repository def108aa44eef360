/*
 * Reads and writes contract termination data, the contract change history and text templates
 * filled from contract fields, all through commands created on AppCore.Mandant. GetKuendigungDaten
 * and GetKuendigungsgrundList supply the data a termination starts from. VertragKuendigen then
 * writes the termination in one transaction, appends a history entry through WriteVertragHistorie
 * and, if a setting allows, sets an end date on billing rows. FillVertragTemplate turns each
 * placeholder of a template into a column of the contract, its account or its address, and
 * substitutes the values line by line.
 */
using System;
using System.Collections.Generic;
using zenlera.Vending.Core;
using zenlera.Vending.Vertragsverwaltung;
using zenlera.Vending.Vertragsverwaltung.Models;
using zenlera.Vending.Vertragsverwaltung.ViewModels;
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.DBLayers
{
    public class Vertrag
    {
        /// <summary>
        /// Returns null when no contract has this number, or when its account row is missing,
        /// because the inner join then drops the row. The OUTER APPLY takes the latest DatumBis
        /// from the billing history as AbgerechnetZum. A contract that was never billed still
        /// yields a row, with AbgerechnetZum null.
        /// </summary>
        public vmVertragKuendigen GetKuendigungDaten(int _VertragID)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"SELECT v.Kto, v.VertragslaufzeitVon, v.VerlaengernUm, v.VerlaengernUmErste, v.Kuendigungsfrist, k.Matchcode, tmp.AbgerechnetZum
FROM netVereinbarungen v
    JOIN KHKKontokorrent k ON k.Kto=v.Kto AND k.Mandant=v.Mandant
    OUTER APPLY (
		SELECT TOP(1) vav.DatumBis AS AbgerechnetZum
		FROM netVereinbarungenAbrechnungVerlauf vav
			JOIN netVereinbarungenAbrechnung va ON va.ID=vav.VertragAbrechnungID
		WHERE vav.VertragID=v.Vertragsnummer
		ORDER BY vav.DatumBis DESC
	) tmp
WHERE v.Vertragsnummer=@VertragID";
            cmd.AppendInParameter("VertragID", typeof(int), _VertragID);
            using (IGenericReader rdr = cmd.ExecuteReader())
            {
                if (rdr.Read()) return new vmVertragKuendigen(_VertragID, rdr);
            }
            return null;
        }

        /// <summary>
        /// Lists the current Mandant's groups whose type is the user-defined group with property
        /// 'Kündigungsgrund', sorted by Bezeichnung. Returns an empty list, not null, when there
        /// are none.
        /// </summary>
        public List<Kuendigungsgrund> GetKuendigungsgrundList()
        {
            List<Kuendigungsgrund> result = new List<Kuendigungsgrund>();
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = @"SELECT g.Gruppe, g.Bezeichnung
FROM KHKGruppen g
	JOIN USysUserdefinedGroups ug ON ug.ID=g.Typ AND ug.Property='Kündigungsgrund'
WHERE g.Mandant=@Mandant
ORDER BY g.Bezeichnung";
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader rdr = cmd.ExecuteReader())
            {
                while (rdr.Read()) result.Add(new Kuendigungsgrund(rdr));
            }
            return result;
        }

        public bool VertragKuendigen(vmVertragKuendigen _VmVertragKuendigen)
        {
            try
            {
                // Every statement up to the commit, the history insert included, runs inside this
                // transaction. Any exception rolls back the contract update, shows the error and
                // returns false.
                AppCore.Mandant.BeginTransaction();
                IGenericCommand cmd = AppCore.Mandant.CreateCommand();
                cmd.CommandText = @"UPDATE netVereinbarungen SET Kuendigungsdatum=@Kuendigungsdatum, KuendigungZum=@KuendigungZum, BestaetKuendigungstermin=@BestaetKuendigungstermin,
Kuendigungsgrund=@Kuendigungsgrund, VertragslaufzeitBis=@VertragslaufzeitBis, AktVereinbarungsende=@AktVereinbarungsende, Kuendigungsweg=@Kuendigungsweg,
KuendigungAnsprechpartner=@KuendigungAnsprechpartner, KuendigungZusatzinfo=@KuendigungZusatzinfo
WHERE Vertragsnummer=@VertragID";
                cmd.AppendInParameter("Kuendigungsdatum", typeof(DateTime), _VmVertragKuendigen.Kuendigungsdatum);
                cmd.AppendInParameter("KuendigungZum", typeof(DateTime), _VmVertragKuendigen.GekuendigtZum);
                cmd.AppendInParameter("BestaetKuendigungstermin", typeof(DateTime), _VmVertragKuendigen.BestaetigterKuendigungstermin);
                cmd.AppendInParameter("Kuendigungsgrund", typeof(string), _VmVertragKuendigen.Kuendigungsgrund?.Key);
                // The confirmed termination date goes into three columns:
                // BestaetKuendigungstermin, VertragslaufzeitBis and AktVereinbarungsende.
                cmd.AppendInParameter("VertragslaufzeitBis", typeof(DateTime), _VmVertragKuendigen.BestaetigterKuendigungstermin);
                cmd.AppendInParameter("AktVereinbarungsende", typeof(DateTime), _VmVertragKuendigen.BestaetigterKuendigungstermin);
                cmd.AppendInParameter("Kuendigungsweg", typeof(string), _VmVertragKuendigen.Kuendigungsweg);
                cmd.AppendInParameter("KuendigungAnsprechpartner", typeof(string), _VmVertragKuendigen.Ansprechpartner);
                cmd.AppendInParameter("KuendigungZusatzinfo", typeof(string), _VmVertragKuendigen.Zusatzinfo);
                cmd.AppendInParameter("VertragID", typeof(int), _VmVertragKuendigen.VertragID);
                cmd.ExecuteNonQuery();

                //Vertragsänderungsverlauf
                List<string> aenderung = new List<string>();
                // Value throws on a null date. That exception reaches the catch, which rolls back
                // the update already executed.
                aenderung.Add("Vertragsende: " + _VmVertragKuendigen.BestaetigterKuendigungstermin.Value.ToShortDateString());
                aenderung.Add("Kündigungsdatum: " + _VmVertragKuendigen.Kuendigungsdatum.Value.ToShortDateString());
                aenderung.Add("Kündigung zum: " + _VmVertragKuendigen.GekuendigtZum.Value.ToShortDateString());
                aenderung.Add("Bestät. Kündigungstermin: " + _VmVertragKuendigen.BestaetigterKuendigungstermin.Value.ToShortDateString());
                aenderung.Add("Kündigungsgrund: " + _VmVertragKuendigen.Kuendigungsgrund?.Bezeichnung);
                aenderung.Add("Kündigungsweg: " + _VmVertragKuendigen.Kuendigungsweg);
                aenderung.Add("Kündigung Ansprechpartner: " + _VmVertragKuendigen.Ansprechpartner);
                aenderung.Add("Kündigung Zusatzinfo: " + _VmVertragKuendigen.Zusatzinfo);
                WriteVertragHistorie(_VmVertragKuendigen.VertragID, VertragAenderungTyp.Kuendigung, aenderung, null, false);

                // Runs only when the setting exists and converts to true. A missing setting gives
                // null, which fails the == true test.
                if (AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Vertrag", "KuendigungGueltigBisSetzen")?.ToBool() == true)
                {
                    cmd = AppCore.Mandant.CreateCommand();
                    // Sets GueltigBis to the confirmed termination date on every billing row
                    // reached through the contract's articles.
                    cmd.CommandText = @"UPDATE vab SET GueltigBis=@GueltigBis
FROM netVereinbarungenAbrechnung vab
	JOIN netVereinbarungenArtikel va ON va.ID=vab.VertragArtikelID
WHERE va.VertragID=@VertragID";
                    cmd.AppendInParameter("GueltigBis", typeof(DateTime), _VmVertragKuendigen.BestaetigterKuendigungstermin);
                    cmd.AppendInParameter("VertragID", typeof(int), _VmVertragKuendigen.VertragID);
                    cmd.ExecuteNonQuery();
                }

                AppCore.Mandant.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                AppCore.Mandant.RollbackTransaction();
                ExMessageBox.Show(ex, null, null);
                return false;
            }
        }

        public void SetKuendigungErstelltAm(int? _VertragID)
        {
            // Null and 0 both mean no contract and return without touching the database. GETDATE()
            // stamps the database server's time.
            if (_VertragID.GetValueOrDefault(0) == 0) return;
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "UPDATE netVereinbarungen SET Kuendigungsbst=GETDATE() WHERE Vertragsnummer=@Vertragsnummer";
            cmd.AppendInParameter("Vertragsnummer", typeof(int), _VertragID);
            cmd.ExecuteNonQuery();
        }

        public void WriteVertragHistorie(int _VertragID, VertragAenderungTyp _Typ, string _Aenderung, string _Memo, bool _ProvRelevant, int? _BelPosID)
        {
            WriteVertragHistorie(_VertragID, _Typ, new string[] { _Aenderung }, _Memo, _ProvRelevant, _BelPosID);
        }
        /// <summary>
        /// The lines are joined with Environment.NewLine and trimmed as a whole, so empty entries
        /// at the ends vanish but inner ones stay. For example, {"A", "B", ""} is stored as A,
        /// newline, B. A null collection stores null text.
        /// </summary>
        public void WriteVertragHistorie(int _VertragID, VertragAenderungTyp _Typ, IEnumerable<string> _Aenderungen, string _Memo = null, bool _ProvRelevant = false, int? _BelPosID = null)
        {
            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "INSERT INTO netVereinbarungenHistorie (Vertragsnummer, Benutzer, Typ, Text, Memo, ProvRel, BelPosID) VALUES (@VertragID, @Benutzer, @Typ, @Text, @Memo, @ProvRel, @BelPosID)";
            cmd.AppendInParameter("VertragID", typeof(int), _VertragID);
            cmd.AppendInParameter("Benutzer", typeof(string), AppCore.Mandant.Benutzer.Name);
            cmd.AppendInParameter("Typ", typeof(int), (int)_Typ);
            cmd.AppendInParameter("Text", typeof(string), _Aenderungen == null ? null : string.Join(System.Environment.NewLine, _Aenderungen).Trim());
            cmd.AppendInParameter("Memo", typeof(string), _Memo);
            cmd.AppendInParameter("ProvRel", typeof(bool), _ProvRelevant);
            cmd.AppendInParameter("BelPosID", typeof(int), _BelPosID);
            cmd.ExecuteNonQuery();
        }

        public string FillVertragTemplate(int _VertragID, string _Template, bool _LeerenBlockEntfernen)
        {
            // Null, empty or whitespace templates come back unchanged. Each placeholder name
            // becomes a column expression in the SELECT, so it has to name a column of
            // netVereinbarungen, KHKKontokorrent or KHKAdressen.
            if (string.IsNullOrWhiteSpace(_Template)) return _Template;
            List<string> phList = Service.getEmailTemplatePlaceholderList(_Template);
            Dictionary<string, string> werte = new Dictionary<string, string>();
            // Each placeholder starts as empty text, so if the contract is not found every
            // placeholder ends up blank.
            phList.ForEach(x => werte[x] = "");

            if (phList.Count > 0)
            {
                IGenericCommand cmd = AppCore.Mandant.CreateCommand();
                cmd.CommandText = "SELECT " + string.Join(", ", phList) + @"
FROM netVereinbarungen
    JOIN KHKKontokorrent ON KHKKontokorrent.Kto=netVereinbarungen.Kto AND KHKKontokorrent.Mandant=netVereinbarungen.Mandant
    JOIN KHKAdressen ON KHKAdressen.Adresse=KHKKontokorrent.Adresse AND KHKAdressen.Mandant=KHKKontokorrent.Mandant
WHERE netVereinbarungen.Vertragsnummer=@VertragID";
                cmd.AppendInParameter("VertragID", typeof(int), _VertragID);
                using (IGenericReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.Read())
                    {
                        // Columns come back in SELECT order, so column i belongs to phList[i].
                        // DBNull becomes empty text, dates use the short date format, and other
                        // values use ToString().
                        for (int i = 0; i < rdr.FieldCount; i++)
                        {
                            object wert = rdr.GetValue(i);
                            werte[phList[i]] = wert == null || wert is DBNull ? "" : wert is DateTime datum ? datum.ToShortDateString() : wert.ToString();
                        }
                    }
                }
            }

            List<string> zeilen = new List<string>();
            // Splitting on '\n' leaves any '\r' at the end of each line, and joining with '\n'
            // restores the original line breaks.
            foreach (string zeile in _Template.Split('\n'))
            {
                List<string> zeilePH = Service.getEmailTemplatePlaceholderList(zeile);
                // When _LeerenBlockEntfernen is set, a line is dropped if it has placeholders and
                // all of them are empty. Lines without placeholders always stay. For example,
                // "Fax: {Fax}" with an empty Fax is removed, while "{Tel} {Fax}" with Tel filled
                // is kept.
                if (_LeerenBlockEntfernen && zeilePH.Count > 0 && zeilePH.TrueForAll(x => werte[x] == "")) continue;
                string text = zeile;
                zeilePH.ForEach(x => text = text.Replace("{" + x + "}", werte[x]));
                zeilen.Add(text);
            }
            return string.Join("\n", zeilen);
        }
    }
}
