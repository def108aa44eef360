/*
 * Holds all Anwahl rows of one object number, together with the container types they can choose
 * from. It loads both from DBLayerAT when constructed and writes the rows back through Save.
 */
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.LagerEngine.Structures;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace zenlera.Vending.Automatenstamm.ViewModels
{
    public class vmAnwahlenBearbeiten : zenlera.Vending.Core.vmBase
    {
        private ObservableCollection<vmAnwahl> anwahlen = null;
        public ObservableCollection<vmAnwahl> Anwahlen { get => anwahlen; set => this.SetProperty(ref anwahlen, value, nameof(Anwahlen)); }

        public List<BehaelterTyp> BehaelterListe { get; private set; }

        public string Objektnummer { get; }

        public vmAnwahlenBearbeiten(string _Objektnummer)
        {
            // Filled before the rows are loaded. Rows built with this parent resolve their
            // container ID through this list.
            BehaelterListe = AppCore.DBLayerAT.GetAutomatBehaelterTypen();

            Objektnummer = _Objektnummer;
            Anwahlen = new ObservableCollection<vmAnwahl>(Core.AppCore.DBLayerAT.GetObjektAnwahlen(this));
        }

        /// <summary>
        /// Returns true only when the save completes. A MessageException is shown as a plain
        /// warning, any other exception goes to ExMessageBox, and both cases return false.
        /// </summary>
        public bool Save()
        {
            try
            {
                AppCore.DBLayerAT.SaveObjektAnwahlen(this);
                return true;
            }
            catch (MessageException ex)
            {
                MessageBox.Show(ex.Message, "zenlera Vending", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex);
            }
            return false;
        }

        public void ClearAnwahlen()
        {
            // Goes through each row's Anwahl setter rather than the field.
            foreach (vmAnwahl anwahl in Anwahlen)
                anwahl.Anwahl = null;
        }
    }
}
