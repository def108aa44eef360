/*
 * Data of the List & Label reports of the tour planning (IAuswertungen). Each method fills one
 * table, named like the report, from the add-in's tables; a blank "from"/"to" value leaves that
 * bound open, and Aktiv -1 selects active, 0 inactive and any other value all machines.
 */
using System;
using System.Data;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;

namespace zenlera.Vending.Tourenuebersicht
{
    public partial class DBLayer
    {
        /// <summary>
        /// Runs _Command through a GenericRowSetAdapter on the client's main device and adds the
        /// rows to _DataSet as the table _Tabelle, passing _FirstRowOnly on to
        /// AddGenericRowSetAsTable. Handing in an existing DataSet lets one report carry several
        /// tables, as GetAuswertungObjektstammblatt does when it adds "Fuellartikel" to the
        /// "Objektstammblatt" set. The command must already hold its full text and every parameter.
        /// </summary>
        private DataSet FillAuswertung(IGenericCommand _Command, string _Tabelle, bool _FirstRowOnly, DataSet _DataSet = null)
        {
            // Without a DataSet from the caller, each call starts a fresh one that holds only this
            // table.
            if (_DataSet == null) _DataSet = new DataSet();
            GenericRowSet rowset = new GenericRowSet();
            GenericRowSetAdapter adapter = new GenericRowSetAdapter(Mandant.MainDevice);
            adapter.SelectCommand = _Command;
            adapter.Fill(rowset);
            _DataSet.AddGenericRowSetAsTable(rowset, _Tabelle, _FirstRowOnly);
            return _DataSet;
        }

        /// <summary>
        /// Hängt "AND _Spalte >= @Von" / "AND _Spalte <= @Bis" für gefüllte Grenzen an
        /// </summary>
        private string Bereich(IGenericCommand _Command, string _Spalte, string _Name, string _Von, string _Bis)
        {
            // The filter starts with " AND", so callers append it after a WHERE condition that
            // already exists. Parameter names are _Name plus "Von" or "Bis", so each _Name may be
            // used only once per command. Whitespace-only bounds count as blank. Example: _Spalte
            // "o.Kto", _Name "Kunde" and only _Bis "20000" give " AND o.Kto <= @KundeBis" and one
            // string parameter; two blank bounds give "" and no parameter. _Spalte goes into the
            // SQL text and the bounds go in only as parameters, so the comparison is on strings.
            string where = "";
            if (!string.IsNullOrWhiteSpace(_Von))
            {
                where += $" AND {_Spalte} >= @{_Name}Von";
                _Command.AppendInParameter(_Name + "Von", typeof(string), _Von);
            }
            if (!string.IsNullOrWhiteSpace(_Bis))
            {
                where += $" AND {_Spalte} <= @{_Name}Bis";
                _Command.AppendInParameter(_Name + "Bis", typeof(string), _Bis);
            }
            return where;
        }

        /// <summary>
        /// Maps the three-way flag onto a column: -1 gives " AND col=-1", 0 gives " AND col=0", and
        /// any other value, e.g. 1, adds nothing and lets every row through. It adds no parameter,
        /// so it needs no command.
        /// </summary>
        private static string AktivFilter(string _Spalte, int _Aktiv)
        {
            return _Aktiv == -1 ? $" AND {_Spalte}=-1" : _Aktiv == 0 ? $" AND {_Spalte}=0" : "";
        }

        /// <summary>
        /// Shared column list for the object reports. It relies on the alias o, which the caller's
        /// FROM or JOIN sets, and on og, k and a from ObjektJoins. The leading and trailing spaces
        /// keep the concatenated SQL valid.
        /// </summary>
        private const string ObjektSpalten = "o.Objektnummer, o.Objektkennung, o.Bezeichnung, o.Standort, o.Objektgruppe, og.Bezeichnung AS ObjektgruppeBezeichnung, o.Aktiv, " +
            "k.Kto, k.Matchcode AS KundeMatchcode, a.Adresse, a.Name1, a.Name2, a.LieferStrasse, a.LieferPLZ, a.LieferOrt, a.LieferLand ";
        /// <summary>
        /// The group is LEFT JOINed, so objects without a group stay in. The account and address
        /// joins are inner, so an object without a matching account or address drops out. The
        /// address is the object's own Adresse, or the account's when the object has none.
        /// </summary>
        private const string ObjektJoins = "\tLEFT JOIN netSMObjekteGruppen og ON og.Objektgruppe=o.Objektgruppe " +
            "\tJOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant " +
            "\tJOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant ";

