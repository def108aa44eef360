/*
 * Deposit entry window for one sales document. A vmPfandErfassung built from the Beleg supplies
 * PfandPositionen, each pairing an article with issued (Hin) and returned (Zurueck) base
 * quantities and their existing document lines. Staff adjust quantities, add articles through the
 * picker or regenerate the suggestions. OK writes positive issue lines and negative return lines,
 * deletes unused deposit lines and renumbers them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using zenlera.Vending.Pfanderfassung.ViewModels;
using Sagede.OfficeLine.Wawi.BelegEngine;
using Telerik.Windows.Controls;
using zenlera.Vending.Pfanderfassung.Models;
using Telerik.Windows.Controls.GridView;

namespace zenlera.Vending.Pfanderfassung.Views
{
	/// <summary>
	/// Interaktionslogik für vPfanderfassung.xaml
	/// </summary>
	public partial class vPfandErfassung : Window
	{
		#region Properties

		public vmPfandErfassung ViewModel { get; }
		#endregion

		#region Constructors

		public vPfandErfassung(Beleg _Beleg)
		{
			this.InitializeComponent();

			// Sets the Telerik theme for the whole application, not only this window, before the
			// view model is built.
			Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Telerik.Windows.Controls.VisualStudio2019Theme();

			ViewModel = new vmPfandErfassung(_Beleg);

			DataContext = ViewModel;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Hides Window.ShowDialog: with no deposit positions the window is never shown and null is
		/// returned, so callers must tell null apart from false.
		/// </summary>
		public new bool? ShowDialog()
		{
			if (ViewModel.PfandPositionen.Count == 0)
				return null;
			
			return base.ShowDialog();

		}
		#endregion

		#region Events
		private void grdPfandMedien_FilterOperatorsLoading(object sender, FilterOperatorsLoadingEventArgs e)
		{
			if (e.AvailableOperators.Contains(Telerik.Windows.Data.FilterOperator.IsLike))
			{
				e.DefaultOperator1 = Telerik.Windows.Data.FilterOperator.IsLike;
				e.DefaultOperator2 = Telerik.Windows.Data.FilterOperator.IsLike;
			}
			else
			{
				e.DefaultOperator1 = Telerik.Windows.Data.FilterOperator.Contains;
				e.DefaultOperator2 = Telerik.Windows.Data.FilterOperator.Contains;
			}
		}
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			var AuswahlDialog = new vPfandartikelAuswahl();
			var Auswahl = AuswahlDialog.ShowDialog(this);

			if(Auswahl != null)
			{
				// Add returns an item only when the article is already listed; that existing row
				// is then selected, scrolled into view and reported.
				var addedItem = ViewModel.PfandPositionen.Add(Auswahl);

				if(addedItem != null)
				{
					grdPfandPositionen.SelectedItem = addedItem;
					grdPfandPositionen.ScrollIntoView(addedItem);

					MessageBox.Show($"Der gewählte Pfandartikel ist bereits in der Liste vorhanden", "Pfandartikel bereits vorhanden", MessageBoxButton.OK, MessageBoxImage.Hand,MessageBoxResult.OK);
                }
			}
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
        {
			var beleg = ViewModel.Beleg;
			var neuePositionen = new List<BelegPosition>();

            try
            {
                // True only when no position is linked to an existing issue or return line yet and
                // at least one has a return quantity above zero; it decides whether a
                // Leergutrücknahme text line goes between the issue and return lines.
                bool negativePfandpositionexist = !ViewModel.PfandPositionen.Any(p => p.BelegPositionHin != null || p.BelegPositionZurueck != null)
                && ViewModel.PfandPositionen.Any(p => p.MengeBasisZurueck > 0);
			
				// Collects every line flagged USER_Pfandartikel; each line reused below is removed
				// again, and whatever remains is deleted at the end.
				var pfandPositionenExist = new Dictionary<BelegPosition, int>();
				foreach (var belegposition in beleg.Positionen)
				{
                    if (belegposition.get_UserProperty("USER_Pfandartikel").ToBool() ?? false)
						pfandPositionenExist.Add(belegposition, 0);
				}

				foreach (PfandPosition pp in ViewModel.PfandPositionen)
				{
					// A position without an issue quantity gets no issue line, and an existing one
					// stays in the dictionary and is deleted.
					if (pp.MengeBasisHin <= 0)
						continue;

					if (pp.BelegPositionHin != null)
					{
                        pp.BelegPositionHin.SetMengeBasis(pp.MengeBasisHin, true);
						pp.BelegPositionHin.set_UserProperty("USER_Pfandartikel", true);

                        pfandPositionenExist.Remove(pp.BelegPositionHin);

                        continue;
					}

					var pBelegposition = new BelegPosition(beleg);

					pBelegposition.SetArtikel(pp.Artikelnummer, 0);

					pBelegposition.Positionstyp = Sagede.OfficeLine.Wawi.Tools.Positionstyp.Artikel;
                    
					pBelegposition.SetMengeBasis(pp.MengeBasisHin, true);
					pBelegposition.set_UserProperty("USER_Pfandartikel", true);

					beleg.Positionen.Add(pBelegposition);
					neuePositionen.Add(pBelegposition);
				}

				if(negativePfandpositionexist)
				{
					var textPosition = new BelegPosition(beleg)
					{
						Positionstyp = Sagede.OfficeLine.Wawi.Tools.Positionstyp.Text,
						Langtext = "Leergutrücknahme"
					};
					beleg.Positionen.Add(textPosition);
					neuePositionen.Add(textPosition);
				}

				foreach (PfandPosition pp in ViewModel.PfandPositionen)
				{
					if (pp.MengeBasisZurueck <= 0)
						continue;

					if (pp.BelegPositionZurueck != null)
					{
						// Returns are stored as negative base quantities, e.g. 3 returned becomes
						// -3, which the numbering below uses to tell returns from issues.
						pp.BelegPositionZurueck.SetMengeBasis(-pp.MengeBasisZurueck, true);
						pp.BelegPositionZurueck.set_UserProperty("USER_Pfandartikel", true);

                        pfandPositionenExist.Remove(pp.BelegPositionZurueck);

						continue;
					}

					var pBelegposition = new BelegPosition(beleg);

					pBelegposition.SetArtikel(pp.Artikelnummer, 0);

                    pBelegposition.Positionstyp = Sagede.OfficeLine.Wawi.Tools.Positionstyp.Artikel;
                    
                    pBelegposition.SetMengeBasis(-pp.MengeBasisZurueck, true);
                    pBelegposition.set_UserProperty("USER_Pfandartikel", true);

					beleg.Positionen.Add(pBelegposition);
					neuePositionen.Add(pBelegposition);

				}

                foreach (var pfandposition in pfandPositionenExist.Keys)
                {
                    beleg.PositionenDeleted.Add(pfandposition);
					beleg.Positionen.Remove(pfandposition);
                }

                // Numbers flagged lines in document order with separate counters: base quantities
                // 5, -2, 4, -1 give PH.1, PR.1, PH.2, PR.2; other lines keep their numbers.
                int iHin = 1;
                int iZurueck = 1;
                foreach (var belegposition in beleg.Positionen)
                {
                    if ((belegposition.get_UserProperty("USER_Pfandartikel").ToBool()??false) == false)
                        continue;

                    if (belegposition.MengeBasis >= 0)
						belegposition.Positionsnummer = $"PH.{iHin++}";
					else
                        belegposition.Positionsnummer = $"PR.{iZurueck++}";
                }
			}
			catch (Exception ex)
			{
				// On error the lines added here are removed again, the message is shown and the
				// window stays open without a DialogResult.
				foreach (var neuePosition in neuePositionen)
					beleg.Positionen.Remove(neuePosition);
				ExMessageBox.Show(ex);
				return;
			}

			DialogResult = true;

        }

        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
			// Regenerates the suggestions only after Yes; No is the default button.
			if (MessageBox.Show("Möchten Sie die Pfandvorschläge verwerfen und neu generieren lassen?", "Pfandvorschläge neu generieren?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
				ViewModel.Reload();

        }
        #endregion
    }
}
