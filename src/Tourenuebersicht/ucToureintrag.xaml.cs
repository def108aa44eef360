/*
 * Code-behind of a control holding one TextBox for a tour entry. The second constructor sets the
 * given vmToureintrag as DataContext, while the parameterless one leaves DataContext to be
 * inherited or set later.
 */
using System.Windows.Controls;

namespace zenlera.Vending.Tourenuebersicht
{
    /// <summary>
    /// Interaktionslogik für ucToureintrag.xaml
    /// </summary>
    public partial class ucToureintrag : UserControl
    {
        #region Konstruktor

        public ucToureintrag()
        {
            InitializeComponent();
        }

        public ucToureintrag(vmToureintrag _VMToureintrag)
        {
            InitializeComponent();
            DataContext = _VMToureintrag;
        }

        #endregion Konstruktor
    }
}