        /// <summary>
        /// Combines the object, customer and group ranges with the active filter. The ranges append
        /// their parameters to _Command, so this must be called with the very command that later
        /// gets its CommandText and is filled. The returned text is then spliced in after the base
        /// WHERE.
        /// </summary>
        private string ObjektFilter(IGenericCommand _Command, string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, int _Aktiv)
        {
            return Bereich(_Command, "o.Objektnummer", "Objekt", _ObjektVon, _ObjektBis) + Bereich(_Command, "o.Kto", "Kunde", _KundeVon, _KundeBis)
                + Bereich(_Command, "o.Objektgruppe", "Gruppe", _GruppeVon, _GruppeBis) + AktivFilter("o.Aktiv", _Aktiv);
        }

        /// <summary>
        /// Rows are fill-sheet entries in which money was withdrawn or counted. Each is joined to
        /// the day tour with the same tour, date and object to get the period, so entries without
        /// such a day tour are left out. Both period bounds are inclusive: 3 to 5 keeps periods 3,
        /// 4 and 5.
        /// </summary>
        public DataSet GetAuswertungBargeldentnahmen(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, int _PeriodeVon, int _PeriodeBis, int _Aktiv, bool _FirstRowOnly)
        {
            // The command is created with empty text because ObjektFilter must add its parameters
            // before the final SQL, which embeds the filter, can be written.
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            string where = ObjektFilter(cmd, _ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv);
            cmd.CommandText = "SELECT " + ObjektSpalten + ", tt.Periode, fe.FuellzettelID, fe.Datum, fe.Tour, fe.GeldEntnommen, fe.SummeEntnahme, fe.GeldGezaehlt, fe.SummeKontrolle, " +
                "fe.AnzahlJeton01, fe.AnzahlJeton02, fe.Jeton01Wert, fe.Jeton02Wert, fe.Wechselgeld, fe.Testgeld, fe.Pfandgeld " +
                "FROM netObjektTourenplanungFuellzettelErfassung fe " +
                "\tJOIN netObjektTourenplanungFuellzettel f ON f.FuellzettelID=fe.FuellzettelID " +
                "\tJOIN netSMObjekte o ON o.Objektnummer=f.Objektnummer AND o.Mandant=f.Mandant " + ObjektJoins +
                "\tJOIN netObjektTourenplanungTagesTouren tt ON tt.Tour=fe.Tour AND tt.Datum=fe.Datum AND tt.Objektnummer=f.Objektnummer AND tt.Mandant=f.Mandant " +
                "WHERE o.Mandant=@Mandant AND tt.Periode BETWEEN @PeriodeVon AND @PeriodeBis AND (fe.GeldEntnommen IS NOT NULL OR fe.GeldGezaehlt IS NOT NULL)" + where +
                " ORDER BY o.Objektnummer, tt.Periode, fe.Datum";
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            cmd.AppendInParameter("PeriodeVon", typeof(int), _PeriodeVon);
            cmd.AppendInParameter("PeriodeBis", typeof(int), _PeriodeBis);
            return FillAuswertung(cmd, "Bargeldentnahmen", _FirstRowOnly);
        }

        /// <summary>
        /// One row per object matching the filters, ordered by object number, with fill-rhythm and
        /// billing columns added to the shared object columns.
        /// </summary>
        public DataSet GetAuswertungObjektliste(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, int _Aktiv, bool _FirstRowOnly)
        {
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            string where = ObjektFilter(cmd, _ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv);
            cmd.CommandText = "SELECT " + ObjektSpalten + ", o.Artikelnummer, o.AbrechnungUeber, o.Befueller, o.FuellrhythmusAlleWochen, o.FuellrhythmusJeTage " +
                "FROM netSMObjekte o " + ObjektJoins + "WHERE o.Mandant=@Mandant" + where + " ORDER BY o.Objektnummer";
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            return FillAuswertung(cmd, "Objektliste", _FirstRowOnly);
        }

