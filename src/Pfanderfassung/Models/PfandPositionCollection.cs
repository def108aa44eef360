/*
 * Gathers deposit quantities for a document into one PfandPosition per article number, keeping a
 * dictionary beside the observable list so that repeated additions for the same article accumulate
 * instead of adding rows. Three Add overloads feed it: document positions that are themselves
 * deposit articles, selected deposit articles that start at zero, and deposit rules of a sold
 * article whose quantity is converted into the deposit article's unit. Non-negative quantities go
 * to the outgoing total, negative ones go as positive amounts to the return total. Clear empties
 * both stores together.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Wawi.BelegBasic;
using Sagede.OfficeLine.Wawi.BelegEngine;

namespace zenlera.Vending.Pfanderfassung.Models
{
    public class PfandPositionCollection : ObservableCollection<PfandPosition>
    {
        /// <summary>
        /// Maps article number to its PfandPosition; every entry is also in the list, so a key
        /// lookup finds the row to update.
        /// </summary>
        private Dictionary<string, PfandPosition> dctPfandArtikelGruppen { get; } = new Dictionary<string, PfandPosition>();

        public PfandPositionCollection()
        {

        }

        #region ObservableCollection<PfandPosition>
        /// <summary>
        /// Hides the base Clear, so it runs only when called through this type; the dictionary must
        /// be emptied too, or later additions would update rows no longer in the list.
        /// </summary>
        public new void Clear()
        {
            dctPfandArtikelGruppen.Clear();
            base.Clear();
        }
        #endregion

        /// <summary>
        /// Adds a document position that is itself a deposit article. Example: positions of one
        /// article with +5, -3 and +2 give MengeBasisHin 7 and MengeBasisZurueck 3, with the +5 and
        /// -3 positions kept as references.
        /// </summary>
        public void Add(BelegPosition _BelegPosition)
        {
            PfandPosition pp;

            if (dctPfandArtikelGruppen.ContainsKey(_BelegPosition.Artikelnummer))
                pp = dctPfandArtikelGruppen[_BelegPosition.Artikelnummer];
            else
            {
                pp = new PfandPosition(_BelegPosition);
                dctPfandArtikelGruppen.Add(_BelegPosition.Artikelnummer, pp);

                base.Add(pp);
            }

            // Zero counts as outgoing; only the first position per direction is stored, later ones
            // just add their quantity.
            if (_BelegPosition.MengeBasis >= 0)
            {
                if (pp.BelegPositionHin == null)
                    pp.BelegPositionHin = _BelegPosition;

                pp.MengeBasisHin += _BelegPosition.MengeBasis;
            }
            else
            {
                if (pp.BelegPositionZurueck == null)
                    pp.BelegPositionZurueck = _BelegPosition;

                pp.MengeBasisZurueck += -_BelegPosition.MengeBasis;
            }
        }

        /// <summary>
        /// Returns the existing group when the article number is already present and adds nothing;
        /// otherwise it creates a group with zero quantities, appends it and returns null, so a
        /// null result means a new row was added.
        /// </summary>
        public PfandPosition Add(PfandartikelAuswahlItem _PfandartikelAuswahlItem)
        {
            //WICHTIG: Artikel nur gruppiert aufnehmen, wenn 
            //         die Pfandartikel gleich erfasst sind (Hin/Zurück)!
            if (dctPfandArtikelGruppen.ContainsKey(_PfandartikelAuswahlItem.Artikelnummer))
                return dctPfandArtikelGruppen[_PfandartikelAuswahlItem.Artikelnummer];

            PfandPosition pp = new PfandPosition(_PfandartikelAuswahlItem.Artikelnummer, _PfandartikelAuswahlItem.Matchcode, _PfandartikelAuswahlItem.Basismengeneinheit);
            
            dctPfandArtikelGruppen.Add(pp.Artikelnummer, pp);

            base.Add(pp);

            return null;
        }

        /// <summary>
        /// Converts the quantity of a sold article into units of the deposit article named in the
        /// rule and adds it to that article's group, creating the group first if needed. _Menge is
        /// in the unit given by _Mengenart; the two factors are the sold position's trade and
        /// packaging unit factors.
        /// </summary>
        public void Add(PfandartikelVerkauf _PfandArtikelVerkauf, ArtikelMengenart _Mengenart, decimal _Menge, 
                        decimal _UmrechnungsfaktorVK, decimal _UmrechnungsfaktorVP)
        {
            PfandPosition pp;

            if (dctPfandArtikelGruppen.ContainsKey(_PfandArtikelVerkauf.PfandArtikelnummer))
                pp = dctPfandArtikelGruppen[_PfandArtikelVerkauf.PfandArtikelnummer];
            else
            {
                pp = new PfandPosition(_PfandArtikelVerkauf.PfandArtikelnummer, _PfandArtikelVerkauf.Matchcode, _PfandArtikelVerkauf.Basismengeneinheit);
                dctPfandArtikelGruppen.Add(_PfandArtikelVerkauf.PfandArtikelnummer, pp);

                base.Add(pp);
            }

            // Each calculation type chooses how to scale: multiplying where the entered unit is
            // larger than the counted one, dividing and rounding up where it is smaller. A value
            // outside the listed cases, or a Mengenart without a case under NurVKME, AbVKME or
            // NurVPME, adds nothing.
            switch (_PfandArtikelVerkauf.Berechnungsart)
            {
                case PfandartikelVerkauf.BerechnungsartEnum.InBME:
                    switch (_Mengenart)
                    {
                        // Example: 2 packages with VK factor 6 and VP factor 4 add 2 * 6 * 4 = 48
                        // to MengeBasisHin; -2 adds 48 to MengeBasisZurueck.
                        case ArtikelMengenart.Verpackungsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge * _UmrechnungsfaktorVK * _UmrechnungsfaktorVP;
                            else
                                pp.MengeBasisZurueck += -(_Menge * _UmrechnungsfaktorVK * _UmrechnungsfaktorVP);
                            break;
                        case ArtikelMengenart.Handelsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge * _UmrechnungsfaktorVK;
                            else
                                pp.MengeBasisZurueck += -(_Menge * _UmrechnungsfaktorVK);
                            break;
                        default: //Basismenge
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge;
                            else
                                pp.MengeBasisZurueck += -_Menge;
                            break;
                    }
                    break;
                case PfandartikelVerkauf.BerechnungsartEnum.InVKME:
                    switch (_Mengenart)
                    {
                        case ArtikelMengenart.Verpackungsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge * _UmrechnungsfaktorVP;
                            else
                                pp.MengeBasisZurueck += -(_Menge * _UmrechnungsfaktorVP);
                            break;
                        case ArtikelMengenart.Handelsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge;
                            else
                                pp.MengeBasisZurueck += -_Menge;
                            break;
                        // Example: 10 base units with VK factor 6 give Ceiling(10 / 6) = 2; for
                        // -10 the sign is removed before rounding, so returns also round up to 2.
                        default: //Basismenge
                            if (_Menge >= 0)
                                pp.MengeBasisHin += System.Math.Ceiling(_Menge / _UmrechnungsfaktorVK);
                            else
                                pp.MengeBasisZurueck += System.Math.Ceiling(-_Menge / _UmrechnungsfaktorVK);
                            break;
                    }
                    break;
                // Only quantities entered in the trade unit count, added unchanged.
                case PfandartikelVerkauf.BerechnungsartEnum.NurVKME:
                    switch (_Mengenart)
                    {
                        case ArtikelMengenart.Handelsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge;
                            else
                                pp.MengeBasisZurueck += -_Menge;
                            break;
                    }
                    break;
                // Same as InVKME for packaging and trade units, but base-unit quantities add
                // nothing.
                case PfandartikelVerkauf.BerechnungsartEnum.AbVKME:
                    switch (_Mengenart)
                    {
                        case ArtikelMengenart.Verpackungsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge * _UmrechnungsfaktorVP;
                            else
                                pp.MengeBasisZurueck += -(_Menge * _UmrechnungsfaktorVP);
                            break;
                        case ArtikelMengenart.Handelsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge;
                            else
                                pp.MengeBasisZurueck += -_Menge;
                            break;
                    }
                    break;
                case PfandartikelVerkauf.BerechnungsartEnum.InVPME:
                    switch (_Mengenart)
                    {
                        case ArtikelMengenart.Verpackungsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge;
                            else
                                pp.MengeBasisZurueck += -_Menge;
                            break;
                        case ArtikelMengenart.Handelsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += System.Math.Ceiling(_Menge / _UmrechnungsfaktorVP);
                            else
                                pp.MengeBasisZurueck += System.Math.Ceiling(-_Menge / _UmrechnungsfaktorVP);
                            break;
                        // Example: 50 base units with VP factor 4 and VK factor 6 give Ceiling(50
                        // / 4 / 6) = Ceiling(2.08...) = 3.
                        default: //Basismenge
                            if (_Menge >= 0)
                                pp.MengeBasisHin += System.Math.Ceiling(_Menge / _UmrechnungsfaktorVP / _UmrechnungsfaktorVK);
                            else
                                pp.MengeBasisZurueck += System.Math.Ceiling(-_Menge / _UmrechnungsfaktorVP / _UmrechnungsfaktorVK);
                            break;
                    }
                    break;
                // Only quantities entered in the packaging unit count, added unchanged.
                case PfandartikelVerkauf.BerechnungsartEnum.NurVPME:
                    switch (_Mengenart)
                    {
                        case ArtikelMengenart.Verpackungsmenge:
                            if (_Menge >= 0)
                                pp.MengeBasisHin += _Menge;
                            else
                                pp.MengeBasisZurueck += -_Menge;
                            break;
                    }
                    break;
            }
        }
    }
}
