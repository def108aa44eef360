/*
 * Modal picker for one deposit article. ShowDialog(owner) loads the items from the database layer
 * into the view model, binds it and returns the chosen PfandartikelAuswahlItem, or null. OK, a
 * double click on a row and Return in a row all store the choice in ViewModel.SelectedItem. They
 * close the window with DialogResult true only when an item was found.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using zenlera.Vending.Pfanderfassung.Models;
using zenlera.Vending.Pfanderfassung.ViewModels;
using Telerik.Windows.Controls.GridView;

namespace zenlera.Vending.Pfanderfassung.Views
{
    public partial class vPfandartikelAuswahl : Window
    {
        #region Properties

        private vmPfandartikelAuswahl ViewModel { get; } = new vmPfandartikelAuswahl();

        #endregion

        #region Constructors

        public vPfandartikelAuswahl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        /// <summary>
        /// DialogResult becomes true only with a non-null SelectedItem, so a confirmed close always
        /// returns an item; Abbrechen or closing the window returns null.
        /// </summary>
        public PfandartikelAuswahlItem ShowDialog(Window _Owner)
        {
            Owner = _Owner;
            DataContext = ViewModel;

            ViewModel.PfandartikelAuswahlItems.AddListItems(Core.AppCore.DBLayerG.GetPfandartikelAuswahlItems(), true);

            if (ShowDialog().GetValueOrDefault(false))
                return ViewModel.SelectedItem;
            else
                return null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Defaults both filter operators of a column to IsLike where the column offers it, and
        /// falls back to Contains otherwise.
        /// </summary>
        private void grdPfandMedien_FilterOperatorsLoading(object sender, FilterOperatorsLoadingEventArgs e)
        {
            if (e.AvailableOperators.Contains(Telerik.Windows.Data.FilterOperator.IsLike))
            {
                e.DefaultOperator1 = Telerik.Windows.Data.FilterOperator.IsLike;
                e.DefaultOperator2 = Telerik.Windows.Data.FilterOperator.IsLike;
            }
            else
            {
                e.DefaultOperator1 = Telerik.Windows.Data.FilterOperator.Contains;
                e.DefaultOperator2 = Telerik.Windows.Data.FilterOperator.Contains;
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK reads the grid's current selection; with no row selected, the dialog stays open
            // and shows a message.
            ViewModel.SelectedItem = grdPfandartikelAuswahlItems.SelectedItem as PfandartikelAuswahlItem;

            if (ViewModel.SelectedItem != null)
                DialogResult = true;
            else
                MessageBox.Show("Bitte wählen Sie einen Pfandartikel", "Kein Pfandartikel gewählt", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
        }

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Marks the double click handled so it is not processed further up the element tree.
			e.Handled = true;
            ViewModel.SelectedItem = (e.Source as GridViewRow).DataContext as PfandartikelAuswahlItem;
           
            if(ViewModel.SelectedItem != null)
				DialogResult = true;
        }

        private void GridViewRow_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    // Return is read from the row's cell presenter, whose DataContext is the row's
                    // item; other keys pass through.
                    ViewModel.SelectedItem = (e.Source as DataCellsPresenter).DataContext as PfandartikelAuswahlItem;

                    if (ViewModel.SelectedItem != null)
                        this.DialogResult = true;
                    break;

            }
        }
        #endregion

    }
}
