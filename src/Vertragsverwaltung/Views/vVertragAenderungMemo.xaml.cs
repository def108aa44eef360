/*
 * Modal dialog for a contract change memo plus a commission-relevant flag. It returns a result
 * object from OK, or null if the window is closed any other way. A timestamp button inserts the
 * current date, time and user name at the caret.
 */
using System;
using System.Windows;
using zenlera.Vending.Core;

namespace zenlera.Vending.Vertragsverwaltung.Views
{
    /// <summary>
    /// Interaktionslogik für VertragAenderungMemo.xaml
    /// </summary>
    public partial class vVertragAenderungMemo : Window
    {
        public string Memo
        {
            get { return txtMemo.Text; }
        }

        public bool? ProvRel
        {
            get { return chkProvRel.IsChecked; }
        }

        private VertragAenderungMemoResult returnValue = null;

        public vVertragAenderungMemo()
        {
            InitializeComponent();
        }

        public VertragAenderungMemoResult ShowDialog()
        {
            base.ShowDialog();
            return returnValue;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            returnValue = new VertragAenderungMemoResult(this);
            Close();
        }

        private void btnTimestamp_Click(object sender, RoutedEventArgs e)
        {
            // Formats the time as day.month.year hours:minutes and takes the user from
            // AppCore.Mandant, so the host must have set Mandant first.
            var nameText = " [" + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + " " + AppCore.Mandant.Benutzer.Name + "] ";
            // Inserts at SelectionStart; Trim then drops the padding spaces only where the stamp
            // lands at the very start or end of the text.
            txtMemo.Text = txtMemo.Text.Insert(txtMemo.SelectionStart, nameText).Trim();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMemo.Focus();
        }
    }

    public class VertragAenderungMemoResult
    {
        public string Memo { get; }
        public bool ProvRel { get; }

        public VertragAenderungMemoResult(vVertragAenderungMemo _View)
        {
            Memo = _View.txtMemo.Text;
            // An indeterminate checkbox (null) counts as not commission-relevant.
            ProvRel = _View.chkProvRel.IsChecked.GetValueOrDefault(false);
        }
    }
}
