/*
 * A DataGrid column that shows its bound value in a TextBlock and edits it with a DatePicker.
 * GenerateElement and GenerateEditingElement each create a new control for a cell. They apply the
 * column's style through PickStyle and attach the column's Binding to TextBlock.Text or
 * DatePicker.SelectedDate. The static constructor makes two lazily built, sealed styles the
 * default ElementStyle and EditingElementStyle for this column type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace zenlera.Vending.Tourenuebersicht
{
    public class DataGridDateColumn : DataGridBoundColumn
    {
        /// <summary>
        /// Reading DefaultElementStyle and DefaultEditingElementStyle here builds both shared
        /// styles once. This happens before the first column instance exists, so every instance
        /// starts with them unless a style is set explicitly.
        /// </summary>
        static DataGridDateColumn()
        {
            DataGridBoundColumn.ElementStyleProperty.OverrideMetadata(typeof(DataGridDateColumn), new FrameworkPropertyMetadata(DefaultElementStyle));
            DataGridBoundColumn.EditingElementStyleProperty.OverrideMetadata(typeof(DataGridDateColumn), new FrameworkPropertyMetadata(DefaultEditingElementStyle));
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            DatePicker datePicker = new DatePicker();
            // defaultToElementStyle is false, so a null EditingElementStyle leaves the DatePicker
            // unstyled instead of borrowing the display style.
            this.ApplyStyle(true, false, datePicker);
            this.ApplyBinding(datePicker, DatePicker.SelectedDateProperty);
            return datePicker;
        }

        private void ApplyStyle(bool isEditing, bool defaultToElementStyle, FrameworkElement element)
        {
            Style style = this.PickStyle(isEditing, defaultToElementStyle);
            if (style != null)
            {
                element.Style = style;
            }
        }

        private Style PickStyle(bool isEditing, bool defaultToElementStyle)
        {
            Style style = isEditing ? this.EditingElementStyle : this.ElementStyle;
            // The fallback to ElementStyle applies only when editing, the flag is set and no
            // editing style exists. With both calls above passing false, the result is simply the
            // style matching isEditing.
            if (isEditing && defaultToElementStyle && (style == null))
            {
                style = this.ElementStyle;
            }
            return style;
        }

        private void ApplyBinding(DependencyObject target, DependencyProperty property)
        {
            // A null Binding clears the property's binding, so the generated control is left with
            // no binding at all.
            BindingBase binding = base.Binding;
            if (binding != null)
            {
                BindingOperations.SetBinding(target, property, binding);
            }
            else
            {
                BindingOperations.ClearBinding(target, property);
            }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            TextBlock textBlock = new TextBlock();
            this.ApplyStyle(false, false, textBlock);
            this.ApplyBinding(textBlock, TextBlock.TextProperty);
            return textBlock;
        }

        private static Style _defaultEditingElementStyle;
        public static Style DefaultEditingElementStyle
        {
            get
            {
                if (DataGridDateColumn._defaultEditingElementStyle == null)
                {
                    Style style = new Style(typeof(DatePicker));
                    style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                    style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top));
                    // Sealing makes the style read-only, so one column type can hand the same
                    // instance to every cell without any cell changing it for the others.
                    style.Seal();
                    DataGridDateColumn._defaultEditingElementStyle = style;
                }
                return DataGridDateColumn._defaultEditingElementStyle;
            }
        }

        private static Style _defaultElementStyle;
        public static Style DefaultElementStyle
        {
            get
            {
                if (DataGridDateColumn._defaultElementStyle == null)
                {
                    Style style = new Style(typeof(TextBlock));
                    // Adds 2 units of space left and right so the date text does not touch the
                    // cell borders.
                    style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0)));
                    style.Seal();
                    DataGridDateColumn._defaultElementStyle = style;
                }
                return DataGridDateColumn._defaultElementStyle;
            }
        }
    }
}
