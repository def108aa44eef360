/*
 * Holds one weekday of a worker's route as an observable list of stop entries, and serves as the
 * drop target for the ListBox that shows them. SetTourDatum sets the date and reloads the entries
 * from AppCore.DBLayer. DragOver then decides which drags are offered a move or copy effect, and
 * Drop adds machines, moves or copies entries between days, or reorders them within the same day.
 * Every drop that creates a new entry raises the visit count for its machine number in the shared
 * AppCore.VMTourenuebersicht.dctObjektBesuche, while a move only reassigns the existing entry.
 * Drop takes the receiving day from the DataContext of the ListBox that got the drop, so it works
 * with that day rather than assuming this instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using zenlera.Vending.Tourenuebersicht.Views;

namespace zenlera.Vending.Tourenuebersicht
{
    public class vmWochentag : INotifyPropertyChanged, GongSolutions.Wpf.DragDrop.IDropTarget
    {
        /// <summary>
        /// Delegate für MessageBoxAction
        /// </summary>
        public delegate vMessageBoxExt.MessageBoxExtResults MessageBoxExtDelegate(string _Title, string _Message);
        /// <summary>
        /// Action, die eine MessageBox mit mehr als zwei Buttons anzeigt
        /// </summary>
        public MessageBoxExtDelegate MessageBoxAction = null;

        /// <summary>
        /// Drop calls this handler when a week template is dropped; if no handler is assigned, such
        /// a drop changes nothing.
        /// </summary>
        public delegate void LoadWochentagVorlageDelegate(vmWochenVorlage _WochenVorlage);
        /// <summary>
        /// Action, die einen Wochentag mit einer Wochenvorlage belädt
        /// </summary>
        public LoadWochentagVorlageDelegate LoadWochentagVorlageAction = null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Wert an den View binden
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string _PropertyName = "")
        {
            // CallerMemberName fills in the calling property's name, so the setters below raise
            // the event without passing a string.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(_PropertyName));
        }

        /// <summary>
        /// Keeps the current time only until SetTourDatum assigns the day; the private setter means
        /// no other code can change the date.
        /// </summary>
        private DateTime datum = DateTime.Now;
        public DateTime Datum
        {
            get { return datum; }
            private set { datum = value; NotifyPropertyChanged(); }
        }

        private SolidColorBrush artColor = Brushes.Black;
        public SolidColorBrush ArtColor
        {
            get { return artColor; }
            set { artColor = value; NotifyPropertyChanged(); }
        }

        private SolidColorBrush specialColor = Brushes.Transparent;
        public SolidColorBrush SpecialColor
        {
            get { return specialColor; }
            set { specialColor = value; NotifyPropertyChanged(); }
        }

        private string art = null;
        public string Art
        {
            get { return art; }
            // Only the exact, case-sensitive value "Arbeitstag" gives a white colour; any other
            // value, including null, gives light coral.
            set { art = value; if (art == "Arbeitstag") ArtColor = Brushes.White; else ArtColor = Brushes.LightCoral; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The private setter keeps the bound view on one collection instance for the object's
        /// lifetime; reloading clears and refills it instead of replacing it.
        /// </summary>
        public ObservableCollection<vmToureintrag> Toureintraege { get; private set; }

        public vmWochentag()
        {
            Toureintraege = new ObservableCollection<vmToureintrag>();
        }

        /// <summary>
        /// Indizes nach der Verschiebung in einer Tour korrigieren
        /// </summary>
        public void UpdateIndizes()
        {
            if (Toureintraege == null) return;
            // Writes each entry's list position into its Index; for example, after the first of
            // three entries is moved to the end, the entries get 0, 1, 2 in their new order. Drop
            // itself does not renumber, so Index matches the list order only after this runs.
            for (int i = 0; i < Toureintraege.Count; i++)
                Toureintraege[i].Index = i;
        }

        public void SetTourDatum(string _Mitarbeiter, DateTime _Datum)
        {
            Datum = _Datum;
            // The list is cleared before loading, so a null result from the database layer leaves
            // the day empty instead of showing the previous date's stops.
            Toureintraege.Clear();
            // Only the Date parts are compared, so any time on today's date highlights the day
            // light green, and every other day gets a transparent colour.
            if (Datum.Date == DateTime.Now.Date) SpecialColor = Brushes.LightGreen; else SpecialColor = Brushes.Transparent;

            List<vmToureintrag> lstToureintraege = AppCore.DBLayer.GetToureintraege(_Mitarbeiter, Datum);
            if (lstToureintraege != null)
            {
                foreach (vmToureintrag ti in lstToureintraege) this.Toureintraege.Add(ti);
            }
        }

        /// <summary>
        /// Wird ausgelöst wenn über einem Item des Drop Targets gezogen wird
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            ListBox targetListBox = dropInfo.VisualTarget as ListBox;
            // A drop is offered in two cases: route entries, a single machine, or a non-empty list
            // whose first element is a machine is held over an existing entry, or anything at all
            // is held over an empty area of a ListBox. A week template can only pass through the
            // second case. In every other case no adorner or effect is set.
            if (dropInfo != null
                && ((dropInfo.Data is vmToureintrag || dropInfo.Data is List<vmToureintrag>
                    || dropInfo.Data is vmObjekt || dropInfo.Data is List<object> && ((List<object>)dropInfo.Data).Count > 0 && ((List<object>)dropInfo.Data)[0] is vmObjekt)
                    && dropInfo.TargetItem is vmToureintrag || targetListBox != null && dropInfo.TargetItem == null))
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                // Holding either Ctrl key selects copy, otherwise move.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) dropInfo.Effects = DragDropEffects.Copy; else dropInfo.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Drag'n'Drop ausführen
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo == null || dropInfo.Data == null) return;
            // The special route for the current worker is ensured on every drop, before the data
            // is inspected, so that new entries without a route can fall back to it.
            string Sondertour = AppCore.DBLayer.EnsureSondertourExists(AppCore.VMTourenuebersicht.Mitarbeiter);

            // The keys are read again at release time, because the Ctrl state may have changed
            // since the last DragOver, and the branches below switch on this value.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) dropInfo.Effects = DragDropEffects.Copy; else dropInfo.Effects = DragDropEffects.Move;
            ListBox TargetListBox = dropInfo.VisualTarget as ListBox;
            if (TargetListBox == null) return;
            // Drops onto anything other than a ListBox bound to a vmWochentag end here without
            // changes.
            vmWochentag TargetTag = TargetListBox.DataContext as vmWochentag;
            if (TargetTag == null) return;

            if (dropInfo.Data is zenlera.Vending.Tourenuebersicht.ViewModels.vmWochenVorlage)
            {
                zenlera.Vending.Tourenuebersicht.ViewModels.vmWochenVorlage WochenVorlage = ((zenlera.Vending.Tourenuebersicht.ViewModels.vmWochenVorlage)dropInfo.Data);
                if (LoadWochentagVorlageAction != null) LoadWochentagVorlageAction(WochenVorlage);
            }
            else if (dropInfo.Data is vmObjekt)
            {
                Dictionary<string, vmToureintrag> dctOnTour = new Dictionary<string, vmToureintrag>();
                // Collects the machine numbers already in the target day's list; if a number occurs
                // twice, only the first entry is kept, so that Add does not throw on the
                // duplicate.
                foreach (vmToureintrag te in TargetTag.Toureintraege) if (!dctOnTour.ContainsKey(te.Objektnummer)) dctOnTour.Add(te.Objektnummer, te);

                // A machine that is already on the day is rejected with a warning, and its visit
                // count stays unchanged.
                if (dctOnTour.ContainsKey(((vmObjekt)dropInfo.Data).Objektnummer))
                {
                    vmObjekt objekt = dropInfo.Data as vmObjekt;
                    MessageBox.Show("Der Automat " + objekt.Objektkennung + " (" + objekt.Bezeichnung + ") ist bereits in der Tagestour enthalten und kann daher nicht mehr hinzugefügt werden. Bitte wählen Sie eine andere Tour aus.",
                        "Automat bereits enthalten", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // Over an empty area the new entry is appended; over an existing entry it is
                    // inserted at the gap the library reports in InsertIndex.
                    if (dropInfo.TargetItem as vmToureintrag == null)
                    {
                        vmToureintrag te = new vmToureintrag((vmObjekt)dropInfo.Data, TargetTag.Datum);
                        // An entry built from a machine that has no route gets the special route
                        // ensured above.
                        if (string.IsNullOrWhiteSpace(te.Tour)) te.Tour = Sondertour;
                        TargetTag.Toureintraege.Add(te);
                        // Counts one more visit for the machine number, or creates its counter at
                        // 1 on the first visit.
                        if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(te.Objektnummer)) AppCore.VMTourenuebersicht.dctObjektBesuche[te.Objektnummer].AnzahlBesuche++;
                        else AppCore.VMTourenuebersicht.dctObjektBesuche.Add(te.Objektnummer, new vmObjektBesuche(te.Objektnummer, 1));
                    }
                    else
                    {
                        vmToureintrag te = new vmToureintrag((vmObjekt)dropInfo.Data, TargetTag.Datum);
                        if (string.IsNullOrWhiteSpace(te.Tour)) te.Tour = Sondertour;
                        TargetTag.Toureintraege.Insert(dropInfo.InsertIndex, te);
                        if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(te.Objektnummer)) AppCore.VMTourenuebersicht.dctObjektBesuche[te.Objektnummer].AnzahlBesuche++;
                        else AppCore.VMTourenuebersicht.dctObjektBesuche.Add(te.Objektnummer, new vmObjektBesuche(te.Objektnummer, 1));
                    }
                }
            }
            else
            {
                //Fall für einen Eintrag aus der Liste, in der alle Objekte angezeigt werden
                List<object> lst = dropInfo.Data as List<object>;
                if (lst != null && lst.Count > 0 && lst[0] is vmObjekt)
                {
                    List<vmObjekt> lstObj = lst.Cast<vmObjekt>().ToList();
                    Dictionary<string, vmToureintrag> dctOnTour = new Dictionary<string, vmToureintrag>();
                    foreach (vmToureintrag te in TargetTag.Toureintraege) if (!dctOnTour.ContainsKey(te.Objektnummer)) dctOnTour.Add(te.Objektnummer, te);

                    bool SkipInfoDisplayed = false;
                    // The loop runs backwards, so that RemoveAt does not shift elements that are
                    // still to be checked. For example, with three objects where the first and the
                    // third are already on the day, index 2 and then index 0 are removed, and one
                    // object remains.
                    for (int i = lstObj.Count - 1; i >= 0; i--)
                    {
                        vmObjekt objekt = lstObj[i];
                        // Set once any object is skipped, so that a single notice can follow after
                        // all inserts.
                        if (dctOnTour.ContainsKey(objekt.Objektnummer)) { lstObj.RemoveAt(i); SkipInfoDisplayed = true; }
                    }

                    if (dropInfo.TargetItem as vmToureintrag == null)
                    {
                        foreach (vmObjekt objekt in lstObj)
                        {
                            vmToureintrag te = new vmToureintrag(objekt, TargetTag.Datum);
                            if (string.IsNullOrWhiteSpace(te.Tour)) te.Tour = Sondertour;
                            TargetTag.Toureintraege.Add(te);
                            if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(te.Objektnummer)) AppCore.VMTourenuebersicht.dctObjektBesuche[te.Objektnummer].AnzahlBesuche++;
                            else AppCore.VMTourenuebersicht.dctObjektBesuche.Add(te.Objektnummer, new vmObjektBesuche(te.Objektnummer, 1));
                        }
                    }
                    else
                    {
                        // All objects are inserted at the same index, from last to first, which
                        // keeps the selection order. For A, B, C at index 2, C goes in first, B
                        // then pushes C along, and A pushes both, giving A, B, C from index 2
                        // onward.
                        for (int i = lstObj.Count - 1; i >= 0; i--)
                        {
                            vmToureintrag te = new vmToureintrag(lstObj[i], TargetTag.Datum);
                            if (string.IsNullOrWhiteSpace(te.Tour)) te.Tour = Sondertour;
                            TargetTag.Toureintraege.Insert(dropInfo.InsertIndex, te);
                            if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(te.Objektnummer)) AppCore.VMTourenuebersicht.dctObjektBesuche[te.Objektnummer].AnzahlBesuche++;
                            else AppCore.VMTourenuebersicht.dctObjektBesuche.Add(te.Objektnummer, new vmObjektBesuche(te.Objektnummer, 1));
                        }
                    }
                    if (SkipInfoDisplayed) MessageBox.Show("Die Auflistung enthält Automaten, die bereits in der Tagestour enthalten sind. Diese wurden übersprungen.", "Automaten übersprungen", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    // Any other data must come from another day's ListBox; drags from any other
                    // source end here.
                    ListBox SourceListBox = dropInfo.DragInfo.VisualSource as ListBox;
                    if (SourceListBox == null) return;

                    vmWochentag SourceTag = SourceListBox.DataContext as vmWochentag;
                    if (SourceTag == null) return;

                    if (dropInfo.TargetItem as vmToureintrag == null)
                    {
                        //In leere Liste ziehen

                        switch (dropInfo.Effects)
                        {
                            case DragDropEffects.Move:
                                if (dropInfo.Data is vmToureintrag)
                                {
                                    // A move keeps the same entry object: it only leaves the
                                    // source day and takes the target date, so visit counts are
                                    // not touched.
                                    SourceTag.Toureintraege.Remove((vmToureintrag)dropInfo.Data);
                                    vmToureintrag te = (vmToureintrag)dropInfo.Data;
                                    te.Datum = TargetTag.Datum;
                                    TargetTag.Toureintraege.Add(te);
                                }
                                else if (dropInfo.Data is List<vmToureintrag>)
                                {
                                    List<vmToureintrag> lstToureintraege = new List<vmToureintrag>();
                                    // The dragged items are collected into a separate list before
                                    // any are removed, so that the removal loop works on a fixed
                                    // set.
                                    foreach (vmToureintrag te in dropInfo.DragInfo.SourceItems) lstToureintraege.Add(te);
                                    foreach (vmToureintrag te in lstToureintraege) SourceTag.Toureintraege.Remove(te);
                                    List<vmToureintrag> lstDropData = (List<vmToureintrag>)dropInfo.Data;
                                    // Each dropped entry takes the target date and is appended in
                                    // the order of the drop data.
                                    foreach (vmToureintrag te in lstDropData) { te.Datum = TargetTag.Datum; TargetTag.Toureintraege.Add(te); }
                                }
                                break;
                            case DragDropEffects.Copy:
                                if (dropInfo.Data is vmToureintrag)
                                {
                                    // A copy builds a new entry from the dragged one with the
                                    // target date, and it counts as one more visit of its machine.
                                    vmToureintrag te = new vmToureintrag((vmToureintrag)dropInfo.Data, TargetTag.Datum, false);
                                    TargetTag.Toureintraege.Add(te);
                                    if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(te.Objektnummer)) AppCore.VMTourenuebersicht.dctObjektBesuche[te.Objektnummer].AnzahlBesuche++;
                                    else AppCore.VMTourenuebersicht.dctObjektBesuche.Add(te.Objektnummer, new vmObjektBesuche(te.Objektnummer, 1));
                                }
                                else if (dropInfo.Data is List<vmToureintrag>)
                                {
                                    foreach (vmToureintrag te in (List<vmToureintrag>)dropInfo.Data)
                                    {
                                        vmToureintrag teNeu = new vmToureintrag(te, TargetTag.Datum, false);
                                        teNeu.Datum = TargetTag.Datum;
                                        TargetTag.Toureintraege.Add(teNeu);
                                        if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(teNeu.Objektnummer)) AppCore.VMTourenuebersicht.dctObjektBesuche[teNeu.Objektnummer].AnzahlBesuche++;
                                        else AppCore.VMTourenuebersicht.dctObjektBesuche.Add(teNeu.Objektnummer, new vmObjektBesuche(teNeu.Objektnummer, 1));
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        //In Liste mit vorhandene Einträgen ziehen
                        switch (dropInfo.Effects)
                        {
                            case DragDropEffects.Move:
                                if (dropInfo.Data is vmToureintrag)
                                {
                                    vmToureintrag tiDragged = (vmToureintrag)dropInfo.Data;

                                    int indexModifier = 0;
                                    //wenn das Objekt in der gleichen Liste herumverschoben wird, müssen einige Indizes Korrigiert werden
                                    if (SourceTag == TargetTag && SourceTag.Toureintraege.IndexOf(tiDragged) <= dropInfo.InsertIndex - 1) indexModifier = -1;

                                    SourceTag.Toureintraege.Remove(tiDragged);
                                    tiDragged.Datum = TargetTag.Datum;
                                    // Math.Min caps the index at the list length, so that an
                                    // insert past the end becomes an append.
                                    TargetTag.Toureintraege.Insert(Math.Min(TargetTag.Toureintraege.Count, dropInfo.InsertIndex + indexModifier), tiDragged);
                                }
                                else if (dropInfo.Data is List<vmToureintrag>)
                                {
                                    List<vmToureintrag> lstToureintraege = new List<vmToureintrag>();
                                    int indexModifier = 0;
                                    foreach (vmToureintrag te in dropInfo.DragInfo.SourceItems)
                                    {
                                        lstToureintraege.Add(te);
                                        //wenn das Objekt in der gleichen Liste herumverschoben wird, müssen einige Indizes Korrigiert werden
                                        if (SourceTag == TargetTag && SourceTag.Toureintraege.IndexOf(te) <= dropInfo.InsertIndex - 1) indexModifier--;
                                    }
                                    foreach (vmToureintrag te in lstToureintraege) SourceTag.Toureintraege.Remove(te);
                                    List<vmToureintrag> lstDropData = (List<vmToureintrag>)dropInfo.Data;
                                    // The entries are inserted from last to first at one index, so
                                    // they keep the order they had in the drop data.
                                    for (int i = lstDropData.Count - 1; i >= 0; i--)
                                    {
                                        lstDropData[i].Datum = TargetTag.Datum;
                                        TargetTag.Toureintraege.Insert(Math.Min(TargetTag.Toureintraege.Count, dropInfo.InsertIndex + indexModifier), lstDropData[i]);
                                    }
                                }
                                break;
                            case DragDropEffects.Copy:
                                if (dropInfo.Data is vmToureintrag)
                                {
                                    vmToureintrag tiDragged = new vmToureintrag((vmToureintrag)dropInfo.Data, TargetTag.Datum, false);
                                    // A copy removes nothing from the list, so InsertIndex is used
                                    // without any correction.
                                    TargetTag.Toureintraege.Insert(dropInfo.InsertIndex, tiDragged);
                                    if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(tiDragged.Objektnummer)) AppCore.VMTourenuebersicht.dctObjektBesuche[tiDragged.Objektnummer].AnzahlBesuche++;
                                    else AppCore.VMTourenuebersicht.dctObjektBesuche.Add(tiDragged.Objektnummer, new vmObjektBesuche(tiDragged.Objektnummer, 1));
                                }
                                else if (dropInfo.Data is List<vmToureintrag>)
                                {
                                    List<vmToureintrag> lstDropData = (List<vmToureintrag>)dropInfo.Data;
                                    // The entries are inserted backwards at the same index, so the
                                    // copies appear in the order of the drop data.
                                    for (int i = lstDropData.Count - 1; i >= 0; i--)
                                    {
                                        vmToureintrag tiDragged = new vmToureintrag(lstDropData[i], TargetTag.Datum, false);
                                        TargetTag.Toureintraege.Insert(dropInfo.InsertIndex, tiDragged);
                                        if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(tiDragged.Objektnummer)) AppCore.VMTourenuebersicht.dctObjektBesuche[tiDragged.Objektnummer].AnzahlBesuche++;
                                        else AppCore.VMTourenuebersicht.dctObjektBesuche.Add(tiDragged.Objektnummer, new vmObjektBesuche(tiDragged.Objektnummer, 1));
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }
    }
}
