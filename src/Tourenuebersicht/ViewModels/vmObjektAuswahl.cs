/*
 * Holds the object list for a selection view and acts as its drag source. A drag starts only from
 * a RadGridView and carries that grid's selected items as a move. The remaining drag callbacks do
 * nothing.
 */
using GongSolutions.Wpf.DragDrop;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;

using Telerik.Windows.Controls;

namespace zenlera.Vending.Tourenuebersicht.ViewModels
{
	public class vmObjektAuswahl : IDragSource
	{
		#region Properties

		#endregion

		#region Collections

		public ObservableCollection<vmObjekt> Objekte { get; } = new ObservableCollection<vmObjekt>();

		#endregion

		#region Constructors and Startup

		public vmObjektAuswahl()
		{

		}

		#endregion

		#region IDragSource

		public bool CanStartDrag(IDragInfo dragInfo)
		{
			// Drags from any other visual source are refused.
			return dragInfo.VisualSource is RadGridView;
		}

		public void DragCancelled()
		{
		}

		public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
		{

		}

		public void Dropped(IDropInfo dropInfo)
		{
		}

		public void StartDrag(IDragInfo dragInfo)
		{
			RadGridView grid = dragInfo.VisualSource as RadGridView;
			if (grid == null)
			{
				return;
			}
			// Selected items are copied into a new list, so the dragged data is a snapshot that
			// later selection changes do not alter.
			List<object> items = new List<object>();
			foreach (object item in grid.SelectedItems)
			{
				items.Add(item);
			}

			dragInfo.Data = items;
			dragInfo.Effects = DragDropEffects.Move;
		}

		public bool TryCatchOccurredException(Exception exception)
		{
			// Returns true for every exception raised during the drag.
			return true;
		}
		#endregion
	}
}
