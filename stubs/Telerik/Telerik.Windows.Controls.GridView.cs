// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView): columns, cell info, row and cell presenter, filter event args.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewColumn { }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn> { }

    public class GridViewCellInfo
    {
        public GridViewCellInfo(object item, GridViewColumn column) { }
    }

    public class GridViewRow : Control { }

    public class DataCellsPresenter : Control { }

    public class FilterOperatorsLoadingEventArgs : EventArgs
    {
        /// <summary>
        /// Every FilterOperator is offered here whatever the column's data type, while Telerik
        /// offers only the operators that fit it.
        /// </summary>
        public ICollection<FilterOperator> AvailableOperators { get; } = new List<FilterOperator>((FilterOperator[])Enum.GetValues(typeof(FilterOperator)));
        public FilterOperator DefaultOperator1 { get; set; }
        public FilterOperator DefaultOperator2 { get; set; }
    }
}
