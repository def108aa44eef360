/*
 * Shows summary figures for one weekday's tour entries in a modal window: the total number of
 * entries, distinct customers and sites, total and average visit duration, and entries with no
 * duration. ShowDialog computes every figure once before opening, and the window itself only
 * handles Escape.
 */
using System;
using System.Windows;
using System.Windows.Input;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using System.Collections.Generic;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vWochentagInfo.xaml
    /// </summary>
    public partial class vWochentagInfo : Window
    {
        public vWochentagInfo()
        {
            InitializeComponent();
        }

        public void ShowDialog(Window _Owner, vmWochentag _Wochentag)
        {
            // With no weekday, the window is not shown at all.
            if (_Wochentag == null)
                return;

            Owner = _Owner;

            // These are keyed by KundeId and Objektnummer; only their counts are used, giving the
            // number of distinct customers and sites.
            Dictionary<string, vmToureintrag> tmpKunden = new Dictionary<string, vmToureintrag>();
            Dictionary<string, vmToureintrag> tmpObjekte = new Dictionary<string, vmToureintrag>();
            int tmpSumKunden = 0;
            int tmpSumObjektmin0 = 0;

            if(_Wochentag.Toureintraege!=null)
            {
                foreach (vmToureintrag tmpEintrag in _Wochentag.Toureintraege)
                {
                    if (!tmpKunden.ContainsKey(tmpEintrag.KundeId))
                        tmpKunden.Add(tmpEintrag.KundeId, tmpEintrag);
                    if (!tmpObjekte.ContainsKey(tmpEintrag.Objektnummer))
                        tmpObjekte.Add(tmpEintrag.Objektnummer, tmpEintrag);
                    // Despite its name, tmpSumKunden totals the visit minutes over all entries.
                    tmpSumKunden += tmpEintrag.BesuchsdauerMin;
                    if (tmpEintrag.BesuchsdauerMin == 0)
                        tmpSumObjektmin0++;
                }
                lblAnzahlObjekte.Text = _Wochentag.Toureintraege.Count.ToString();
                // The average leaves zero-minute entries out of the divisor and uses integer
                // division: durations 30, 45 and 0 give 75 / 2 = 37 minutes, shown as 00:37:00. If
                // every entry is zero, 00:00:00 is shown to avoid dividing by zero.
                lblDurchschnittBesuchsdauer.Text = (_Wochentag.Toureintraege.Count == tmpSumObjektmin0) ? TimeSpan.FromMinutes(0).ToString() : TimeSpan.FromMinutes(tmpSumKunden / (_Wochentag.Toureintraege.Count - tmpSumObjektmin0)).ToString();
            }
            else
            {
                lblAnzahlObjekte.Text = "0";
                lblDurchschnittBesuchsdauer.Text = TimeSpan.FromMinutes(0).ToString();
            }

            lblAnzahlVerschiedeneKunden.Text = tmpKunden.Count.ToString();
            lblAnzahlVerschiedeneObjekte.Text = tmpObjekte.Count.ToString();
            // TimeSpan formatting shows hours, so 90 minutes appears as 01:30:00.
            lblGesamtbesuchsdauer.Text = TimeSpan.FromMinutes(tmpSumKunden).ToString();
            lblObjekteOhneBesuchsdauer.Text = tmpSumObjektmin0.ToString();

            ShowDialog();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        e.Handled = true;
                        Close();
                    }
                    break;
            }
        }
    }
}