        /// <summary>
        /// Fills "Objektstammblatt" with every object column. With _MitFuellartikel it then adds a
        /// "Fuellartikel" table to the same DataSet, filtered by the same criteria so that the
        /// article rows belong to the listed objects.
        /// </summary>
        public DataSet GetAuswertungObjektstammblatt(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, bool _MitFuellartikel, int _Aktiv, bool _FirstRowOnly)
        {
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            string where = ObjektFilter(cmd, _ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv);
            cmd.CommandText = "SELECT o.*, og.Bezeichnung AS ObjektgruppeBezeichnung, k.Matchcode AS KundeMatchcode, a.Name1, a.Name2, a.LieferStrasse, a.LieferPLZ, a.LieferOrt, a.LieferLand FROM netSMObjekte o " + ObjektJoins + "WHERE o.Mandant=@Mandant" + where + " ORDER BY o.Objektnummer";
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            DataSet ds = FillAuswertung(cmd, "Objektstammblatt", _FirstRowOnly);
            if (!_MitFuellartikel) return ds;

            // A new command is needed because ObjektFilter appends parameters under fixed names
            // such as ObjektVon, and those names already exist on the first command.
            cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            where = ObjektFilter(cmd, _ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv);
            // Anwahlen joins all selections of an article: FOR XML PATH('') concatenates ", " +
            // Anwahl for each row, and STUFF drops the first two characters. Selections "3" and
            // "7" thus become ", 3, 7" and then "3, 7". The article join is LEFT, so filling
            // articles missing from KHKArtikel still appear, with a null Bezeichnung1.
            cmd.CommandText = "SELECT fa.Objektnummer, fa.Artikelnummer, art.Bezeichnung1, fa.Basis, fa.VorschlagMenge, " +
                "(SELECT STUFF((SELECT ', ' + an.Anwahl FROM netSMObjekteFuellartikelAnwahl an WHERE an.Objektnummer=fa.Objektnummer AND an.Artikelnummer=fa.Artikelnummer AND an.Mandant=fa.Mandant FOR XML PATH('')), 1, 2, '')) AS Anwahlen " +
                "FROM netSMObjekteFuellartikel fa " +
                "\tJOIN netSMObjekte o ON o.Objektnummer=fa.Objektnummer AND o.Mandant=fa.Mandant " +
                "\tLEFT JOIN KHKArtikel art ON art.Artikelnummer=fa.Artikelnummer AND art.Mandant=fa.Mandant " +
                "WHERE fa.Mandant=@Mandant" + where + " ORDER BY fa.Objektnummer, fa.Artikelnummer";
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            return FillAuswertung(cmd, "Fuellartikel", _FirstRowOnly, ds);
        }

        /// <summary>
        /// The tour-group bounds are compared against t.Tour as strings. The employee filter is an
        /// exact match and is skipped when blank. FillTagesTouren supplies the day-tour query
        /// itself.
        /// </summary>
        public DataSet GetAuswertungTourenuebersicht(DateTime _DatumVon, DateTime _DatumBis, string _TourGruppeVon, string _TourGruppeBis, string _Mitarbeiter, bool _FirstRowOnly)
        {
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            string where = Bereich(cmd, "t.Tour", "Tour", _TourGruppeVon, _TourGruppeBis);
            if (!string.IsNullOrWhiteSpace(_Mitarbeiter))
            {
                where += " AND t.MitarbeiterNummer=@Mitarbeiter";
                cmd.AppendInParameter("Mitarbeiter", typeof(string), _Mitarbeiter);
            }
            return FillTagesTouren(cmd, where, _DatumVon, _DatumBis, "Tourenuebersicht", _FirstRowOnly);
        }

