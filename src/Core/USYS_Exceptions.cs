/*
 * Two exception types that carry extra data for whoever catches them: SourceException keeps the
 * object the error concerns, and MessageException keeps the caption, buttons and icon for a
 * message box.
 */
using System;
using System.Windows;

namespace zenlera.Vending.Core
{
    public class SourceException : Exception
    {
        public object SourceObject { get; }

        public SourceException(string message, object source) : base(message) { SourceObject = source; }
        public SourceException(string message, Exception innerException, object source) : base(message, innerException) { SourceObject = source; }
    }

    public class MessageException : Exception
    {
        // Kept as numbers, so that the class loads where WPF is missing (Mono); the values are the enums' own.
        private int button, icon;
        public MessageBoxButton Button { get { return (MessageBoxButton)button; } private set { button = (int)value; } }
        public MessageBoxImage Icon { get { return (MessageBoxImage)icon; } private set { icon = (int)value; } }
        public string Caption { get; private set; }

        /// <summary>
        /// Leaves Caption null and Button and Icon at their zero values, MessageBoxButton.OK and
        /// MessageBoxImage.None.
        /// </summary>
        public MessageException(string _Message) : base(_Message) { }
        public MessageException(string _Message, string _Title, MessageBoxButton _Button, MessageBoxImage _Icon) : base(_Message)
        {
            Caption = _Title;
            Button = _Button;
            Icon = _Icon;
        }
    }
}
