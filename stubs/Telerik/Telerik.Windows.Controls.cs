// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): themes, buttons and RadGridView as plain WPF controls.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls.GridView;
using GridViewColumnCollection = Telerik.Windows.Controls.GridView.GridViewColumnCollection;
using Telerik.Windows.Data;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]

namespace Telerik.Windows.Controls
{
    public class Theme { }

    public class VisualStudio2019Theme : Theme { }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class RadButton : Button { }

    public class RadPathButton : RadButton { }

    public class RadGridView : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RadGridView), new PropertyMetadata(null, OnItemsSourceChanged));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Style RowStyle { get; set; }

        public event EventHandler<FilterOperatorsLoadingEventArgs> FilterOperatorsLoading;

        public object SelectedItem { get; set; }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public DataItemCollection Items { get; } = new DataItemCollection();

        public object CurrentItem { get; set; }

        public GridViewCellInfo CurrentCellInfo { get; set; }

        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        /// <summary>
        /// This does nothing here, while Telerik scrolls the grid so that the item is shown.
        /// </summary>
        public void ScrollIntoView(object item) { }

        /// <summary>
        /// This only reports whether a current cell is set, while Telerik also puts that cell into
        /// edit mode.
        /// </summary>
        public bool BeginEdit() => CurrentCellInfo != null;

        // The items of the source are shown as the grid's items.
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var items = ((RadGridView)d).Items;
            items.Clear();
            if (e.NewValue is IEnumerable source)
                foreach (object item in source) items.Add(item);
        }
    }
}
