/*
 * A Freezable resource that exposes one bindable Data value, so elements outside the visual tree,
 * such as DataGrid headers, can reach a DataContext through a StaticResource.
 */
using System.Windows;
namespace zenlera.Vending.Core
{
    /*
     * Wenn von einem DataGrid-Header ein Element verwendet werden soll
     * 
     * Xaml ganz oben:
     * <Windows.Resources>
     *      <gui:BindingProxy x:Key="Proxy" Data="{Binding}" />
     * </Window.Resources>
     * 
     * 
     * Bei der Spalte:
     * <gc:DataGridTemplateColumn.HeaderTemplate>
     * <DataTemplate>
     *      ... Background="{Binding DataContext.Data.Eigenschaft1, Source={StaticResource Proxy}}"
     * </DataTemplate>
     * </gc:DataGridTemplateColumn.HeaderTemplate>
     */
    /// <summary>
    /// Um im Header einer Kopfzeile Bindungen setzen zu können, muss man diese Helperclasse nutzen
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this factory, which WPF calls when it needs a new instance, for
        /// example while cloning the resource.
        /// </summary>
        protected override Freezable CreateInstanceCore() { return new BindingProxy(); }

        public object Data
        {
            get { return this.GetValue(DataProperty); }
            set { this.SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Stays null until the Data binding declared on the resource resolves.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
                DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));
    }
}
