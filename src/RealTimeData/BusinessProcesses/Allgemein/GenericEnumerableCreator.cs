/*
 * Builds a row set of consecutive integers as Key/Value pairs, driven by four required
 * business-process parameters. The first row's Value is formatted with CaptionFirstValue and every
 * later row's with Caption. The integer itself is used when a caption is blank. The total line is
 * an empty row, and Prepare and ValidateResult do nothing.
 */
using Sagede.OfficeLine.Shared.RealTimeData.BusinessProcesses;
using Sagede.Shared.RealTimeData.Common;
using Sagede.Shared.RealTimeData.Core;
using System;
using System.Linq;

namespace zenlera.Vending.RealTimeData.BusinessProcesses.Allgemein
{
    public class GenericEnumerableCreator : BusinessProcessBase
    {
        protected override string Name { get { return "GenericEnumerableCreator"; } }

        protected override RowSet GetData(RowSet rows)
        {
            // All four parameters must exist, even when their values are empty. A missing one
            // throws ArgumentNullException.
            BusinessProcessParameter start_value = Parameters.TryGetItem("StartValue") ?? throw new ArgumentNullException("StartValue");
            BusinessProcessParameter count = Parameters.TryGetItem("Count") ?? throw new ArgumentNullException("Count");

            BusinessProcessParameter caption = Parameters.TryGetItem("Caption") ?? throw new ArgumentNullException("Caption");
            BusinessProcessParameter caption_first_value = Parameters.TryGetItem("CaptionFirstValue") ?? throw new ArgumentNullException("CaptionFirstValue");

            // A value that is not numeric becomes 0, so a count of 0 yields an empty row set. A
            // negative count, or a range that would pass int.MaxValue, makes Enumerable.Range
            // throw.
            int nStartValue = start_value.Value.ToInt().GetValueOrDefault(0);
            int nCount = count.Value.ToInt().GetValueOrDefault(0);

            RowSet rs = new RowSet();

            var sCaption = caption.Value?.ToString();
            var sCaptionFirstValue = caption_first_value.Value?.ToString();

            // With StartValue 1, Count 3, CaptionFirstValue "{0} Monat" and Caption "{0} Monate",
            // the rows are (1, "1 Monat"), (2, "2 Monate") and (3, "3 Monate").
            foreach (var idx in Enumerable.Range(nStartValue, nCount))
            {
                Row ro = new Row();
                ro["Key"] = idx;

                if (idx == nStartValue) ro["Value"] = string.IsNullOrWhiteSpace(sCaptionFirstValue) ? null : string.Format(sCaptionFirstValue, idx);
                else ro["Value"] = string.IsNullOrWhiteSpace(sCaption) ? null : string.Format(sCaption, idx);

                // Falls back to the number when no caption applies or the formatted text is
                // whitespace, so Value is never empty.
                if (string.IsNullOrWhiteSpace(ro["Value"]?.ToString())) ro["Value"] = idx;

                rs.Add(ro);
            }

            return rs;
        }

        protected override Row GetTotalLine(RowSet originalData, RowSet handledData, RowSet totalLineData)
        {
            Row totalLine = new Row();
            return totalLine;
        }
        protected override void Prepare()
        {
        }

        protected override void ValidateResult(BusinessProcessResult result)
        {
        }
    }
}
