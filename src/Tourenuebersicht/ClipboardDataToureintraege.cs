/*
 * Bundles a Mitarbeiter value with a list of tour entries into one object marked Serializable.
 * This is the form in which copied tour entries are put on the clipboard.
 */
using System;
using System.Collections.Generic;

namespace zenlera.Vending.Tourenuebersicht
{
    [Serializable]
    public class ClipboardDataToureintraege
    {
        public string Mitarbeiter { get; set; }
        public List<vmToureintrag> Toureintraege { get; set; }

        public ClipboardDataToureintraege(string _Mitarbeiter, List<vmToureintrag> _Toureintraege)
        {
            this.Mitarbeiter = _Mitarbeiter;
            this.Toureintraege = _Toureintraege;
        }

    }
}
