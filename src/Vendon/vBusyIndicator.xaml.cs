/*
 * Code-behind for a borderless, fixed-size wait window whose markup shows an indeterminate
 * progress bar.
 */
using System.Windows;

namespace zenlera.Vending.Vendon
{
    /// <summary>
    /// Interaction logic for vBusyIndicator.xaml
    /// </summary>
    public partial class vBusyIndicator : Window
    {
        public vBusyIndicator()
        {
            InitializeComponent();
        }
    }
}
