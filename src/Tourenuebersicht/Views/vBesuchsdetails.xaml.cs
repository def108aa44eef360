/*
 * Visit details of one planned stop: the machine's rhythm, last visit and articles with their
 * suggested quantities. An edited suggestion is written when its row edit ends; checklist, cash
 * flag and free text are edited on the stop itself, which is saved later with the week.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using zenlera.Vending.Tourenuebersicht.ViewModels;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    public partial class vBesuchsdetails : Window
    {
        public vBesuchsdetails()
        {
            InitializeComponent();
        }

        public bool? ShowDialog(Window _Owner, vmToureintrag _Toureintrag)
        {
            Owner = _Owner;
            DataContext = AppCore.DBLayer.GetBesuchsdetails(_Toureintrag);
            return ShowDialog();
        }

        private void dgAutomatenartikel_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit) return;
            vmAutomatenartikel row = e.Row.Item as vmAutomatenartikel;
            vmBesuchsdetails details = DataContext as vmBesuchsdetails;
            if (row == null || details?.Toureintrag == null) return;
            try
            {
                AppCore.DBLayer.SetVorschlagMenge(details.Toureintrag.Objektnummer, row.IstBehaelter, row.ArtikelnummerElement, row.VorschlagMenge);
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex, "Vorschlagsmenge");
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            dgAutomatenartikel.CommitEdit(DataGridEditingUnit.Row, true);
            DialogResult = true;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                e.Handled = true;
            }
        }
    }
}
