/*
 * Picks a style for each DataRowView row: "SUMME" and "IV:"-prefixed Datum rows get fixed styles,
 * and other rows alternate by position and split on the boolean Erfassung column. A helper
 * searches upward through the visual tree for an ancestor of a given type.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace zenlera.Vending.Tourenuebersicht
{
	public class ErfassungenStyleSelector : StyleSelector
	{
		public Style StandardStyle { get; set; }
		public Style AlternationStyle { get; set; }
		public Style SumRowStyle { get; set; }
		public Style InvRowStyle { get; set; }
		public Style PlanStdStyle { get; set; }
		public Style PlanAltStyle { get; set; }
		public bool IsOtherRow = false;
		public override Style SelectStyle(object item, DependencyObject container)
		{
			var erf = item as DataRowView;
			if (erf["Datum"].ToString() == "SUMME")
				return SumRowStyle;
			else if (erf["Datum"].ToString().StartsWith("IV:"))
				return InvRowStyle;
			else
			{
				var itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
				// Parity comes from the item's index, so index 0 gets StandardStyle or
				// PlanStdStyle. Without an owning ItemsControl, the shared field just flips, so
				// the result depends on call order.
				IsOtherRow = itemsControl != null ? itemsControl.Items.IndexOf(item) % 2 == 0 : !IsOtherRow;
				return (bool)erf["Erfassung"]
					? IsOtherRow ? StandardStyle : AlternationStyle
					: IsOtherRow ? PlanStdStyle : PlanAltStyle;
			}
		}
	}

	public static class WPFHelper
	{
		/// <summary>
		/// Starts at the parent, so the child itself is never returned; yields null if the root is
		/// reached without a match.
		/// </summary>
		public static T FindParent<T>(DependencyObject child) where T : DependencyObject
		{
			var parentObject = VisualTreeHelper.GetParent(child);

			if (parentObject == null) return null;

			var parent = parentObject as T;
			if (parent != null)
				return parent;
			else
				return FindParent<T>(parentObject);
		}
	}
}
