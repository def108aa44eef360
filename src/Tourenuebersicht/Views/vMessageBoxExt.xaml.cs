/*
 * Shows a modal question dialog and turns the button the user pressed into one of five results.
 * The static Show sets the owner, title and message text, runs ShowDialog and then reads
 * ReturnValue. Each yes or no handler stores its choice before setting DialogResult to true, which
 * closes the window. Any other way of closing, such as Escape or the title bar, leaves
 * DialogResult not true, so Show reports Cancel whatever ReturnValue holds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vMessageBoxExt.xaml
    /// </summary>
    public partial class vMessageBoxExt : Window
    {
        public enum MessageBoxExtResults
        {
            Yes,
            No,
            YesToAll,
            NoToAll,
            Cancel
        }

        /// <summary>
        /// Starts as Cancel so a dialog closed without a button click still reads as cancelled.
        /// </summary>
        public MessageBoxExtResults ReturnValue = MessageBoxExtResults.Cancel;

        public vMessageBoxExt()
        {
            InitializeComponent();
        }

        public static MessageBoxExtResults Show(Window _Owner, string _Message, string _Title)
        {
            vMessageBoxExt dlg = new vMessageBoxExt();

            dlg.Owner = _Owner;
            dlg.Title = _Title;
            dlg.lblMessage.Text = _Message;

            // ShowDialog returns false when the window closes without DialogResult having been set
            // to true.
            if (dlg.ShowDialog() != true)
                return MessageBoxExtResults.Cancel;
            else
                return dlg.ReturnValue;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            ReturnValue = MessageBoxExtResults.Yes;
            // Setting DialogResult ends the modal loop and closes the window, so ReturnValue has
            // to be assigned first for Show to read it afterwards.
            DialogResult = true;
        }

        private void btnYesToAll_Click(object sender, RoutedEventArgs e)
        {
            ReturnValue = MessageBoxExtResults.YesToAll;
            DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            ReturnValue = MessageBoxExtResults.No;
            DialogResult = true;
        }

        private void btnNoToAll_Click(object sender, RoutedEventArgs e)
        {
            ReturnValue = MessageBoxExtResults.NoToAll;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ReturnValue = MessageBoxExtResults.Cancel;
            // Closing without setting DialogResult makes Show return Cancel through its not-true
            // branch.
            this.Close();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Marking the key handled keeps Escape from reaching other controls, and the
                    // plain Close makes Show return Cancel.
                    e.Handled = true;
                    this.Close();
                    break;
            }
        }

    }
}
