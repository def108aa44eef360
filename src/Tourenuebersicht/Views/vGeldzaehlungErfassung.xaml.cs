/*
 * An entry window for a money count at a vending machine. It opens empty, prefilled with a machine
 * number, or loaded from a stored count by ID. The OK handler validates the bound view model and
 * saves it through the database layer. Editing a stored count closes the window after saving; a
 * new entry instead swaps in a fresh view model so the next count can follow at once. F2 searches
 * machines, F3/F4 move the date by a day, F5 saves, Escape cancels, and Return steps through the
 * controls.
 */
using zenlera.Vending.Datensatzsuche.Models;
using zenlera.Vending.Datensatzsuche.Views;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace zenlera.Vending.Tourenuebersicht.Views;

/// <summary>
/// Interaction logic for vGeldzaehlungErfassung.xaml
/// </summary>
public partial class vGeldzaehlungErfassung
{
  #region Properties
  public vmGeldzaehlungErfassung ViewModel { get; private set; } 
  #endregion Properties

  #region Constructor
  public vGeldzaehlungErfassung()
  {
    InitializeComponent();
    this.DataContext = ViewModel = new();
  }  
  #endregion Constructor

  #region Methods
  /// <summary>
  /// Sets the native handle as the window's owner. The other two overloads prepare the view model
  /// and then end here.
  /// </summary>
  public bool? ShowDialog(int _AccessHandleID)
  {
    WindowInteropHelper Owner = new(this);
    Owner.Owner = new IntPtr(_AccessHandleID);
    return ShowDialog();
  }
  public bool? ShowDialog(int _AccessHandleID, int _ID)
  {
    ViewModel.SetGeldzaehlung(AppCore.DBLayer.GetGeldZaehlung(_ID));
    return ShowDialog(_AccessHandleID);
  }
  public bool? ShowDialog(int _AccessHandleID, string _Objektnummer)
  {
    ViewModel.SetObjekt(_Objektnummer);
    return ShowDialog(_AccessHandleID);
  }
  #endregion Methods

  #region EventListener
  private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
  {
    // Both a machine and a filler are required. On failure the matching control gets focus and
    // nothing is saved.
    if (ViewModel.Objekt == null)
    {
      MessageBox.Show("Bitte wählen Sie einen Automaten aus.", "Geldzählung", MessageBoxButton.OK, MessageBoxImage.Exclamation);
      txtAutomat.Focus();
      return;
    }
    if (string.IsNullOrWhiteSpace(ViewModel.Befueller))
    {
      MessageBox.Show("Bitte wählen Sie einen Befüller aus.", "Geldzählung", MessageBoxButton.OK, MessageBoxImage.Exclamation);
      cboBefueller.Focus();
      return;
    }
    try
    {
      AppCore.DBLayer.SaveGeldZaehlungErfassung(ViewModel);
      // With a SourceGeldzaehlung the dialog closes with true. Otherwise the data context is
      // replaced, so a reference to the previous ViewModel held elsewhere no longer reflects the
      // form.
      if (ViewModel.SourceGeldzaehlung != null)
      {
        DialogResult = true;
        Close();
      }
      else
      {
        this.DataContext = ViewModel = new();
        this.dtpDatum.Focus();
      }
    }
    catch (Exception EEE)
    {
      // A save error is shown to the user and leaves the dialog open with the entered values
      // intact.
      ExMessageBox.Show(EEE, null, null);
    }
  }

  private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)  {  DialogResult = false;  }

  private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
  {
    switch (e.Key)
    {
      case Key.F2:
        e.Handled = true;
        btnAutomatSuche_Click(null, null);
        break;
      case Key.F3:
        e.Handled = true;
        // Date shifting is ignored unless the view model reports that the count is neither an
        // update nor closed.
        if (ViewModel.IsNotUpdateAndNotAbgeschlossen) ViewModel.Datum = ViewModel.Datum.AddDays(-1);
        break;
      case Key.F4:
        e.Handled = true;
        if (ViewModel.IsNotUpdateAndNotAbgeschlossen) ViewModel.Datum = ViewModel.Datum.AddDays(1);
        break;
      case Key.F5:
        e.Handled = true;
        btnOK_Click(null, null);
        break;
      case Key.Escape:
        e.Handled = true;
        btnCancel_Click(null, null);
        break;
      default:
        break;
    }
  }

  private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
  {
    if (sender is not TextBox Box) return;
    Box.SelectAll();
  }
  private void DatePicker_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
  {
    if (sender is not DatePicker dtp) return;
    // Focus is forwarded to the picker's inner text box, found by its template part name, so
    // typing replaces the whole date text. This needs the picker's template to be applied.
    DatePickerTextBox dtpBox = ((DatePickerTextBox)dtp.Template.FindName("PART_TextBox", dtp));
    dtpBox.Focus();
    dtpBox.SelectAll();
  }

  private void Control_PreviewKeyDown(object sender, KeyEventArgs e)
  {
    switch (e.Key)
    {
      case Key.Return:
        e.Handled = true;
        if (sender is not Control Control) return;
        // Holding either Shift key reverses the direction, so Return and Shift+Return walk the tab
        // order forward and back.
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
          Control.MoveFocus(new(FocusNavigationDirection.Previous));
        else
          Control.MoveFocus(new(FocusNavigationDirection.Next));
        break;
      default:
        break;
    }
  }

  private void btnAutomatSuche_Click(object sender, System.Windows.RoutedEventArgs e)
  {
    vAutomatensuche Dlg = new();
    // The stored count's customer is passed to the search only when that count has a closing date
    // set; otherwise null is passed.
    vmAutomat AutomatSuche = Dlg.ShowDialog(this, null, null, (ViewModel.SourceGeldzaehlung?.AbgeschlossenAm.IsNullOrNotSet() == false) ? ViewModel.SourceGeldzaehlung.ObjektKunde : null);
    if (AutomatSuche == null) return;
    ViewModel.SetObjekt(AutomatSuche.Objektnummer);
    cboBefueller.Focus();
  }

  private void Control_DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
  {
    switch (e.Key)
    {
      case Key.Return:
        e.Handled = true;
        btnAutomatSuche.Focus();
        break;
      default:
        break;
    }
  }
  #endregion EventListener
}
