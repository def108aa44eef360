/*
 * Tests the EVA-DTS readers. LineReader splits a segment at '*' into its tag and its elements, and
 * each record class reads those elements in order into typed properties. Money values go through
 * ToEVADecimal, which scales the integer text by the static AppCore.DecimalPosition. Dates and
 * times go through AppCore.FromEVADTSDateTime, and event codes through
 * AppCore.EventInfoDictionary.
 */
using System;
using zenlera.Vending.EVADTSImport;
using Xunit;

namespace zenlera.Vending.Tests
{
    // EVA-DTS record classes reading their segments (AppCore.DecimalPosition is static: one class, run in sequence).
    public class EvaDtsTests
    {
        /// <summary>
        /// Builds a reader for one segment; a trailing CR LF is accepted.
        /// </summary>
        private static LineReader R(string _Segment) => new LineReader(_Segment);

        [Fact]
        public void EveryRecordTypeReadsItsSegment()
        {
            // Price text 150 becomes 1.50 because two decimal places are implied.
            var pa1 = new PA1(R("PA1*1*150*COLA*20*18*1*0*12*2\r\n"));
            Assert.Equal(("1", 1.50m, "COLA", 20, 12, 2), (pa1.ID, pa1.Price, pa1.Identification, pa1.MaxCapacity, pa1.CurrProductLevel, pa1.MinProductLevel));
            var pa2 = new PA2(R("PA2*120*18000*15*2250*0*0*0*0*0*0*0*0"));
            Assert.Equal((120, 180.00m, 15, 22.50m), (pa2.RealSalesInitNumber, pa2.RealSalesInitValue, pa2.RealSalesResetNumber, pa2.RealSalesResetValue));
            var pa3 = new PA3(R("PA3*2*300*0*0"));
            Assert.Equal((2, 3.00m), (pa3.TestVendsInitNumber, pa3.TestVendsInitValue));
            var pa4 = new PA4(R("PA4*1*150*0*0*0*0"));
            Assert.Equal((1, 1.50m, 0), (pa4.FreeVendsInitNumber, pa4.FreeVendsInitValue, pa4.FreeVendsWithoutCupsResetNumber));
            // A six-digit date and a four-digit time are combined into one DateTime.
            var pa5 = new PA5(R("PA5*230115*1430*3"));
            Assert.Equal((new DateTime(2023, 1, 15, 14, 30, 0), 3), (pa5.SoldOutDateTime, pa5.SoldOutSelectedResetNumber));
            // The trailing empty element is read as an empty UserDefinedField, not as null.
            var pa6 = new PA6(R("PA6*1*Cola 0,33l*1*2*0*"));
            Assert.Equal(("Cola 0,33l", PA6.StatusEnum.Anytime, PA6.FreeVendEnum.NoFreeVend, ""), (pa6.Text, pa6.Status, pa6.FreeVend, pa6.UserDefinedField));
            var va3 = new VA3(R("VA3*300*2*0*0"));
            Assert.Equal((3.00m, 2, 0m, 0), (va3.FreeVendInitValue, va3.FreeVendInitNumber, va3.FreeVendResetValue, va3.FreeVendResetNumber));
            // The event code is looked up in EventInfoDictionary, and the entry's Title is
            // compared.
            var ea1 = new EA1(R("EA1*EGS*230115*0815*5*0*"));
            Assert.Equal(("Door Open", new DateTime(2023, 1, 15, 8, 15, 0), 5), (ea1.EventInfo.Title, ea1.DateTime, ea1.DurationMin));
            // The empty element between '**' keeps its position, so '1' after it is read as the
            // active flag, true.
            var ea2 = new EA2(R("EA2*EAR*1*7**1*0"));
            Assert.Equal(("Comm error", 1, 7, true), (ea2.EventInfo.Title, ea2.EventsResetNumber, ea2.EventsInitNumber, ea2.IsEventActive));
            var ea3 = new EA3(R("EA3*42*230115*1430*T1*230108*0900*T1**40*12"));
            Assert.Equal((42, new DateTime(2023, 1, 15, 14, 30, 0), "T1", new DateTime(2023, 1, 8, 9, 0, 0), 40, 12),
                (ea3.ReadsWithResetInitNumber, ea3.DateTime, ea3.TerminalID, ea3.DateTimeLastReadout, ea3.ReadoutsInitNumber, ea3.ResetsInitNumber));
            var ea7 = new EA7(R("EA7*0*3"));
            Assert.Equal((0, 3), (ea7.PowerOutageResetNumber, ea7.PowerOutageInitNumber));
            var ma5 = new MA5(R("MA5*SEL1*CFG*A*B*C*D*E*F*G*H*I"));
            Assert.Equal(("SEL1", "CFG", "I"), (ma5.ID, ma5.ConfigData, ma5.Field10));
            // The CRC element is parsed as hexadecimal.
            Assert.Equal(0x1A2B, new G85(R("G85*1A2B")).CRC16);
            // Checks how many event entries AppCore has loaded.
            Assert.Equal(437, AppCore.EventInfoDictionary.Count);
        }

