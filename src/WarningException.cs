/*
 * An exception that carries a title and a message-box icon along with its message; the icon
 * defaults to exclamation.
 */
using System;
using System.Windows;

namespace zenlera.Vending
{
    public class WarningException : Exception
    {
        public string Title { get; private set; }
        public MessageBoxImage Icon { get; private set; }

        public WarningException(string _Message, string _Title, MessageBoxImage _Icon = MessageBoxImage.Exclamation) : base(_Message)
        {
            this.Title = _Title;
            this.Icon = _Icon;
        }
    }
}
