/*
 * Parses the PA product records: PA1 holds a selection's price, capacities and levels, and PA2 to
 * PA5 each parse one further element list with sales, test-vend, free-vend and sold-out counters.
 * Every constructor reads its elements strictly in field order from the LineReader it is given.
 * PA1 keeps a slot for each of the other four, but its constructor sets them to null. They stay
 * null until other code assigns instances built from their own lines.
 */
using System;

namespace zenlera.Vending.EVADTSImport
{
    public class PA1
    {
        public string ID;
        public decimal? Price;
        public string Identification;
        public int? MaxCapacity;
        public int? StandardFillingLevel;
        public int? DispenseQuantity;
        public int? SelectionStatus;
        public int? CurrProductLevel;
        public int? MinProductLevel;
        public PA2 PA2;
        public PA3 PA3;
        public PA4 PA4;
        public PA5 PA5;

        public PA1(LineReader _Reader)
        {
            ID = _Reader.GetElement();
            // Price goes through ToEVADecimal, while the six capacity, quantity, status and level
            // fields below are parsed as nullable ints.
            Price = _Reader.GetElement().ToEVADecimal();
            Identification = _Reader.GetElement();
            MaxCapacity = _Reader.GetElement().ToInt();
            StandardFillingLevel = _Reader.GetElement().ToInt();
            DispenseQuantity = _Reader.GetElement().ToInt();
            SelectionStatus = _Reader.GetElement().ToInt();
            CurrProductLevel = _Reader.GetElement().ToInt();
            MinProductLevel = _Reader.GetElement().ToInt();

            // The constructor reads only the nine PA1 elements; the linked records are not filled
            // here.
            PA2 = null;
            PA3 = null;
            PA4 = null;
            PA5 = null;
        }
    }

    public class PA2
    {
        public int? RealSalesInitNumber;
        public decimal? RealSalesInitValue;
        public int? RealSalesResetNumber;
        public decimal? RealSalesResetValue;
        public int? DiscSalesInitNumber;
        public decimal? DiscSalesInitValue;
        public int? DiscSalesResetNumber;
        public decimal? DiscSalesResetValue;
        public int? SurcSalesInitNumber;
        public decimal? SurcSalesInitValue;
        public int? SurcSalesResetNumber;
        public decimal? SurcSalesResetValue;

        public PA2(LineReader _Reader)
        {
            // Twelve elements fall into three groups: real, discounted and surcharged sales. Each
            // group is init count, init value, reset count, reset value, so every count precedes
            // its value.
            RealSalesInitNumber = _Reader.GetElement().ToInt();
            RealSalesInitValue = _Reader.GetElement().ToEVADecimal();
            RealSalesResetNumber = _Reader.GetElement().ToInt();
            RealSalesResetValue = _Reader.GetElement().ToEVADecimal();
            DiscSalesInitNumber = _Reader.GetElement().ToInt();
            DiscSalesInitValue = _Reader.GetElement().ToEVADecimal();
            DiscSalesResetNumber = _Reader.GetElement().ToInt();
            DiscSalesResetValue = _Reader.GetElement().ToEVADecimal();
            SurcSalesInitNumber = _Reader.GetElement().ToInt();
            SurcSalesInitValue = _Reader.GetElement().ToEVADecimal();
            SurcSalesResetNumber = _Reader.GetElement().ToInt();
            SurcSalesResetValue = _Reader.GetElement().ToEVADecimal();
        }
    }

    public class PA3
    {
        public int? TestVendsInitNumber;
        public decimal? TestVendsInitValue;
        public int? TestVendsResetNumber;
        public decimal? TestVendsResetValue;

        public PA3(LineReader _Reader)
        {
            // Four elements are read: init count and value, then reset count and value.
            TestVendsInitNumber = _Reader.GetElement().ToInt();
            TestVendsInitValue = _Reader.GetElement().ToEVADecimal();
            TestVendsResetNumber = _Reader.GetElement().ToInt();
            TestVendsResetValue = _Reader.GetElement().ToEVADecimal();
        }
    }

    public class PA4
    {
        public int? FreeVendsInitNumber;
        public decimal? FreeVendsInitValue;
        public int? FreeVendsResetNumber;
        public decimal? FreeVendsResetValue;
        public int? FreeVendsWithoutCupsInitNumber;
        public int? FreeVendsWithoutCupsResetNumber;

        public PA4(LineReader _Reader)
        {
            // The first four elements follow PA2's count-then-value pairs; the last two are counts
            // with no value.
            FreeVendsInitNumber = _Reader.GetElement().ToInt();
            FreeVendsInitValue = _Reader.GetElement().ToEVADecimal();
            FreeVendsResetNumber = _Reader.GetElement().ToInt();
            FreeVendsResetValue = _Reader.GetElement().ToEVADecimal();
            FreeVendsWithoutCupsInitNumber = _Reader.GetElement().ToInt();
            FreeVendsWithoutCupsResetNumber = _Reader.GetElement().ToInt();
        }
    }

    public class PA5
    {
        public DateTime? SoldOutDateTime;
        public int? SoldOutSelectedResetNumber;

        public PA5(LineReader _Reader)
        {
            // The date and time take two elements, followed by one count, so PA5 reads three
            // elements.
            SoldOutDateTime = AppCore.FromEVADTSDateTime(_Reader.GetElement(), _Reader.GetElement());
            SoldOutSelectedResetNumber = _Reader.GetElement().ToInt();
        }
    }
}