        [Fact]
        public void ShortSegmentsGiveNullPastTheEnd()
        {
            var reader = new LineReader("PA1*2**x\r\n");
            // An empty element between two '*' reads as an empty string; past the last element,
            // GetElement returns null.
            Assert.Equal(("PA1", "2", "", "x", null), (reader.Tag, reader.GetElement(), reader.GetElement(), reader.GetElement(), reader.GetElement()));
            var pa1 = new PA1(R("PA1*2*120"));
            Assert.Equal((1.20m, null, null), (pa1.Price, pa1.Identification, pa1.MinProductLevel));
            // A bare tag gives null for money values but 0 for the CRC.
            Assert.Null(new PA2(R("PA2")).RealSalesInitValue);
            Assert.Equal(0, new G85(R("G85")).CRC16);
        }

        [Fact]
        public void SuffixedEventCodeTakesItsBaseEntry()
        {
            // A code with an underscore suffix resolves to the entry of its base code. An unknown
            // base code gives null.
            Assert.Same(AppCore.EventInfoDictionary["EAU"], new EA2(R("EA2*EAU_000C*1*1**0*0")).EventInfo);
            Assert.Null(new EA1(R("EA1*XYZ_1*230115")).EventInfo);
        }

        [Fact]
        public void InvalidSegmentsThrow()
        {
            // A PA6 segment cut short after the third element throws InvalidOperationException;
            // non-hex CRC text throws FormatException.
            Assert.Throws<InvalidOperationException>(() => new PA6(R("PA6*1*Cola*1")));
            Assert.Throws<FormatException>(() => new G85(R("G85*XYZ")));
        }

        [Fact]
        public void ToEVADecimalUsesTheDecimalPosition()
        {
            try
            {
                // '-150' scales to -1.5, while text with a comma or only a blank yields null.
                Assert.Equal((-1.5m, null, null), ("-150".ToEVADecimal(), "1,5".ToEVADecimal(), " ".ToEVADecimal()));
                // DecimalPosition is static and shared, so the finally block restores 2 for the
                // other tests.
                AppCore.DecimalPosition = 0;
                Assert.Equal(150m, "150".ToEVADecimal());
                AppCore.DecimalPosition = 3;
                Assert.Equal(0.150m, "150".ToEVADecimal());
            }
            finally { AppCore.DecimalPosition = 2; }
        }

        [Fact]
        public void FromEVADTSDateTimeReadsShortAndLongForms()
        {
            // An eight-digit date with a six-digit time keeps the seconds, and a six-digit date
            // takes a two-digit year. A time shorter than four digits is dropped, leaving
            // midnight. An invalid month or an all-zero date gives null.
            Assert.Equal(new DateTime(2023, 1, 15, 14, 30, 5), AppCore.FromEVADTSDateTime("20230115", "143005"));
            Assert.Equal(new DateTime(2023, 1, 15), AppCore.FromEVADTSDateTime("230115", "14"));
            Assert.Null(AppCore.FromEVADTSDateTime("231315", "1430"));
            Assert.Null(AppCore.FromEVADTSDateTime("000000", null));
        }
    }
}
