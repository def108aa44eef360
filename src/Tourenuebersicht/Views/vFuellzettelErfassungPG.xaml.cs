/*
 * An entry window for recording a fill sheet by price group. A fill sheet number is loaded into
 * the view model, its rows are edited in a grid, and OK saves everything through the database
 * layer. The form is then cleared for the next sheet while the window stays open. Keyboard flow:
 * Return in the number box loads the sheet and jumps into the grid, Return on the last grid row
 * moves to the cash field, and Return there moves to OK.
 */
using zenlera.Vending.Tourenuebersicht.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace zenlera.Vending.Tourenuebersicht.Views;

/// <summary>
/// Interaction logic for vFuellzettelErfassungPG.xaml
/// </summary>
public partial class vFuellzettelErfassungPG
{
  #region Properties
  private vmFuellzettelErfassungPG ViewModel { get; } = new(); 
  #endregion Properties

  #region Constructor
  public vFuellzettelErfassungPG()
  {
    InitializeComponent();
    DataContext = ViewModel;
    StyleManager.ApplicationTheme = new VisualStudio2019Theme();
  } 
  #endregion Constructor

  #region Methods
  /// <summary>
  /// The integer is used as a native window handle and set as the owner. The sheet is loaded before
  /// the window shows, so Window_Loaded can decide where focus goes.
  /// </summary>
  public bool? ShowDialog(int _AccessHandleID, int? _FuellzettelID)
  {
    WindowInteropHelper Owner = new(this);
    Owner.Owner = new IntPtr(_AccessHandleID);
    ViewModel.SetFuellzettelID(_FuellzettelID);
    return ShowDialog();
  }
  #endregion Methods

  #region EventListener
  private void txtFuellzettelID_PreviewKeyDown(object sender, KeyEventArgs e)
  {
    switch (e.Key)
    {
      case Key.Return:
        e.Handled = true;
        // SetFuellzettelID has three outcomes. true means the sheet was loaded, false shows a
        // not-found message, and null only puts focus back into the number box.
        bool? SetFuellzettelID = ViewModel.SetFuellzettelID(txtFuellzettelID.Text.ToInt());
        switch (SetFuellzettelID)
        {
          case true:
            // Editing starts in the first row's second column, so Columns[1] needs the grid to
            // have at least two columns.
            if (this.grdErfassungPreisgruppen.Items.Count > 0)
            {
              this.grdErfassungPreisgruppen.SelectedItem = this.grdErfassungPreisgruppen.Items[0];
              this.grdErfassungPreisgruppen.Items.MoveCurrentToFirst();
              this.grdErfassungPreisgruppen.CurrentCellInfo = new(this.grdErfassungPreisgruppen.CurrentItem, this.grdErfassungPreisgruppen.Columns[1]);
              this.grdErfassungPreisgruppen.BeginEdit();
            }
            else
              this.txtFuellzettelID.FocusAndSelect();
            break;
          case false:
            MessageBox.Show("Der angegebene Füllzettel wurde nicht gefunden", "Füllzettel nicht vorhanden", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            this.txtFuellzettelID.FocusAndSelect();
            break;
          case null:
            this.txtFuellzettelID.FocusAndSelect();
            break;
          default:
            break;
        }
        break;
      default:
        break;
    }
  }

  private void grd_FilterOperatorsLoading(object sender, FilterOperatorsLoadingEventArgs e)
  {
    // Both filter conditions default to Contains where the column offers it. Columns without
    // Contains fall back to equality.
    if (e.AvailableOperators.Contains(FilterOperator.Contains))
    {
      e.DefaultOperator1 = FilterOperator.Contains;
      e.DefaultOperator2 = FilterOperator.Contains;
    }
    else
    {
      e.DefaultOperator1 = FilterOperator.IsEqualTo;
      e.DefaultOperator2 = FilterOperator.IsEqualTo;
    }
  }

  private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
  {
    e.Handled = true;
    if (((GridViewRow)e.Source).DataContext is not vmFuellzettelErfassungPGZeile Zeile) return;
    // A double-click only fills an empty return quantity with 0. A value that is already there is
    // never overwritten.
    if (Zeile.MengeZurueck != null) return;
    Zeile.MengeZurueck = 0.0m;
  }

  private void GridViewRow_KeyDown(object sender, KeyEventArgs e)
  {
    switch (e.Key)
    {
      case Key.Return:
        // Return leaves the grid only when the selected row is the last one. On other rows the
        // event stays unhandled, so the grid's own Return handling runs.
        if (this.grdErfassungPreisgruppen.SelectedItem != null && this.grdErfassungPreisgruppen.Items.IndexOf(this.grdErfassungPreisgruppen.SelectedItem) == this.grdErfassungPreisgruppen.Items.Count - 1)
        {
          e.Handled = true;
          this.txtBargeldEntnommen.FocusAndSelect();
        }
        break;
      default:
        break;
    }
  }

  private void txtBargeldEntnommen_PreviewKeyDown(object sender, KeyEventArgs e)
  {
    switch (e.Key)
    {
      case Key.Return:
        e.Handled = true;
        this.btnOK.Focus();
        break;
      default:
        break;
    }
  }

  private void btnOK_Click(object sender, RoutedEventArgs e)
  {
    // After saving, the view model is reset with a null number. This clears the form for the next
    // sheet instead of closing the window.
    AppCore.DBLayer.SaveErfassungPG(ViewModel);
    ViewModel.SetFuellzettelID(null);
    this.txtFuellzettelID.FocusAndSelect();
  }

  private void txtFuellzettelID_GotFocus(object sender, RoutedEventArgs e)  {  txtFuellzettelID.SelectAll();  }
  /// <summary>
  /// Re-raising the notification makes bound controls reread FuellzettelID from the view model
  /// after the user leaves the box.
  /// </summary>
  private void txtFuellzettelID_LostFocus(object sender, RoutedEventArgs e)  {  ViewModel.NotifyPropertyChanged(nameof(ViewModel.FuellzettelID));  }

  private void Window_Loaded(object sender, RoutedEventArgs e)
  {
    // This uses the same focus logic as a successful Return in the number box. A null or
    // non-positive number puts the user in the number box instead.
    if (ViewModel.FuellzettelID == null || ViewModel.FuellzettelID <= 0)
      this.txtFuellzettelID.FocusAndSelect();
    else if (this.grdErfassungPreisgruppen.Items.Count > 0)
    {
      this.grdErfassungPreisgruppen.SelectedItem = this.grdErfassungPreisgruppen.Items[0];
      this.grdErfassungPreisgruppen.Items.MoveCurrentToFirst();
      this.grdErfassungPreisgruppen.CurrentCellInfo = new(this.grdErfassungPreisgruppen.CurrentItem, this.grdErfassungPreisgruppen.Columns[1]);
      this.grdErfassungPreisgruppen.BeginEdit();
    }
    else
      this.txtFuellzettelID.FocusAndSelect();
  }
  #endregion EventListener
}
