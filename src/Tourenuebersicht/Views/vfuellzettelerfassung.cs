/*
 * Loads or creates a vmErfassung for one vmFuellzettel and date, shows it in fixed money and jeton
 * boxes plus one pair of quantity boxes per Artikel key built at runtime, and writes everything
 * back into that same vmErfassung on OK. The ShowDialog overload with owner, date and Fuellzettel
 * has to be used, because it fills the Fuellzettel and Erfassung fields that every handler relies
 * on. The quantity boxes are tied to Artikel keys only by position: the i-th child of spInputHin
 * and of spInputRueck belongs to the i-th key of Fuellzettel.Artikel.Keys, both when the boxes are
 * built and when GetErfassung reads them. TextChanged handlers push the fixed fields into
 * Erfassung while the user types, the KeyDown and LostFocus handlers normalize and colour the
 * quantity boxes, and btnOK_Click saves through AppCore.DBLayer. Window geometry is read from and
 * written back to Properties.Settings winEditRow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using zenlera.Vending.Core;
using zenlera.Vending.Tourenuebersicht.ViewModels;
using zenlera.Vending.Tourenuebersicht.Exceptions;

namespace zenlera.Vending.Tourenuebersicht.Views
{
  /// <summary>
  /// Interaction logic for vFuellzettelErfassung.xaml
  /// </summary>
  public partial class vFuellzettelErfassung : Window
  {
    /// <summary>
    /// Set on each ShowDialog call; when true, every fixed input is disabled and btnOK_Click saves
    /// through SaveFuellzettelInventur instead of SaveFuellzettelErfassung.
    /// </summary>
    private bool IsInventur = false;
    /// <summary>
    /// Null until ShowDialog assigns it; its Artikel keys fix the number and order of the dynamic
    /// boxes, and btnZaehlerstand_Click reads its Objektnummer.
    /// </summary>
    private vmFuellzettel Fuellzettel = null;
    /// <summary>
    /// The one record this dialog edits: it is the DataContext, the target of the TextChanged
    /// handlers, and the object GetErfassung fills and returns.
    /// </summary>
    private vmErfassung Erfassung = null;
    /// <summary>
    /// When true, quantities above a box's MaxMenge turn red on LostFocus and make GetErfassung
    /// throw, which blocks saving.
    /// </summary>
    private bool IsKapazitaetsPruefung = false;

    public vFuellzettelErfassung()
    {
      InitializeComponent();

      // Read once per window instance, so a changed database setting only affects dialogs opened
      // afterwards.
      IsKapazitaetsPruefung = AppCore.DBLayer.GetIsKapazitaetsPruefung();

      // Restores the geometry that Window_Closing stored; a width or height of zero or less, as in
      // an unset rectangle, falls back to 1400 by 500.
      this.Top = Properties.Settings.Default.winEditRow.Top;
      this.Left = Properties.Settings.Default.winEditRow.Left;
      this.Width = Properties.Settings.Default.winEditRow.Width > 0 ? Properties.Settings.Default.winEditRow.Width : 1400;
      this.Height = Properties.Settings.Default.winEditRow.Height > 0 ? Properties.Settings.Default.winEditRow.Height : 500;
      if (Properties.Settings.Default.winEditRowMaximized) this.WindowState = WindowState.Maximized;

      // Setting SelectedValue in ShowDialog only selects an item if the trimmed Befueller equals
      // the value of one of these entries; otherwise nothing is selected.
      cmbBefueller.ItemsSource = AppCore.DBLayer.GetMitarbeiter();

      // This replaces the saved width: the window opens as wide as the primary screen and centred,
      // so Left and Top from the settings are not used at startup.
      this.Width = SystemParameters.PrimaryScreenWidth;
      this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }

    /// <summary>
    /// Returns false without showing anything when _Fuellzettel is null; otherwise returns the
    /// modal result, which is true only after btnOK_Click has saved successfully.
    /// </summary>
    public bool? ShowDialog(System.Windows.Window _Owner, DateTime _Datum, vmFuellzettel _Fuellzettel, bool _IsInventur = false)
    {
      this.Owner = _Owner;
      this.IsInventur = _IsInventur;

      if (_Fuellzettel == null) return false;
      else this.Fuellzettel = _Fuellzettel;

      //int setting: 02.09.2019 MitEntnahme-Einstellung auswerten
      bool entnahme = Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "MitEntnahmemengen").ToInt().GetValueOrDefault(0) != 0;
      // When MitEntnahmemengen is 0 or cannot be converted, the label and spInputRueck are
      // collapsed; the Rueck boxes are still built below and still read by GetErfassung, they are
      // just hidden.
      if (!entnahme)
      {
        lblEntnahmen.Visibility = System.Windows.Visibility.Collapsed;
        spInputRueck.Visibility = System.Windows.Visibility.Collapsed;
      }

      // Looks up an existing record for this Fuellzettel ID and date; if there is none, a new one
      // starts with the Fuellzettel's Befueller.
      Erfassung = AppCore.DBLayer.GetErfassung(_Fuellzettel.FuellzettelID, _Datum);
      if (Erfassung == null) Erfassung = new vmErfassung(this.Fuellzettel.FuellzettelID, _Datum, this.Fuellzettel.Befueller);

      // Jeton values fall back in steps: values of the object, then the global settings, then 0.
      // Only a null Jeton01Wert triggers the object lookup, and Jeton02Wert is checked separately,
      // so if the lookup sets Jeton01Wert but leaves Jeton02Wert null, Jeton02Wert still gets the
      // global default.
      if (Erfassung.Jeton01Wert == null) AppCore.DBLayer.LoadObjektJetonWerte(this.Fuellzettel.Objektnummer, Erfassung);
      if (Erfassung.Jeton01Wert == null) Erfassung.Jeton01Wert = Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "Jeton01Wert").ToDecimal().GetValueOrDefault(0);
      if (Erfassung.Jeton02Wert == null) Erfassung.Jeton02Wert = Core.AppCore.DBLayerG.GetNetGrundlagenWert("zenlera.Vending.Fuellzettel", "Jeton02Wert").ToDecimal().GetValueOrDefault(0);

      this.DataContext = Erfassung;
      this.Title = IsInventur ?
        $"Inventur - {_Datum:ddd, dd.MM.yyyy} - Füllzettel \"{_Fuellzettel.FuellzettelID}\"" :
        $"Erfassung für Automat \"{_Fuellzettel.Objektkennung}\" am {_Datum:ddd, dd.MM.yyyy} - Füllzettel \"{_Fuellzettel.FuellzettelID}\"";

      // C formats currency amounts and F0 whole-number counts; each box's format is also used to
      // parse its text back in GetErfassung and in the TextChanged handlers, so display and
      // parsing stay consistent.
      txtEntnommen.SetControlBehaviour(new ControlBehaviour("C", true, null));
      txtAnzahlJeton01.SetControlBehaviour(new ControlBehaviour("F0", true, null));
      txtAnzahlJeton02.SetControlBehaviour(new ControlBehaviour("F0", true, null));
      txtWechselgeld.SetControlBehaviour(new ControlBehaviour("C", true, null));
      txtTestgeld.SetControlBehaviour(new ControlBehaviour("C", true, null));
      txtPfandgeld.SetControlBehaviour(new ControlBehaviour("C", true, null));
      txtGeldGezaehlt.SetControlBehaviour(new ControlBehaviour("C", true, null));
      txtKontrolleJeton01.SetControlBehaviour(new ControlBehaviour("F0", true, null));
      txtKontrolleJeton02.SetControlBehaviour(new ControlBehaviour("F0", true, null));

      // Each nullable value is shown through ToStringOrDefault in the box's own format, so the
      // text matches what ToDecimal parses back when saving.
      txtBemerkung.Text = this.Erfassung.Bemerkung.SafeTrim();
      txtEntnommen.Text = this.Erfassung.GeldEntnommen.ToStringOrDefault(txtEntnommen.GetControlBehaviour().Format);
      txtAnzahlJeton01.Text = this.Erfassung.AnzahlJeton01.ToStringOrDefault(txtAnzahlJeton01.GetControlBehaviour().Format);
      txtAnzahlJeton02.Text = this.Erfassung.AnzahlJeton02.ToStringOrDefault(txtAnzahlJeton02.GetControlBehaviour().Format);
      txtWechselgeld.Text = this.Erfassung.Wechselgeld.ToStringOrDefault(txtWechselgeld.GetControlBehaviour().Format);
      chkWechselgeldAusBargeld.IsChecked = this.Erfassung.WechselgeldAusBargeld;
      txtTestgeld.Text = this.Erfassung.Testgeld.ToStringOrDefault(txtTestgeld.GetControlBehaviour().Format);
      chkTestgeldAusBargeld.IsChecked = this.Erfassung.TestgeldAusBargeld;
      txtPfandgeld.Text = this.Erfassung.Pfandgeld.ToStringOrDefault(txtPfandgeld.GetControlBehaviour().Format);
      chkPfandgeldAusBargeld.IsChecked = this.Erfassung.PfandgeldAusBargeld;
      txtGeldGezaehlt.Text = this.Erfassung.GeldGezaehlt.ToStringOrDefault(txtGeldGezaehlt.GetControlBehaviour().Format);
      txtKontrolleJeton01.Text = this.Erfassung.KontrolleJeton01.ToStringOrDefault(txtKontrolleJeton01.GetControlBehaviour().Format);
      txtKontrolleJeton02.Text = this.Erfassung.KontrolleJeton02.ToStringOrDefault(txtKontrolleJeton02.GetControlBehaviour().Format);
      // Trimmed the same way as the value GetErfassung writes back from the combo.
      cmbBefueller.SelectedValue = this.Erfassung.Befueller.SafeTrim();

      cmbBefueller.IsEnabled = !IsInventur; //07.08.2019: Wegen Absturz bei der Inventur als Workaround ausgeschaltet
      txtBemerkung.IsEnabled = !IsInventur;
      txtEntnommen.IsEnabled = !IsInventur;
      txtAnzahlJeton01.IsEnabled = !IsInventur;
      txtAnzahlJeton02.IsEnabled = !IsInventur;
      txtWechselgeld.IsEnabled = !IsInventur;
      chkWechselgeldAusBargeld.IsEnabled = !IsInventur;
      txtTestgeld.IsEnabled = !IsInventur;
      chkTestgeldAusBargeld.IsEnabled = !IsInventur;
      txtPfandgeld.IsEnabled = !IsInventur;
      chkPfandgeldAusBargeld.IsEnabled = !IsInventur;
      txtGeldGezaehlt.IsEnabled = !IsInventur;
      txtKontrolleJeton01.IsEnabled = !IsInventur;
      txtKontrolleJeton02.IsEnabled = !IsInventur;

      // The panels are emptied before they are rebuilt so that child index i lines up with the
      // i-th Artikel key, which GetErfassung depends on.
      spHeader.Children.Clear();
      spHeader2.Children.Clear();
      spHeader3.Children.Clear();
      spHeader4.Children.Clear();
      spInputHin.Children.Clear();
      spInputRueck.Children.Clear();
      // FindResource throws if a style key is missing from the window's resources, so these keys
      // must exist in the markup.
      var stlHeader = this.FindResource("lblFachHeader") as Style;
      var stlHeaderBeh = this.FindResource("lblBehaelterHeader") as Style;
      var stlMengeName = this.FindResource("lblFachInput") as Style;
      var stlMengeInput = this.FindResource("txtFachInput") as Style;
      var stlMengeInputInvalid = this.FindResource("txtFachInputInvalid") as Style;
      var stlMengeKapaz = this.FindResource("txtFachKapazitaetStyle") as Style;
      var stlMengeLME = this.FindResource("lblFachLME") as Style;
      // Builds one column per key across four header panels and two input panels; the enumeration
      // order of Keys sets the column order, and GetErfassung walks the same Keys in the same
      // order.
      foreach (var anwahlKey in this.Fuellzettel.Artikel.Keys)
      {
        string stringFormat = this.Fuellzettel.Artikel[anwahlKey].StringFormat;

        // Keys marked IstBehaelter get the separate header style so they stand out from ordinary
        // entries.
        spHeader.Children.Add(new Label() { Content = $"{anwahlKey.AnwahlBehaelter}", Style = anwahlKey.IstBehaelter ? stlHeaderBeh : stlHeader });
        spHeader2.Children.Add(new TextBlock() { Text = this.Fuellzettel.Artikel[anwahlKey].Bezeichnung, ToolTip = this.Fuellzettel.Artikel[anwahlKey].Bezeichnung, TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.CharacterEllipsis, Style = stlMengeName });
        spHeader3.Children.Add(new Label() { Content = this.Fuellzettel.Artikel[anwahlKey].Kapazitaet.ToStringOrDefault(stringFormat), ToolTip = this.Fuellzettel.Artikel[anwahlKey].Kapazitaet.ToStringOrDefault(stringFormat), Style = stlMengeKapaz });
        spHeader4.Children.Add(new Label() { Content = this.Fuellzettel.Artikel[anwahlKey].Lagermengeneinheit, ToolTip = this.Fuellzettel.Artikel[anwahlKey].Lagermengeneinheit, Style = stlMengeLME });

        var txtMengeHin = new TextBox() { Style = stlMengeInput };
        // Kapazitaet becomes the box's MaxMenge; a null or 0 Kapazitaet is never checked for
        // capacity, because both checks require MaxMenge > 0.
        txtMengeHin.SetControlBehaviour(new ControlBehaviour(stringFormat, false, this.Fuellzettel.Artikel[anwahlKey].Kapazitaet));
        // Prefilled only when the existing record has an entry for this key; otherwise the box
        // starts empty.
        if (Erfassung.ErfassungAnwahl != null && Erfassung.ErfassungAnwahl.ContainsKey(anwahlKey)) txtMengeHin.Text = Erfassung.ErfassungAnwahl[anwahlKey].MengeHin.ToStringOrDefault(txtMengeHin.GetControlBehaviour().Format);
        // Enter validates and advances, focus selects all text, and leaving the box re-validates
        // it and sets its colour.
        txtMengeHin.KeyDown += txtValidateDecimal_KeyDown;
        txtMengeHin.GotFocus += txtSelectAll_GotFocus;
        txtMengeHin.LostFocus += txtValidateDecimal_LostFocus;
        spInputHin.Children.Add(txtMengeHin);

        var txtMengeRueck = new TextBox() { Style = stlMengeInput };
        txtMengeRueck.SetControlBehaviour(new ControlBehaviour(stringFormat, false, this.Fuellzettel.Artikel[anwahlKey].Kapazitaet));
        if (Erfassung.ErfassungAnwahl != null && Erfassung.ErfassungAnwahl.ContainsKey(anwahlKey)) txtMengeRueck.Text = Erfassung.ErfassungAnwahl[anwahlKey].MengeRueck.ToStringOrDefault(txtMengeRueck.GetControlBehaviour().Format);
        txtMengeRueck.KeyDown += txtValidateDecimal_KeyDown;
        txtMengeRueck.GotFocus += txtSelectAll_GotFocus;
        txtMengeRueck.LostFocus += txtValidateDecimal_LostFocus;
        spInputRueck.Children.Add(txtMengeRueck);
      }

      // Only a warning: the dialog still opens, but btnOK_Click refuses to save a record that has
      // already been settled.
      if (Erfassung.IstAbgerechnet) MessageBox.Show("Diese Erfassung wurde bereits abgerechnet und kann daher nicht gespeichert werden.", "Erfassung bereits abgerechnet", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);

      // Calls the base modal ShowDialog, which blocks until DialogResult is set or the window
      // closes.
      return this.ShowDialog();
    }
    /// <summary>
    /// Copies every control value into Erfassung and replaces ErfassungAnwahl with a dictionary
    /// rebuilt from the dynamic boxes. If a Hin quantity exceeds capacity it throws
    /// KapazitaetsPruefungException at that key, leaving the fixed fields already updated and the
    /// dictionary only partly filled.
    /// </summary>
    public vmErfassung GetErfassung()
    {
      // Position index into spInputHin and spInputRueck, advanced once per Artikel key.
      int i = 0;
      Erfassung.Bemerkung = txtBemerkung.Text.SafeTrim();
      Erfassung.GeldEntnommen = txtEntnommen.Text.ToDecimal(txtEntnommen.GetControlBehaviour().Format);
      Erfassung.GeldGezaehlt = txtGeldGezaehlt.Text.ToDecimal(txtGeldGezaehlt.GetControlBehaviour().Format);
      Erfassung.Befueller = cmbBefueller.SelectedValue != null ? cmbBefueller.SelectedValue.ToString().SafeTrim() : null;
      Erfassung.Wechselgeld = txtWechselgeld.Text.ToDecimal(txtWechselgeld.GetControlBehaviour().Format);
      Erfassung.WechselgeldAusBargeld = chkWechselgeldAusBargeld.IsChecked.GetValueOrDefault(false);
      Erfassung.Testgeld = txtTestgeld.Text.ToDecimal(txtTestgeld.GetControlBehaviour().Format);
      Erfassung.TestgeldAusBargeld = chkTestgeldAusBargeld.IsChecked.GetValueOrDefault(false);
      Erfassung.Pfandgeld = txtPfandgeld.Text.ToDecimal(txtPfandgeld.GetControlBehaviour().Format);
      Erfassung.PfandgeldAusBargeld = chkPfandgeldAusBargeld.IsChecked.GetValueOrDefault(false);
      Erfassung.AnzahlJeton01 = txtAnzahlJeton01.Text.ToDecimal(txtAnzahlJeton01.GetControlBehaviour().Format);
      Erfassung.AnzahlJeton02 = txtAnzahlJeton02.Text.ToDecimal(txtAnzahlJeton02.GetControlBehaviour().Format);
      Erfassung.KontrolleJeton01 = txtKontrolleJeton01.Text.ToDecimal(txtKontrolleJeton01.GetControlBehaviour().Format);
      Erfassung.KontrolleJeton02 = txtKontrolleJeton02.Text.ToDecimal(txtKontrolleJeton02.GetControlBehaviour().Format);
      // A fresh dictionary, so entries for keys that are no longer in Fuellzettel.Artikel drop out
      // of the record.
      Erfassung.ErfassungAnwahl = new Dictionary<vmFuellzettel.AnwahlBehaelterKey, vmErfassungAnwahl>();
      foreach (var anwahlKey in this.Fuellzettel.Artikel.Keys)
      {
        // Stops with an error if there are fewer boxes than keys, so a mismatch is never silently
        // misassigned.
        if (i > spInputHin.Children.Count - 1) throw new Exception("Anzahl der Steuerelemente weicht von der Fächeranzahl ab");

        var txtMengeHin = spInputHin.Children[i] as TextBox;
        var behMHin = txtMengeHin.GetControlBehaviour();
        // Only the Hin quantity is checked against capacity, with a strict comparison: with
        // Kapazitaet 50 and the check on, 60 throws and 50 passes.
        var mengeHin = txtMengeHin?.Text.ToDecimal(behMHin.Format);
        //Kapazitätsprüfung
        if (this.IsKapazitaetsPruefung && mengeHin != null && behMHin.MaxMenge.GetValueOrDefault() > 0 && mengeHin.Value > behMHin.MaxMenge.Value) throw new KapazitaetsPruefungException("Bei mindestens einer Eingabe wurde die Kapazität überschritten. Bitte prüfen Sie alle rot markierten Eingaben!");

        var txtMengeRueck = spInputRueck.Children[i] as TextBox;
        var behMRueck = txtMengeRueck.GetControlBehaviour();
        var mengeRueck = txtMengeRueck?.Text.ToDecimal(behMRueck.Format);

        // Each entry copies the key's ordering, article, container and conversion data together
        // with the two parsed quantities.
        Erfassung.ErfassungAnwahl.Add(anwahlKey, new vmErfassungAnwahl(
          _Reihenfolge: anwahlKey.Reihenfolge,
          _ArtikelnummerElement: anwahlKey.ArtikelnummerElement,
          _AnwahlBehaelter: anwahlKey.AnwahlBehaelter,
          _IstBehaelter: anwahlKey.IstBehaelter,
          _MengeHin: mengeHin,
          _MengeRueck: mengeRueck,
          _UmrechnungsfaktorVK: anwahlKey.UmrechnungsfaktorVK));

        i++;
      }
      return this.Erfassung;
    }
    /// <summary>
    /// Selects the whole content on focus so that typing replaces the old value.
    /// </summary>
    private void txtSelectAll_GotFocus(object sender, RoutedEventArgs e)
    {
      var tb = sender as TextBox;
      if (tb == null) return;
      tb.FocusAndSelect();
    }
    /// <summary>
    /// Re-parses on leaving the box, turns negatives into null when the behaviour does not allow
    /// them, and rewrites the text in the box's format. With capacity 24 and the check on, 30
    /// colours the box LightCoral and 20 LightYellow; the value stays in the box and only blocks at
    /// save time.
    /// </summary>
    private void txtValidateDecimal_LostFocus(object sender, RoutedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      //Kapazitätsprüfung
      bool istUeberschritten = this.IsKapazitaetsPruefung && val != null && beh.MaxMenge.GetValueOrDefault() > 0 && val.GetValueOrDefault() > beh.MaxMenge.Value;

      if (istUeberschritten) txt.Background = System.Windows.Media.Brushes.LightCoral;
      else txt.Background = System.Windows.Media.Brushes.LightYellow;
      txt.Text = val.ToStringOrDefault(beh.Format);
    }
    /// <summary>
    /// Enter moves focus to the next control instead of being passed to the box.
    /// </summary>
    private void txtAdvanceFocus_KeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Return:
          e.Handled = true;
          ((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
          break;
      }
    }
    /// <summary>
    /// Enter moves on only when the trimmed text is empty or parses to an allowed value, after
    /// rewriting it in the box's format. For example, -5 in a box that disallows negatives gives
    /// null with non-empty text, so focus stays and the text is selected for re-entry. Because of
    /// the Trim, blanks count as empty.
    /// </summary>
    private void txtValidateDecimal_KeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Return:
          e.Handled = true;
          var txt = (TextBox)sender;
          var beh = txt.GetControlBehaviour();
          txt.Text = txt.Text.Trim();
          var val = txt.Text.ToDecimal(beh.Format);
          if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
          if (txt.Text == "" || val != null)
          {
            txt.Text = val.ToStringOrDefault(beh.Format);
            txt.AdvanceFocus();
          }
          else txt.FocusAndSelect();
          break;
      }
    }

    #region EventHandler
    /// <summary>
    /// Does nothing without a Datum. A settled record is refused with a message; otherwise the
    /// record is gathered and saved, and any error leaves the dialog open with DialogResult unset.
    /// </summary>
    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
      if (Erfassung.Datum == null) return;
      if (Erfassung.IstAbgerechnet)
        MessageBox.Show("Diese Erfassung wurde bereits abgerechnet und kann daher nicht gespeichert werden.", "Erfassung bereits abgerechnet", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
      else
      {
        // Moving focus to the button first fires LostFocus on the box being edited, so its text is
        // normalized before GetErfassung reads it.
        btnOK.Focus();
        try
        {
          var e1 = GetErfassung();
          if (IsInventur) AppCore.DBLayer.SaveFuellzettelInventur(e1);
          else AppCore.DBLayer.SaveFuellzettelErfassung(e1);
          // Setting DialogResult closes the window and makes ShowDialog return true.
          this.DialogResult = true;
        }
        catch (KapazitaetsPruefungException ex)
        {
          MessageBox.Show(ex.Message, "Kapazitätsprüfung", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
          // Focus goes to the first Hin box, not necessarily the one over capacity; the red boxes
          // show which ones to check.
          if (spInputHin.Children.Count > 0) spInputHin.Children[0].Focus();
        }
        catch (Exception ex)
        {
          ExMessageBox.Show(ex);
        }
      }
    }
    private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
    {
      // Closes without saving; values already pushed into Erfassung by the TextChanged handlers
      // remain in that object in memory.
      this.DialogResult = false;
    }
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Puts focus on the first focusable control as soon as the window has loaded.
      this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }
    /// <summary>
    /// Window-level PreviewKeyDown runs before the focused control sees the key: F1 goes to the
    /// first Hin box, F2 to txtEntnommen, F3 to txtGeldGezaehlt, F4 opens Zaehlerstand, F5 acts
    /// like OK, and Escape asks for confirmation before cancelling.
    /// </summary>
    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.F1:
          e.Handled = true;
          if (spInputHin.Children.Count > 0) spInputHin.Children[0].Focus();
          break;
        case Key.F2:
          e.Handled = true;
          txtEntnommen.Focus();
          break;
        case Key.F3:
          e.Handled = true;
          txtGeldGezaehlt.Focus();
          break;
        case Key.F4:
          e.Handled = true;
          btnZaehlerstand_Click(null, null);
          break;
        case Key.F5:
          btnOK_Click(null, null);
          break;
        case Key.Escape:
          e.Handled = true;
          if (MessageBox.Show("Möchten Sie die aktuelle Eingabe wirklich verwerfen?", "Eingabe verwerfen?", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            btnAbbrechen_Click(null, null);
          break;
      }
    }
    /// <summary>
    /// When maximized, RestoreBounds stores the normal-size rectangle so the next window can
    /// restore it and then maximize again; coordinates are truncated to int for the rectangle.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (this.WindowState == WindowState.Maximized)
      {
        Properties.Settings.Default.winEditRow = new System.Drawing.Rectangle(
          (int)this.RestoreBounds.Left, (int)this.RestoreBounds.Top, (int)this.RestoreBounds.Width, (int)this.RestoreBounds.Height);
        Properties.Settings.Default.winEditRowMaximized = true;
      }
      else
      {
        Properties.Settings.Default.winEditRow = new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height);
        Properties.Settings.Default.winEditRowMaximized = false;
      }
      Properties.Settings.Default.Save();
    }
    /// <summary>
    /// Enter on a checkbox moves focus to the next control instead of toggling the box.
    /// </summary>
    private void chk_KeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Return:
          e.Handled = true;
          ((CheckBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
          break;
      }
    }
    /// <summary>
    /// Keeps AnzahlJeton01 in step with each keystroke; text that does not parse, or a negative
    /// value where none is allowed, stores null.
    /// </summary>
    private void txtAnzahlJeton01_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.AnzahlJeton01 = val;
    }
    /// <summary>
    /// Same parse and negative rule as above, applied to AnzahlJeton02.
    /// </summary>
    private void txtAnzahlJeton02_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.AnzahlJeton02 = val;
    }
    /// <summary>
    /// Same parse and negative rule, applied to GeldEntnommen.
    /// </summary>
    private void txtEntnommen_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.GeldEntnommen = val;
    }
    /// <summary>
    /// Same parse and negative rule, applied to GeldGezaehlt.
    /// </summary>
    private void txtGeldGezaehlt_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.GeldGezaehlt = val;
    }
    /// <summary>
    /// Same parse and negative rule, applied to KontrolleJeton01.
    /// </summary>
    private void txtKontrolleJeton01_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.KontrolleJeton01 = val;
    }
    /// <summary>
    /// Same parse and negative rule, applied to KontrolleJeton02.
    /// </summary>
    private void txtKontrolleJeton02_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.KontrolleJeton02 = val;
    }
    //Workaround WPF ComboBox Enter Bug (select item instead of closing dropdown and setting focus on next control)
    private void cmbBefueller_KeyDown(object sender, KeyEventArgs e)
    {
      // Moves focus from whatever element currently holds it, which may be an item in the open
      // dropdown rather than the combo itself.
      if (e.Key == Key.Return)
      {
        e.Handled = true;
        var element = FocusManager.GetFocusedElement(this) as FrameworkElement;
        if (element != null)
          element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
    }
    /// <summary>
    /// Opens the Zaehlerstand entry for this Fuellzettel's object under the current Mandant; it is
    /// also reached through F4.
    /// </summary>
    private void btnZaehlerstand_Click(object sender, RoutedEventArgs e)
    {
      zenlera.Vending.Automatenstamm.OLStart auSt = new Automatenstamm.OLStart();
      auSt.ShowZaehlerstandserfassung(AppCore.DBLayer.Mandant, Fuellzettel.Objektnummer);
    }
    /// <summary>
    /// Enter advances focus through the AdvanceFocus extension rather than toggling the checkbox.
    /// </summary>
    private void chkBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      var chk = sender as CheckBox;
      if (chk == null) return;
      switch (e.Key)
      {
        case Key.Return:
          e.Handled = true;
          chk.AdvanceFocus();
          break;
      }
    }
    #endregion
    /// <summary>
    /// Same parse and negative rule as the other TextChanged handlers, applied to Wechselgeld.
    /// </summary>
    private void TxtWechselgeld_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.Wechselgeld = val;
    }

    /// <summary>
    /// Same parse and negative rule, applied to Testgeld.
    /// </summary>
    private void TxtTestgeld_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.Testgeld = val;
    }

    /// <summary>
    /// Same parse and negative rule, applied to Pfandgeld.
    /// </summary>
    private void TxtPfandgeld_TextChanged(object sender, TextChangedEventArgs e)
    {
      var txt = (TextBox)sender;
      var beh = txt.GetControlBehaviour();
      var val = txt.Text.ToDecimal(beh.Format);
      if (!beh.AllowNegative && val != null && val.Value < 0) val = null;
      this.Erfassung.Pfandgeld = val;
    }

  }
}
