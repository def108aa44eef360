/*
 * Shows a window listing objects loaded from the database layer, each carrying its visit count.
 * Show(owner) reloads the list on every call and copies AnzahlBesuche from the tour overview's
 * visit dictionary for matching object numbers, then shows and activates the window. Closing only
 * hides the window, so the same instance can be shown again, until ForceClose sets the flag first.
 */
using zenlera.Vending.Tourenuebersicht.ViewModels;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace zenlera.Vending.Tourenuebersicht.Views
{
	/// <summary>
	/// Interaktionslogik für vObjektAuswahl.xaml
	/// </summary>
	public partial class vObjektAuswahl : Window
	{
		public vmObjektAuswahl ViewModel { get; } = new vmObjektAuswahl();

		public vObjektAuswahl ( )
		{
			InitializeComponent ( );
			DataContext = ViewModel;

			Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Telerik.Windows.Controls.VisualStudio2019Theme ( );
		}
		public void Show ( Window _Owner )
		{
			Owner = _Owner;

			// The list is replaced on each Show, so counts follow the current dictionary; objects
			// without an entry keep the AnzahlBesuche they were loaded with.
			ViewModel.Objekte.ClearAddRange ( AppCore.DBLayer.GetObjekte ( Dispatcher ) );
			foreach ( var o in ViewModel.Objekte )
			{
				if ( AppCore.VMTourenuebersicht.dctObjektBesuche.ContainsKey ( o.Objektnummer ) )
				{
					var objektBesuch = AppCore.VMTourenuebersicht.dctObjektBesuche [ o.Objektnummer ];
					o.AnzahlBesuche = objektBesuch.AnzahlBesuche;
				}
			}
			base.Show ( );
			Activate ( );
		}
		private void grd_FilterOperatorsLoading ( object sender , Telerik.Windows.Controls.GridView.FilterOperatorsLoadingEventArgs e )
		{
			// Columns offering Contains get substring matching in both filter fields; all others
			// fall back to equality.
			if ( e.AvailableOperators.Contains ( Telerik.Windows.Data.FilterOperator.Contains ) )
			{
				e.DefaultOperator1 = Telerik.Windows.Data.FilterOperator.Contains;
				e.DefaultOperator2 = Telerik.Windows.Data.FilterOperator.Contains;
			}
			else
			{
				e.DefaultOperator1 = Telerik.Windows.Data.FilterOperator.IsEqualTo;
				e.DefaultOperator2 = Telerik.Windows.Data.FilterOperator.IsEqualTo;
			}
		}
		/// <summary>
		/// Stays false until ForceClose runs, so ordinary close requests only hide the window.
		/// </summary>
		private bool shutdown = false;
		private void Window_Closing ( object sender , CancelEventArgs e )
		{
			if ( !shutdown )
			{
				e.Cancel = true;
				Hide ( );
			}
		}

		public void ForceClose ( )
		{
			shutdown = true;
			Close ( );
		}

		private void Window_PreviewKeyDown ( object sender , KeyEventArgs e )
		{
			switch ( e.Key )
			{
			case Key.Escape:
				e.Handled = true;
				// Close passes through Window_Closing, so Escape also just hides the window unless
				// ForceClose ran first.
				Close ( );
				break;
			}
		}
	}
}