        /// <summary>
        /// Base query for the day-tour reports; it ends with a space so the caller can append its
        /// WHERE. The employee join is LEFT, so tours without an employee stay in, while the tour,
        /// object, account and address joins are inner.
        /// </summary>
        private const string TagesTourenSelect = "SELECT tt.Datum, tt.Tour, t.Bezeichnung AS TourBezeichnung, t.MitarbeiterNummer, m.Matchcode AS MitarbeiterMatchcode, tt.Reihenfolge, tt.USER_Info, tt.Kasse, tt.Checkliste, " +
            "o.Objektnummer, o.Objektkennung, o.Bezeichnung, o.Standort, k.Kto, k.Matchcode AS KundeMatchcode, a.Name1, a.LieferStrasse, a.LieferPLZ, a.LieferOrt " +
            "FROM netObjektTourenplanungTagesTouren tt " +
            "\tJOIN netTour t ON t.Tour=tt.Tour AND t.Mandant=tt.Mandant " +
            "\tLEFT JOIN KHKMitarbeiter m ON m.Nummer=t.MitarbeiterNummer AND m.Mandant=t.Mandant " +
            "\tJOIN netSMObjekte o ON o.Objektnummer=tt.Objektnummer AND o.Mandant=tt.Mandant " +
            "\tJOIN KHKKontokorrent k ON k.Kto=o.Kto AND k.Mandant=o.Mandant " +
            "\tJOIN KHKAdressen a ON a.Adresse=ISNULL(o.Adresse, k.Adresse) AND a.Mandant=o.Mandant ";

