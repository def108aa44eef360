/*
 * Extension methods over WPF types, kept apart from ExtensionMethods so that its string helpers
 * load where WPF is not available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using zenlera.Vending.Tourenuebersicht;

namespace zenlera.Vending
{
    public static class WpfExtensionMethods
    {
        public static void Show(this Exception _Exception, string _Caption = null)
        {
            ExMessageBox.Show(_Exception, _Caption);
        }

        /// <summary>
        /// Das ausgewählte Element als T; null wenn nichts oder ein anderer Typ ausgewählt ist.
        /// </summary>
        public static T SelectedItem<T>(this Selector _Selector) where T : class
        {
            return _Selector?.SelectedItem as T;
        }

        /// <summary>
        /// Die ausgewählten Elemente vom Typ T in Auswahlreihenfolge; nie null.
        /// </summary>
        public static List<T> SelectedItems<T>(this ListBox _ListBox)
        {
            return _ListBox.SelectedItems.OfType<T>().ToList();
        }

        public static void FocusAndSelect(this TextBox _TextBox)
        {
            if (!_TextBox.IsFocused) _TextBox.Focus();
            _TextBox.SelectAll();
        }

        public static void FocusOnText(this DatePicker _DatePicker)
        {
            _DatePicker.ApplyTemplate();
            TextBox textBox = _DatePicker.Template?.FindName("PART_TextBox", _DatePicker) as TextBox;
            if (textBox == null) return;
            textBox.Focus();
            textBox.SelectAll();
        }

        public static void AdvanceFocus(this UIElement _Element)
        {
            _Element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public static bool IsEmpty(this TextBox _TextBox, bool _Trim)
        {
            return string.IsNullOrEmpty(_Trim ? _TextBox.Text?.Trim() : _TextBox.Text);
        }

        public static void SetControlBehaviour(this UIElement _Element, ControlBehaviour _Value)
        {
            DependencyProperties.SetControlBehaviour(_Element, _Value);
        }

        public static ControlBehaviour GetControlBehaviour(this UIElement _Element)
        {
            return DependencyProperties.GetControlBehaviour(_Element);
        }

        public static void SetFocusToFirstRow(this DataGrid _Grid)
        {
            _Grid.SetFocusByIndex(0);
        }

        /// <summary>
        /// Wählt die Zeile _Index, bringt sie in Sicht und setzt den Fokus auf ihre erste Zelle.
        /// </summary>
        public static void SetFocusByIndex(this DataGrid _Grid, int _Index)
        {
            if (_Index < 0 || _Index >= _Grid.Items.Count) return;
            _Grid.SelectedIndex = _Index;
            object item = _Grid.Items[_Index];
            _Grid.ScrollIntoView(item);
            _Grid.UpdateLayout();
            DataGridRow row = _Grid.ItemContainerGenerator.ContainerFromIndex(_Index) as DataGridRow;
            row?.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        /// <summary>
        /// Setzt den Fokus auf die nächste Zeile; false am Ende der Liste.
        /// </summary>
        public static bool SetFocusToNextRow(this DataGrid _Grid)
        {
            if (_Grid.SelectedIndex + 1 >= _Grid.Items.Count) return false;
            _Grid.SetFocusByIndex(_Grid.SelectedIndex + 1);
            return true;
        }

        /// <summary>
        /// Eingefrorener Brush zum Farbtext (z.B. KHKKontokorrent.USER_Farbe); weiß wenn leer oder nicht lesbar.
        /// Eingefroren, damit er auf einem anderen Thread erstellt und im UI-Thread angezeigt werden kann.
        /// </summary>
        public static SolidColorBrush ToFrozenBrush(this string _FarbeText)
        {
            SolidColorBrush brush;
            try
            {
                brush = string.IsNullOrWhiteSpace(_FarbeText) ? new SolidColorBrush(Colors.White) : new SolidColorBrush((Color)ColorConverter.ConvertFromString(_FarbeText));
            }
            catch
            {
                brush = new SolidColorBrush(Colors.White);
            }
            brush.Freeze();
            return brush;
        }
    }
}
