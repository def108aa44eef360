/*
 * Lists printers and their paper trays, holds the printer, tray, report and on/off choice for each
 * printable document, and runs a print job over the selected employees and days. Drucker reads
 * installed printers and their trays through System.Drawing.Printing, and two static
 * pseudo-entries carry no trays. Druckbeleg exposes one document's choices to the view and clears
 * the tray whenever the printer is assigned. FuellzettelDrucken.Print goes employee by employee
 * and day by day, first calling FuellzettelErstellen.Create, then loading the day's tour entries
 * and printing the enabled documents in a fixed order. PrintJobUpdated is raised before each
 * document, and Cancel sets a flag that Print checks between documents.
 */
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.ViewModels;
using Sagede.Helper;
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace zenlera.Vending.Fuellzettel.Models
{
    public class Drucker
    {
        /// <summary>
        /// Pseudo-entries hold only a placeholder name and an empty tray list, so they can sit in a
        /// printer selection next to real printers.
        /// </summary>
        public static readonly Drucker Standarddrucker = new Drucker("<Standarddrucker>", false);

        public static readonly Drucker AusDruckerkonfig = new Drucker("<Aus Druckerkonfiguration ermitteln>", false);

        /// <summary>
        /// Builds one Drucker per installed printer, and each one queries its trays at once. The
        /// two pseudo-entries are not added here.
        /// </summary>
        public static List<Drucker> GetDruckerListe()
        {
            List<Drucker> l = new List<Drucker>();

            foreach (string sPrinter in PrinterSettings.InstalledPrinters)
                l.Add(new Drucker(sPrinter));

            return l;
        }

        public List<Schacht> Schaechte { get; private set; }
        public string Name { get; private set; }
        public Drucker(string _Name) : this(_Name, true) { }

        // Pseudo-Einträge sind keine Drucker: ihre Schächte werden nicht abgefragt
        private Drucker(string _Name, bool _MitSchaechten)
        {
            this.Name = _Name;
            this.Schaechte = new List<Schacht>();
            if (!_MitSchaechten) return;

            // Setting PrinterName makes PaperSources report the trays of that printer instead of
            // the default printer.
            PrinterSettings ps = new PrinterSettings() { PrinterName = _Name };
            foreach(PaperSource ps2 in ps.PaperSources)
            {
                Schaechte.Add(new Schacht(ps2));
            }
        }

        /// <summary>
        /// Equality uses the name only, so two separately built Drucker objects for the same
        /// printer match even though each has its own tray list.
        /// </summary>
        public override bool Equals(object obj)
        {
            var drucker = obj as Drucker;
            return drucker != null &&
                   Name == drucker.Name;
        }

        /// <summary>
        /// Hashes only Name, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 269061789;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            return hashCode;
        }
    }

    public class Schacht
    {
        public PaperSourceKind Typ { get; private set; }
        public string Name { get; private set; }
        public Schacht(PaperSource _PaperSource)
        {
            this.Typ = _PaperSource.Kind;
            this.Name = _PaperSource.SourceName;
        }
    }

    public class Druckbeleg : vmBase
    {
        private Drucker drucker = null;
        private Schacht schacht = null;
        private string beleg = null;
        private bool isEnabled = true;

        public Druckbeleg(){}
        public Druckbeleg(string _Belegdruck) { this.Beleg = _Belegdruck; }
        public Druckbeleg(Drucker _Drucker, string _Belegdruck = null) 
        {
            this.Drucker = _Drucker;
            this.Beleg = _Belegdruck; 
        }

        public Drucker Drucker 
        { 
            get => drucker; 
            set
            {
                // Every assignment clears the tray, even when the same printer is assigned again,
                // because a tray belongs to one printer. The two notifications let bound tray
                // selections refresh.
                this.SetProperty(ref drucker, value);
                this.schacht = null;
                NotifyPropertyChanged(nameof(Schacht));
                NotifyPropertyChanged(nameof(Schaechte));
            } 
        }

        public Schacht Schacht { get => schacht; set => this.SetProperty(ref schacht, value); }

        public string Beleg { get => beleg; set => this.SetProperty(ref beleg, value); }

        public bool IsEnabled { get => isEnabled; set => this.SetProperty(ref isEnabled, value); }

        /// <summary>
        /// Null while no printer is set, otherwise the printer's own tray list.
        /// </summary>
        public List<Schacht> Schaechte => this.Drucker?.Schaechte;
    }

    public class FuellzettelDrucken
    {
        public delegate void PrintJobUpdatedEventHandler(object sender, PrintJobUpdateEventArgs e);
        public event PrintJobUpdatedEventHandler PrintJobUpdated;
        public FuellzettelDrucken() { }

        /// <summary>
        /// Print reads this flag between documents, and only Cancel writes it.
        /// </summary>
        private bool isCanceled = false;
        public FuellzettelDrucken(Mandant _Mandant)
        {
            // AppCore.Mandant is static, so this assignment affects every user of AppCore, not
            // just this instance.
            AppCore.Mandant = _Mandant;
        }

        public void Print(vmFuellzetteldruck _ViewModel)
        {
            LLReportPrinterFuellzettel rp = new LLReportPrinterFuellzettel();

            foreach (zenlera.Vending.Core.vmSelectableViewModel mitarbeiter in _ViewModel.SelectedMitarbeiter)
            {
                // Both DatumVon and DatumBis must have values. The loop runs day by day over the
                // inclusive range of their date parts, so the 3rd to the 5th gives three passes
                // for each employee.
                for (DateTime datum = _ViewModel.DatumVon.Value.Date; datum <= _ViewModel.DatumBis.Value.Date; datum = datum.AddDays(1))
                {
                    Models.FuellzettelErstellen f = new Models.FuellzettelErstellen();
                    // Runs for every employee and day before the entries are loaded, even when no
                    // document is enabled.
                    f.Create(mitarbeiter.Key, datum);

                    // Füllzettel generieren
                    string[] touren = _ViewModel.SelectedTouren.Select(x => x.Key).ToArray();
                    List<TagestourEintrag> fuellzettel = AppCore.DBLayerFZ.GetTagestourenEintraege(datum, mitarbeiter.Key, touren, _ViewModel.Sortierung);

                    // A null or empty result skips the day with no printing and no progress event.
                    if (fuellzettel == null || fuellzettel.Count == 0)
                        continue;

                    // Gives the distinct tours in the order they first appear, so entries for
                    // tours A, B, A give A, B. Only the cover sheet gets this list, and the other
                    // day documents get the selected tours.
                    string[] distinctTouren = fuellzettel.GroupBy(x => x.Tour).Select(x => x.Key).ToArray();

                    // Tagesübersicht
                    if (_ViewModel.DruckTagesuebersicht.IsEnabled)
                    {
                        this.UpdatePrintJob("Tagesübersicht", mitarbeiter.Content, datum);
                        rp.PrintTagesuebersicht(_ViewModel.DruckTagesuebersicht, new Tuple<string, string>(mitarbeiter.Key, mitarbeiter.Content), datum, false, touren);
                    }

                    // A document that has started always finishes. Once it is done, a cancellation
                    // ends Print entirely and skips all remaining days and employees.
                    if (this.isCanceled) return;

                    // Deckblatt
                    if (_ViewModel.DruckDeckblatt.IsEnabled)
                    {
                        this.UpdatePrintJob("Deckblatt", mitarbeiter.Content, datum);
                        rp.PrintDeckblatt(_ViewModel.DruckDeckblatt, mitarbeiter.Key, datum, distinctTouren, false);
                    }

                    if (this.isCanceled) return;

                    // Ladevorschlagsliste
                    if (_ViewModel.DruckLadevorschlagsliste.IsEnabled)
                    {
                        this.UpdatePrintJob("Ladevorschlagsliste", mitarbeiter.Content, datum);
                        rp.PrintLadevorschlagsliste(_ViewModel.DruckLadevorschlagsliste, new Tuple<string, string>(mitarbeiter.Key, mitarbeiter.Content), datum, false, touren, _ViewModel.VmFilterLadevorschlagsliste);
                    }

                    if (this.isCanceled) return;

                    // Rücknahmezettel
                    if (_ViewModel.DruckRuecknahmezettel.IsEnabled)
                    {
                        this.UpdatePrintJob("Rücknahmezettel", mitarbeiter.Content, datum);
                        rp.PrintRuecknahmezettel(_ViewModel.DruckRuecknahmezettel, mitarbeiter.Key, false);
                    }

                    if(this.isCanceled) return;


                    // The per-entry documents come after the day documents and follow the sort
                    // order the query returned.
                    foreach (TagestourEintrag fz in fuellzettel)
                    {
                        // Füllzettel
                        if (_ViewModel.DruckFuellzettel.IsEnabled)
                        {
                            this.UpdatePrintJob("Füllzettel", mitarbeiter.Content, datum, fz.FuellzettelID);
                            rp.PrintFuellzettel(_ViewModel.DruckFuellzettel, fz, _ViewModel.Hinweistext, _ViewModel.Periode, datum, false);
                        }

                        if (this.isCanceled) return;

                        // Kontrollzettel
                        if (_ViewModel.DruckKontrollzettel.IsEnabled)
                        {
                            this.UpdatePrintJob("Kontrollzettel", mitarbeiter.Content, datum, fz.FuellzettelID);
                            rp.PrintKontrollzettel(_ViewModel.DruckKontrollzettel, fz, fz.Objektnummer, false);
                        }

                        if (this.isCanceled) return;

                        // WriteFuellzettelID runs only when at least one per-entry document is
                        // enabled, and only if no cancellation came after either one.
                        if (_ViewModel.DruckFuellzettel.IsEnabled || _ViewModel.DruckKontrollzettel.IsEnabled)
                            fz.WriteFuellzettelID();
                    }
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the thread that prints, and does nothing when there are no
        /// subscribers. FuellzettelID is passed only for per-entry documents.
        /// </summary>
        private void UpdatePrintJob(string _CurrentJob, string _Mitarbeiter, DateTime _Datum, int? _FuellzettelID = null)
        {
            if (this.PrintJobUpdated != null)
                this.PrintJobUpdated(this, new PrintJobUpdateEventArgs(_CurrentJob, _Mitarbeiter, _Datum, _FuellzettelID));
        }

        public void Cancel()
        {
            this.isCanceled = true;
        }
    }

    public class PrintJobUpdateEventArgs
    {
        public string CurrentJob { get; }
        public string Mitarbeiter { get; }
        public DateTime Datum { get; }
        public int? FuellzettelID { get; }

        public PrintJobUpdateEventArgs(string _CurrentJob, string _Mitarbeiter, DateTime _Datum, int? _FuellzettelID)
        {
            CurrentJob = _CurrentJob;
            Mitarbeiter = _Mitarbeiter;
            Datum = _Datum;
            FuellzettelID = _FuellzettelID;
        }
    }
}
