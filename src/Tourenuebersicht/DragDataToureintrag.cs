/*
 * Drag payload recording the weekday a drag of tour entries started from, plus those entries.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace zenlera.Vending.Tourenuebersicht
{
    public class DragDataToureintrag
    {
        public vmWochentag SrcWochentag { get; set; }
        public List<vmToureintrag> SrcToureintraege { get; set; }


        public DragDataToureintrag(vmWochentag _Wochentag, List<vmToureintrag> _Toureintraege)
        {
            SrcWochentag = _Wochentag;
            // Keeps the caller's list reference, not a copy.
            SrcToureintraege = _Toureintraege;
        }
    }
}
