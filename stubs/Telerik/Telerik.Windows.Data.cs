// Stand-in for Telerik UI for WPF (Telerik.Windows.Data): the filter operators and the grid's item collection.
using System.Collections.ObjectModel;

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        IsLessThan, IsLessThanOrEqualTo, IsEqualTo, IsNotEqualTo, IsGreaterThanOrEqualTo, IsGreaterThan,
        StartsWith, EndsWith, Contains, DoesNotContain, IsContainedIn, IsNotContainedIn, IsNull, IsNotNull, IsEmpty, IsNotEmpty, IsLike
    }

    public class DataItemCollection : ObservableCollection<object>
    {
        public bool MoveCurrentToFirst() => Count > 0;
    }
}
