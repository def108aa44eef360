/*
 * Declares the routed commands shared by the tour entry views, each with an identical name and
 * display text and owned by ToureintragCommands. A command does nothing until a window or control
 * adds a CommandBinding for it, and the key gestures only fire where such a binding is in scope.
 */
using System.Windows.Input;

namespace zenlera.Vending.Tourenuebersicht
{
    public static class ToureintragCommands
    {
        /// <summary>
        /// Sort, ListBoxPaste, Erfassung, Details and FarbeAendern get an empty gesture collection,
        /// so they have no shortcut and run only when a button, menu item or code invokes them.
        /// </summary>
        public static readonly RoutedUICommand Sort = new RoutedUICommand("Sort", "Sort", typeof(ToureintragCommands), new InputGestureCollection());
        public static readonly RoutedUICommand Insert = new RoutedUICommand("Insert", "Insert", typeof(ToureintragCommands), new InputGestureCollection() { new KeyGesture(Key.Insert, ModifierKeys.Control) });
        public static readonly RoutedUICommand OpenVorlage = new RoutedUICommand("OpenVorlage", "OpenVorlage", typeof(ToureintragCommands), new InputGestureCollection() { new KeyGesture(Key.O, ModifierKeys.Control | ModifierKeys.Shift) });
        public static readonly RoutedUICommand SaveVorlage = new RoutedUICommand("SaveVorlage", "SaveVorlage", typeof(ToureintragCommands), new InputGestureCollection() { new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift) });
        public static readonly RoutedUICommand GotoDatum = new RoutedUICommand("GotoDatum", "GotoDatum", typeof(ToureintragCommands), new InputGestureCollection() { new KeyGesture(Key.G, ModifierKeys.Control) });
        public static readonly RoutedUICommand NextWoche = new RoutedUICommand("NextWoche", "NextWoche", typeof(ToureintragCommands), new InputGestureCollection() { new KeyGesture(Key.Right, ModifierKeys.Control) });
        public static readonly RoutedUICommand PrevWoche = new RoutedUICommand("PrevWoche", "PrevWoche", typeof(ToureintragCommands), new InputGestureCollection() { new KeyGesture(Key.Left, ModifierKeys.Control) });
        /// <summary>
        /// Ctrl+F5 raises RefreshTouren and plain F5 raises Refresh. The explicit ModifierKeys.None
        /// on the next line keeps the two gestures apart.
        /// </summary>
        public static readonly RoutedUICommand RefreshTouren = new RoutedUICommand("RefreshTouren", "RefreshTouren", typeof(ToureintragCommands), new InputGestureCollection() { new KeyGesture(Key.F5, ModifierKeys.Control) });
        public static readonly RoutedUICommand Refresh = new RoutedUICommand("Refresh", "Refresh", typeof(ToureintragCommands), new InputGestureCollection() { new KeyGesture(Key.F5, ModifierKeys.None) });
        public static readonly RoutedUICommand ListBoxPaste = new RoutedUICommand("ListBoxPaste", "ListBoxPaste", typeof(ToureintragCommands), new InputGestureCollection());
        public static readonly RoutedUICommand Erfassung = new RoutedUICommand("Erfassung", "Erfassung", typeof(ToureintragCommands), new InputGestureCollection());
        public static readonly RoutedUICommand Details = new RoutedUICommand("Details", "Details", typeof(ToureintragCommands), new InputGestureCollection());
        public static readonly RoutedUICommand FarbeAendern = new RoutedUICommand("FarbeAendern", "FarbeAendern", typeof(ToureintragCommands), new InputGestureCollection());
    }
}