        /// <summary>
        /// Toureinträge der Tage _DatumVon bis _DatumBis, die _Where (mit seinen schon angehängten Parametern) erfüllen
        /// </summary>
        private DataSet FillTagesTouren(IGenericCommand _Command, string _Where, DateTime _DatumVon, DateTime _DatumBis, string _Tabelle, bool _FirstRowOnly)
        {
            // The date test is half-open: tt.Datum runs from the start of _DatumVon up to, but not
            // including, the day after _DatumBis, so entries at any time on the last day count. A
            // range from day D to day E therefore covers everything before E+1 at 00:00. Rows are
            // grouped by employee, then by date, tour and position.
            _Command.CommandText = TagesTourenSelect + "WHERE tt.Mandant=@Mandant AND tt.Datum >= @DatumVon AND tt.Datum < DATEADD(DAY, 1, @DatumBis)" + _Where +
                " ORDER BY t.MitarbeiterNummer, tt.Datum, tt.Tour, tt.Reihenfolge";
            // _Command may already carry the parameters added for _Where, so their names must
            // differ from Mandant, DatumVon and DatumBis. .Date strips any time of day from both
            // bounds.
            _Command.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            _Command.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon.Date);
            _Command.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis.Date);
            return FillAuswertung(_Command, _Tabelle, _FirstRowOnly);
        }

        /// <summary>
        /// Toureinträge von _DatumVon bis _DatumBis (der Aufrufer rechnet die ISO-Wochen um) je Mitarbeiter
        /// </summary>
        public DataSet GetAuswertungWochenuebersicht(DateTime _DatumVon, DateTime _DatumBis, string _MitarbeiterVon, string _MitarbeiterBis, bool _FirstRowOnly)
        {
            // The employee range applies to t.MitarbeiterNummer; the tour query and the date
            // handling are shared with the tour overview.
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            string where = Bereich(cmd, "t.MitarbeiterNummer", "Mitarbeiter", _MitarbeiterVon, _MitarbeiterBis);
            return FillTagesTouren(cmd, where, _DatumVon, _DatumBis, "Wochenuebersicht", _FirstRowOnly);
        }

        /// <summary>
        /// Sales document positions tied to an object through p.USER_Objektnummer; positions
        /// without a matching object drop out. The customer columns here describe the document's
        /// recipient A0Empfaenger, not the object's own account.
        /// </summary>
        private const string UmsatzSelect = "SELECT o.Objektnummer, o.Objektkennung, o.Bezeichnung, o.Standort, k.Kto, k.Matchcode AS KundeMatchcode, b.BelID, b.Belegkennzeichen, b.Belegdatum, b.Periode, " +
            "p.Artikelnummer, p.Bezeichnung1, p.Menge, p.Einzelpreis, p.GesamtpreisInternBrutto, p.GesamtpreisInternNetto " +
            "FROM KHKVKBelegePositionen p " +
            "\tJOIN KHKVKBelege b ON b.BelID=p.BelID AND b.Mandant=p.Mandant " +
            "\tJOIN netSMObjekte o ON o.Objektnummer=p.USER_Objektnummer AND o.Mandant=p.Mandant " +
            "\tJOIN KHKKontokorrent k ON k.Kto=b.A0Empfaenger AND k.Mandant=b.Mandant ";

        /// <summary>
        /// Filters by the object, by the object's own account (o.Kto) and group, and by document
        /// period, inclusive at both ends.
        /// </summary>
        public DataSet GetAuswertungUmsatzauswertung(string _ObjektVon, string _ObjektBis, string _KundeVon, string _KundeBis, string _GruppeVon, string _GruppeBis, int _PeriodeVon, int _PeriodeBis, int _Aktiv, bool _FirstRowOnly)
        {
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            string where = ObjektFilter(cmd, _ObjektVon, _ObjektBis, _KundeVon, _KundeBis, _GruppeVon, _GruppeBis, _Aktiv);
            cmd.CommandText = UmsatzSelect + "WHERE p.Mandant=@Mandant AND b.Periode BETWEEN @PeriodeVon AND @PeriodeBis" + where + " ORDER BY o.Objektnummer, b.Belegdatum";
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            cmd.AppendInParameter("PeriodeVon", typeof(int), _PeriodeVon);
            cmd.AppendInParameter("PeriodeBis", typeof(int), _PeriodeBis);
            return FillAuswertung(cmd, "Umsatzauswertung", _FirstRowOnly);
        }

        /// <summary>
        /// _Erfuellt: -1 nur erledigte, 0 nur offene Belege, sonst alle
        /// </summary>
        public DataSet GetAuswertungUmsatzAutomat(DateTime _DatumVon, DateTime _DatumBis, string _KundeVon, string _KundeBis, int _Erfuellt, bool _FirstRowOnly)
        {
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            // Here the customer range applies to k.Kto, the document recipient. AktivFilter is
            // reused on b.Erledigt, which yields the -1/0/other rule of the summary.
            string where = Bereich(cmd, "k.Kto", "Kunde", _KundeVon, _KundeBis) + AktivFilter("b.Erledigt", _Erfuellt);
            cmd.CommandText = UmsatzSelect + "WHERE p.Mandant=@Mandant AND b.Belegdatum >= @DatumVon AND b.Belegdatum < DATEADD(DAY, 1, @DatumBis)" + where + " ORDER BY o.Objektnummer, b.Belegdatum";
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            cmd.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon.Date);
            cmd.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis.Date);
            return FillAuswertung(cmd, "UmsatzAutomat", _FirstRowOnly);
        }

        public DataSet GetAuswertungUmsatzVendon(DateTime _DatumVon, DateTime _DatumBis, bool _FirstRowOnly)
        {
            IGenericCommand cmd = Mandant.MainDevice.GenericConnection.CreateCommand(GenericCommandType.Sql, "");
            // Covers only objects whose Besonderheit is exactly 'Vendon Import', over the same
            // half-open date range as the other date reports; no other filter applies.
            cmd.CommandText = UmsatzSelect + "WHERE p.Mandant=@Mandant AND o.Besonderheit='Vendon Import' AND b.Belegdatum >= @DatumVon AND b.Belegdatum < DATEADD(DAY, 1, @DatumBis) ORDER BY o.Objektnummer, b.Belegdatum";
            cmd.AppendInParameter("Mandant", typeof(short), Mandant.Id);
            cmd.AppendInParameter("DatumVon", typeof(DateTime), _DatumVon.Date);
            cmd.AppendInParameter("DatumBis", typeof(DateTime), _DatumBis.Date);
            return FillAuswertung(cmd, "UmsatzVendon", _FirstRowOnly);
        }
    }
}
