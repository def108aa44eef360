/*
 * A modal dialog for choosing a filling article. It binds a fresh view model and lets the user
 * look up an article number. On Add it checks that an article is chosen and, when the view model
 * requires one, a selection value. Only then does it save the view model's properties and close
 * with DialogResult true.
 */
using zenlera.Vending.Datensatzsuche.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zenlera.Vending.Tourenuebersicht.Views;

/// <summary>
/// Interaction logic for vFuellzettelErfassungAddArtikel.xaml
/// </summary>
public partial class vFuellzettelErfassungAddArtikel : Window
{
  /// <summary>
  /// Created once in the constructor. Callers read the chosen values from it after ShowDialog
  /// returns true.
  /// </summary>
  public zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelErfassungAddArtikel VmFuellzettelErfassungAddArtikel { get; private set; }

  public vFuellzettelErfassungAddArtikel(Window _Owner)
  {
    InitializeComponent();
    this.DataContext = VmFuellzettelErfassungAddArtikel = new zenlera.Vending.Tourenuebersicht.ViewModels.vmFuellzettelErfassungAddArtikel();
    this.Owner = _Owner;
  }

  private void btnAdd_Click(object sender, RoutedEventArgs e)
  {
    // Whitespace-only input counts as empty. The dialog stays open and nothing is saved until both
    // checks pass.
    if (string.IsNullOrWhiteSpace(VmFuellzettelErfassungAddArtikel.Artikelnummer))
    {
      MessageBox.Show("Bitte wählen Sie einen Füllartikel aus!", "zenlera Vending", MessageBoxButton.OK, MessageBoxImage.Exclamation);
    }
    else if (VmFuellzettelErfassungAddArtikel.AnwahlPflicht && string.IsNullOrWhiteSpace(VmFuellzettelErfassungAddArtikel.Anwahl))
    {
      MessageBox.Show("Bitte geben Sie eine Anwahl ein!", "zenlera Vending", MessageBoxButton.OK, MessageBoxImage.Exclamation);
    }
    else
    {
      VmFuellzettelErfassungAddArtikel.SaveProperties();
      // Setting DialogResult on a modal window also closes it.
      this.DialogResult = true;
    }
  }
  private void btnCancel_Click(object sender, RoutedEventArgs e)  {  this.DialogResult = false;  }

  private void txtArtikelnummer_LostFocus(object sender, RoutedEventArgs e)  {  }
  private void txtArtikelnummer_PreviewKeyDown(object sender, KeyEventArgs e)  {  }

  private void btnArtikelSuchen_Click(object sender, RoutedEventArgs e)
  {
    // The search dialog opens over this dialog's owner, not over the dialog itself. An empty or
    // whitespace result leaves the current article number unchanged.
    vArtikelsuche dlg = new vArtikelsuche(true, true, "USER_IstObjektFuellartikel=-1");
    string ID = dlg.ShowDialog(this.Owner, null);
    if (string.IsNullOrWhiteSpace(ID)) return;
    this.VmFuellzettelErfassungAddArtikel.Artikelnummer = ID;
  }

  private void txt_GotFocus(object sender, RoutedEventArgs e)  {  ((TextBox)sender).SelectAll();  }
}
