/*
 * Extension methods over WPF types, kept apart from ExtensionMethods so that its string helpers
 * load where WPF is not available.
 */
using System;

namespace zenlera.Vending
{
    public static class WpfExtensionMethods
    {
        public static void Show(this Exception _Exception, string _Caption = null)
        {
            ExMessageBox.Show(_Exception, _Caption);
        }
    }
}
