/*
 * Modal dialog that collects a free-text history memo and hands it back as a result object.
 * ShowDialog hides the base method and returns the result built by the OK handler, or null when
 * the window is closed any other way.
 */
using System.Windows;

namespace zenlera.Vending.Vertragsverwaltung.Views
{
    /// <summary>
    /// Interaktionslogik für vVertragHistorieManuell.xaml
    /// </summary>
    public partial class vVertragHistorieManuell : Window
    {
        public string Memo
        {
            get { return txtMemo.Text; }
        }

        private VertragHistorieManuellResult returnValue = null;

        public vVertragHistorieManuell()
        {
            InitializeComponent();
        }

        public VertragHistorieManuellResult ShowDialog()
        {
            base.ShowDialog();
            return returnValue;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Copying the text into the result before Close keeps the memo available after the
            // window is gone.
            returnValue = new VertragHistorieManuellResult(this);
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtMemo.Focus();
        }
    }

    public class VertragHistorieManuellResult
    {
        public string Memo { get; }

        public VertragHistorieManuellResult(vVertragHistorieManuell _View)
        {
            Memo = _View.txtMemo.Text;
        }
    }
}
