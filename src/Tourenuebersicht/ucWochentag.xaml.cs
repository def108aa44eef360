/*
 * Code-behind for one day column of the weekly tour planner: a list box of vmToureintrag entries
 * whose DataContext is a vmWochentag. Its handlers start drags, delete, sort, geocode, copy, cut
 * and paste entries, and open dialogs for details, customer colour, fill-sheet capture and
 * printing. Removal paths decrement and paste paths increment the per-object counters in
 * AppCore.VMTourenuebersicht.dctObjektBesuche, so those counts follow the list contents. Clipboard
 * data uses a custom format tagged with the employee; pasting under a different employee first
 * moves the entries onto a Sondertour obtained from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using zenlera.Vending.Fuellzettel.Views;
using zenlera.Vending.Tourenuebersicht.Views;

namespace zenlera.Vending.Tourenuebersicht
{
  /// <summary>
  /// Interaction logic for ucWochentag.xaml
  /// </summary>
  public partial class ucWochentag : UserControl
  {
    #region constructor
    public ucWochentag()
    {
      InitializeComponent();
    }
    #endregion

    #region properties
    /// <summary>
    /// Set when the left button goes down over the list and reset after a drag attempt; while it is
    /// null, mouse moves are ignored.
    /// </summary>
    private Point? startDragPosition = null;
    #endregion

    #region methods
    #region custom
    private void lstToureneintraege_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Uses the same coordinate space (GetPosition(null)) as the move handler, so the two points
      // can be subtracted.
      if (sender is ListBox)
        startDragPosition = e.GetPosition(null);
    }

    private void lstToureneintraege_PreviewMouseMove(object sender, MouseEventArgs e)
    {
      if (startDragPosition == null)
        return;

      Vector diff = startDragPosition.Value - e.GetPosition(null);

      // A drag starts only while the button is still held and the pointer has moved past the
      // system drag threshold on either axis, so small jitter during a click or selection does not
      // start one.
      if (e.LeftButton == MouseButtonState.Pressed &&
          (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
           Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
      {
        ListBox listBox = sender as ListBox;
        if (listBox == null)
          return;

        vmWochentag wochentag = listBox.DataContext as vmWochentag;
        if (wochentag == null)
          return;

        // The selection is copied into a list so that the drag payload does not depend on
        // SelectedItems changing during the drag.
        List<vmToureintrag> selectedToureintraege = new List<vmToureintrag>();
        foreach (vmToureintrag t in listBox.SelectedItems)
          selectedToureintraege.Add(t);

        if (selectedToureintraege.Count == 0)
          return;

        // The format string is the key under which a drop target must look up the payload; the
        // payload carries the source day together with the dragged entries.
        DataObject dataObject = new DataObject("zenlera.Vending.Tourenuebersicht.vmToureintrag", new DragDataToureintrag(wochentag, selectedToureintraege));

        // The drag starts only when the press landed inside a ListBoxItem (for example, not on
        // empty list space); otherwise the pending drag is dropped.
        ListBoxItem item = FindAncestor<ListBoxItem>((DependencyObject)e.OriginalSource);
        if (item == null)
        {
          startDragPosition = null;
          return;
        }

        // DoDragDrop blocks until the drop finishes or is cancelled, so the reset below runs after
        // the whole operation.
        DragDrop.DoDragDrop(item, dataObject, DragDropEffects.Copy | DragDropEffects.Move);

        startDragPosition = null;
      }
    }

    /// <summary>
    /// Walks up the visual tree, beginning with the element itself, and returns the first element
    /// of type T, or null when the root is passed.
    /// </summary>
    private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
    {
      do
      {
        if (current is T)
        {
          return (T)current;
        }
        current = VisualTreeHelper.GetParent(current);
      }
      while (current != null);
      return null;
    }

    /// <summary>
    /// Deletes the selected entries after a Yes/No prompt that defaults to No, and lowers the visit
    /// count of each removed entry's object when that object has a counter.
    /// </summary>
    private void mniEntfernen_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      ListBox view = sender as ListBox;
      if (view == null)
        return;

      vmWochentag wochentag = view.DataContext as vmWochentag;
      if (wochentag == null)
        return;

      try
      {
        // The selection is copied first, because removing items from Toureintraege changes
        // SelectedItems while it would be iterated.
        List<vmToureintrag> selectedToureintraege = new List<vmToureintrag>();
        foreach (vmToureintrag t in view.SelectedItems)
          selectedToureintraege.Add(t);

        if (selectedToureintraege.Count == 0)
          return;

        if (MessageBox.Show(selectedToureintraege.Count == 1 ? "Soll der gewählte Toureintrag wirklich gelöscht werden?" : $"Sollen die gewählten {selectedToureintraege.Count} Toureinträge gelöscht werden?",
                            selectedToureintraege.Count == 1 ? "Toureintrag löschen?" : "Toureinträge löschen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
          return;

        foreach (vmToureintrag vmToureintrag in selectedToureintraege)
        {
          wochentag.Toureintraege.Remove(vmToureintrag);
          if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(vmToureintrag.Objektnummer))
            AppCore.VMTourenuebersicht.dctObjektBesuche[vmToureintrag.Objektnummer].AnzahlBesuche--;
        }
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    /// <summary>
    /// Depth-first search: each child is tested and then searched recursively before the next
    /// sibling is tried; returns the first match or null.
    /// </summary>
    public static childItem FindVisualChild<childItem>(DependencyObject obj)
       where childItem : DependencyObject
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
      {
        DependencyObject child = VisualTreeHelper.GetChild(obj, i);
        if (child != null && child is childItem) return (childItem)child;

        childItem childOfChild = FindVisualChild<childItem>(child);
        if (childOfChild != null) return childOfChild;
      }

      return null;
    }

    /// <summary>
    /// Sorts only the selected entries among the positions they already occupy, and leaves all
    /// other entries in place.
    /// </summary>
    private void mniSortieren_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        if (e.Parameter == null)
          return;

        ListBox view = sender as ListBox;
        if (view == null)
          return;

        vmWochentag wochentag = view.DataContext as vmWochentag;
        if (wochentag == null)
          return;

        List<vmToureintrag> selectedToureintraege = new List<vmToureintrag>();
        List<int> required_indices = new List<int>();

        foreach (vmToureintrag t in view.SelectedItems)
        {
          selectedToureintraege.Add(t);
          // Records each selected entry's current position before anything is removed.
          required_indices.Add(wochentag.Toureintraege.IndexOf(t));
        }

        if (selectedToureintraege.Count == 0)
          return;

        foreach (vmToureintrag vmToureintrag in selectedToureintraege)
          wochentag.Toureintraege.Remove(vmToureintrag);

        // Example: selected entries at positions 5, 1 and 3 with Objektnummer "30", "10" and "20".
        // The indices sort to 1, 3, 5 and the entries to "10", "20", "30", which are then inserted
        // at 1, 3 and 5 respectively.
        required_indices.Sort((i1, i2) => i1.CompareTo(i2));

        switch (e.Parameter.ToString())
        {
          case "Objektnummer":
            // Objektnummer is a string, so the comparison is textual and "10" sorts before "9".
            selectedToureintraege.Sort((i1, i2) => i1.Objektnummer.CompareTo(i2.Objektnummer));
            break;
          case "KundeMatchcode":
            selectedToureintraege.Sort((i1, i2) => i1.KundeMatchcode.CompareTo(i2.KundeMatchcode));
            break;
          // For any other parameter nothing is sorted, and the entries go back in selection order.
          default: break;
        }

        // Inserting at ascending indices keeps each index valid, because every earlier slot has
        // already been refilled by the time a later index is used.
        for (int i = 0; i < selectedToureintraege.Count; i++)
          wochentag.Toureintraege.Insert(required_indices[i], selectedToureintraege[i]);
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    /// <summary>
    /// Runs a geocoding lookup for each selected entry, using the address text "street,place" built
    /// from the object's delivery fields.
    /// </summary>
    private void mniGeocode_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        ListBox view = sender as ListBox;
        if (view == null)
          return;

        vmWochentag wochentag = view.DataContext as vmWochentag;
        if (wochentag == null)
          return;

        List<vmToureintrag> selectedToureintraege = new List<vmToureintrag>();
        List<int> required_indices = new List<int>();

        foreach (vmToureintrag t in view.SelectedItems)
        {
          selectedToureintraege.Add(t);
          required_indices.Add(wochentag.Toureintraege.IndexOf(t));
        }

        if (selectedToureintraege.Count == 0)
          return;

        foreach (vmToureintrag vmToureintrag in selectedToureintraege)
        {
          Geocoder geocoder = new Geocoder();
          geocoder.GetCoordinates(vmToureintrag.ObjektLieferstrasse + "," + vmToureintrag.ObjektLieferort);
        }

      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    /// <summary>
    /// Opens the day info dialog modally, owned by the enclosing window; nothing happens if the
    /// control is not inside a Window.
    /// </summary>
    private void btnWochentagDatum_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        Window parent = WPFHelper.FindParent<Window>(this);
        if (parent == null)
          return;

        vmWochentag wochentag = lstToureneintraege.DataContext as vmWochentag;
        if (wochentag == null)
          return;

        vWochentagInfo vWochentagInfo = new vWochentagInfo();
        vWochentagInfo.ShowDialog(parent, wochentag);
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    private void mniCopy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      ListBox lv = sender as ListBox;
      if (lv == null)
      {
        e.CanExecute = false;
      }
      else
        e.CanExecute = lv.SelectedItems.Count > 0;
    }

    private void mniCopy_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      ListBox lv = sender as ListBox;
      if (lv == null)
        return;

      try
      {
        // The current employee is stored with the entries, so that a later paste can tell whether
        // they came from another employee's plan.
        Clipboard.SetData("zenlera.Wochentourenplanung.Toureintraege",
                          new ClipboardDataToureintraege(AppCore.VMTourenuebersicht.Mitarbeiter,
                                                         lv.SelectedItems<vmToureintrag>()));
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    /// <summary>
    /// Cut: builds the clipboard payload from the selection, removes those entries and lowers their
    /// visit counts, and then places the payload on the clipboard.
    /// </summary>
    private void mniCut_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      ListBox lv = sender as ListBox;
      if (lv == null)
        return;

      vmWochentag wochentag = lv.DataContext as vmWochentag;
      if (wochentag == null)
        return;

      try
      {
        // A separate list is taken, so the removal loop below does not iterate the live selection.
        List<vmToureintrag> lstToureintraege = lv.SelectedItems<vmToureintrag>();

        ClipboardDataToureintraege cp = new ClipboardDataToureintraege(AppCore.VMTourenuebersicht.Mitarbeiter, lstToureintraege);

        foreach (vmToureintrag vmToureintrag in lstToureintraege)
        {
          wochentag.Toureintraege.Remove(vmToureintrag);
          if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(vmToureintrag.Objektnummer))
            AppCore.VMTourenuebersicht.dctObjektBesuche[vmToureintrag.Objektnummer].AnzahlBesuche--;
        }

        Clipboard.SetData("zenlera.Wochentourenplanung.Toureintraege", cp);
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    private void mniCut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      ListBox lv = sender as ListBox;
      if (lv == null)
      {
        e.CanExecute = false;
      }
      else
        e.CanExecute = lv.SelectedItems.Count > 0;
    }

    /// <summary>
    /// Pastes the clipboard entries directly in front of a target entry. The target is the selected
    /// item when the command was raised on the list itself, or the item's own entry when it was
    /// raised on a ListBoxItem; without a target, nothing is pasted.
    /// </summary>
    private void mniPaste_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      if (!Clipboard.ContainsData("zenlera.Wochentourenplanung.Toureintraege"))
        return;

      try
      {
        ClipboardDataToureintraege data = Clipboard.GetData("zenlera.Wochentourenplanung.Toureintraege") as ClipboardDataToureintraege;
        if (data == null)
          return;

        ListBox lv = sender as ListBox;
        if (lv == null)
          return;

        vmWochentag wochentag = lv.DataContext as vmWochentag;
        if (wochentag == null)
          return;

        if (e.OriginalSource == null)
          return;

        vmToureintrag toureintrag = null;
        if (e.OriginalSource is ListBox)
          toureintrag = lv.SelectedItem as vmToureintrag;
        else if (e.OriginalSource is ListBoxItem)
          toureintrag = ((ListBoxItem)e.OriginalSource).DataContext as vmToureintrag;

        if (toureintrag == null)
          return;

        // For entries from another employee, the Sondertour is ensured first; if that fails, an
        // error is shown and the whole paste is cancelled.
        if (data.Mitarbeiter != AppCore.VMTourenuebersicht.Mitarbeiter)
        {
          try
          {
            String SondertourID = AppCore.DBLayer.EnsureSondertourExists(AppCore.VMTourenuebersicht.Mitarbeiter);

            foreach (vmToureintrag t in data.Toureintraege)
              t.Tour = SondertourID;
          }
          catch (Exception ex)
          {
            ExMessageBox.Show(ex, $"Anlegen Sondertour", $"Beim Anlegen der Sondertour für Mitarbeiter \"{AppCore.VMTourenuebersicht.Mitarbeiter}\" ist ein Fehler aufgetreten.");
            return;
          }
        }

        for (int i = data.Toureintraege.Count - 1; i >= 0; i--)
        {
          // Each pasted entry is a new vmToureintrag built from the clipboard entry for this day's
          // date.
          vmToureintrag neuerToureintrag = new vmToureintrag(data.Toureintraege[i], wochentag.Datum, true);

          // The target's index is looked up again on each pass, because every insertion pushes the
          // target one place further down.
          wochentag.Toureintraege.Insert(wochentag.Toureintraege.IndexOf(toureintrag), neuerToureintrag);

          // The visit counter is raised for a known object, or created with a count of 1 for an
          // object seen for the first time.
          if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(neuerToureintrag.Objektnummer))
            AppCore.VMTourenuebersicht.dctObjektBesuche[neuerToureintrag.Objektnummer].AnzahlBesuche++;
          else
            AppCore.VMTourenuebersicht.dctObjektBesuche.Add(neuerToureintrag.Objektnummer, new ViewModels.vmObjektBesuche(neuerToureintrag.Objektnummer, 1));
        }
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    private void mniPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = Clipboard.ContainsData("zenlera.Wochentourenplanung.Toureintraege");
    }

    /// <summary>
    /// Appends the clipboard entries to the end of the day, and skips any object that the day
    /// already contains.
    /// </summary>
    private void mniListBoxPaste_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      if (!Clipboard.ContainsData("zenlera.Wochentourenplanung.Toureintraege"))
        return;

      try
      {
        ClipboardDataToureintraege data = Clipboard.GetData("zenlera.Wochentourenplanung.Toureintraege") as ClipboardDataToureintraege;
        if (data == null)
          return;

        ListBox lv = sender as ListBox;
        if (lv == null)
          return;

        vmWochentag wochentag = lv.DataContext as vmWochentag;
        if (wochentag == null)
          return;

        if (e.OriginalSource == null)
          return;

        if (data.Mitarbeiter != AppCore.VMTourenuebersicht.Mitarbeiter)
        {
          try
          {
            string SondertourID = AppCore.DBLayer.EnsureSondertourExists(AppCore.VMTourenuebersicht.Mitarbeiter);

            foreach (vmToureintrag t in data.Toureintraege)
              t.Tour = SondertourID;
          }
          catch (Exception ex)
          {
            ExMessageBox.Show(ex, $"Anlegen Sondertour", $"Beim Anlegen der Sondertour für Mitarbeiter \"{AppCore.VMTourenuebersicht.Mitarbeiter}\" ist ein Fehler aufgetreten");
            return;
          }
        }

        bool found = false;
        foreach (vmToureintrag t in data.Toureintraege)
        {
          var newVmToureintrag = new vmToureintrag(t, wochentag.Datum, true);

          // The check runs against the live list, so an object that appears twice in the clipboard
          // is added once and its second copy is skipped.
          if (wochentag.Toureintraege.Any(x => x.Objektnummer == newVmToureintrag.Objektnummer))
          {
            found = true;
            continue;
          }

          wochentag.Toureintraege.Add(newVmToureintrag);

          if (AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey(newVmToureintrag.Objektnummer))
            AppCore.VMTourenuebersicht.dctObjektBesuche[newVmToureintrag.Objektnummer].AnzahlBesuche++;
          else
            AppCore.VMTourenuebersicht.dctObjektBesuche.Add(newVmToureintrag.Objektnummer, new ViewModels.vmObjektBesuche(newVmToureintrag.Objektnummer, 1));
        }

        // A single notice is shown after the loop, however many entries were skipped.
        if (found)
          MessageBox.Show($"Die Auflistung enthält Automaten, die bereits in der Tagestour enthalten sind. Diese wurden übersprungen.", "Automaten übersprungen", MessageBoxButton.OK, MessageBoxImage.Information);
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    private void mniListBoxPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = Clipboard.ContainsData("zenlera.Wochentourenplanung.Toureintraege");
    }

    /// <summary>
    /// Opens the visit details dialog for the first selected entry only, owned by the main planning
    /// window.
    /// </summary>
    private void mniDetails_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      ListBox lv = sender as ListBox;
      if (lv == null)
        return;

      vmWochentag wochentag = lv.DataContext as vmWochentag;
      if (wochentag == null)
        return;

      var toureintraege = lv.SelectedItems<vmToureintrag>();

      if (toureintraege == null || toureintraege.Count < 1)
        return;

      try
      {
        vBesuchsdetails vBesuchsdetails = new vBesuchsdetails();
        vBesuchsdetails.ShowDialog(AppCore.VWochentourenplanung, toureintraege[0]);
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    private void mniDetails_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      ListBox lv = sender as ListBox;
      // Early returns leave CanExecute at its default of false.
      if (lv == null)
        return;

      vmWochentag wochentag = lv.DataContext as vmWochentag;
      if (wochentag == null)
        return;

      var toureintraege = lv.SelectedItems<vmToureintrag>();

      e.CanExecute = toureintraege != null && toureintraege.Count > 0;
    }

    /// <summary>
    /// Prints the fill sheets for this single day. This requires the control to sit inside the
    /// weekly planning window, whose save handler it calls.
    /// </summary>
    private void btnTagestourDrucken_Click(object sender, RoutedEventArgs e)
    {
      var parent = WPFHelper.FindParent<Views.vWochentourenplanung>(this);
      if (parent == null)
        return;

      vmWochentag wochentag = lstToureneintraege.DataContext as vmWochentag;
      if (wochentag == null)
        return;

      try
      {
        // speichern, damit Prozeduren für Tagestour durch die DB ausgeführt werden können
        if (!String.IsNullOrEmpty(AppCore.VMTourenuebersicht.Mitarbeiter))
          parent.mniSave_Executed(null, null);

        var v = new zenlera.Vending.Fuellzettel.Views.vFuellzetteldruck();
        // The date range is this day only, for the current employee. The tour filter is null (no
        // restriction) when the tour is blank or the "--- Alle ---" entry; otherwise it is that
        // one tour.
        v.ShowDialog(wochentag.Datum, wochentag.Datum, new String[] { AppCore.VMTourenuebersicht.Mitarbeiter }, String.IsNullOrWhiteSpace(AppCore.VMTourenuebersicht.Tour) || AppCore.VMTourenuebersicht.Tour == "--- Alle ---" ? null : new String[] { AppCore.VMTourenuebersicht.Tour });
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    /// <summary>
    /// Lets the user choose a customer colour, seeded from the first selected entry's customer id,
    /// matchcode and current colour.
    /// </summary>
    private void mniFarbeAendern_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      Window parent = WPFHelper.FindParent<Window>(this);
      if (parent == null)
        return;

      ListBox lv = sender as ListBox;
      if (lv == null)
        return;

      vmWochentag wochentag = lv.DataContext as vmWochentag;
      if (wochentag == null)
        return;

      var toureintraege = lv.SelectedItems<vmToureintrag>();

      if (toureintraege == null || toureintraege.Count < 1)
        return;

      try
      {
        var view = new vKundeFarbe();
        view.ShowDialog(parent, toureintraege[0].KundeId, toureintraege[0].KundeMatchcode, toureintraege[0].KundeFarbe.ToString());

        // When no colour comes back from the dialog, the entry's colour is reset to white; only
        // the first selected entry is updated here.
        toureintraege[0].KundeFarbe = view.SelectedColor.HasValue ? new SolidColorBrush(view.SelectedColor.Value) : new SolidColorBrush(Colors.White);
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex, $"Übernahme Kundenfarbe", $"Die Kundenfarbe konnte nicht übernommen werden");
      }
    }

    /// <summary>
    /// Double-clicking an item opens its visit details. An enclosing Window is required, but the
    /// dialog's owner is the main planning window.
    /// </summary>
    private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      Window parent = WPFHelper.FindParent<Window>(this);
      if (parent == null)
        return;

      ListBoxItem lbi = sender as ListBoxItem;
      if (lbi == null)
        return;

      vmToureintrag toureintrag = lbi.DataContext as vmToureintrag;
      if (toureintrag == null)
        return;

      try
      {
        vBesuchsdetails vBesuchsdetails = new vBesuchsdetails();
        vBesuchsdetails.ShowDialog(AppCore.VWochentourenplanung, toureintrag);
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    /// <summary>
    /// Opens fill-sheet capture for the first selected entry, which must have a non-blank
    /// Objektnummer.
    /// </summary>
    private void mniErfassung_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      Window parent = WPFHelper.FindParent<Window>(this);
      if (parent == null)
        return;

      ListBox lv = sender as ListBox;
      if (lv == null)
        return;

      vmWochentag wochentag = lv.DataContext as vmWochentag;
      if (wochentag == null)
        return;

      var toureintraege = lv.SelectedItems<vmToureintrag>();

      if (!(toureintraege != null && toureintraege.Count >= 1 && !string.IsNullOrWhiteSpace(toureintraege[0].Objektnummer)))
        return;

      try
      {
        // Loads the most recent fill sheet for the object; if none exists, the user is told and
        // nothing opens.
        var fuellzettel = AppCore.DBLayer.GetLatestFuellzettel(toureintraege[0].Objektnummer);
        if (fuellzettel == null)
        {
          MessageBox.Show("Es wurde für diesen Automaten noch kein Füllzettel angelegt.",
                          "Kein Füllzettel vorhanden",
                          MessageBoxButton.OK,
                          MessageBoxImage.Hand,
                          MessageBoxResult.OK);

          return;
        }

        vFuellzettelErfassung vFuellzettelErfassung = new vFuellzettelErfassung();
        // The capture dialog receives the entry's own date together with the loaded fill sheet.
        vFuellzettelErfassung.ShowDialog(parent, toureintraege[0].Datum, fuellzettel);
      }
      catch (Exception ex)
      {
        ExMessageBox.Show(ex);
      }
    }

    #endregion

    #endregion
  }
}
