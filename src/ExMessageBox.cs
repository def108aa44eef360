/*
 * Shows an exception to the user: a MessageException or WarningException with its own caption,
 * buttons and icon, any other exception as an error box whose details can be opened, and logs it.
 * Calls from a background thread are handed to the dispatcher of the application.
 */
using System;
using System.Windows;
using zenlera.Vending.Core;

namespace zenlera.Vending
{
    public static class ExMessageBox
    {
        public static void Show(Exception _Exception, string _Caption = null, string _Text = null)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action(() => Show(_Exception, _Caption, _Text)));
                return;
            }

            if (_Exception is MessageException mex)
            {
                MessageBox.Show(mex.Message, mex.Caption ?? _Caption, mex.Button, mex.Icon);
                return;
            }
            if (_Exception is WarningException wex)
            {
                MessageBox.Show(wex.Message, wex.Title ?? _Caption, MessageBoxButton.OK, wex.Icon);
                return;
            }

            TraceFrogger.LogError(_Exception);
            string text = (_Text != null ? _Text + Environment.NewLine + Environment.NewLine : "") + _Exception.Message;
            if (MessageBox.Show(text + Environment.NewLine + Environment.NewLine + "Details anzeigen?", _Caption ?? "Fehler",
                MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                MessageBox.Show(_Exception.ToString(), _Caption ?? "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
