/*
 * One-way WPF converter that turns a DateTime into a "Kalenderwoche WW/YYYY" label; null or
 * non-DateTime input gives null, and ConvertBack always throws.
 */
using System;
using System.Windows.Data;

namespace zenlera.Vending.Tourenuebersicht
{
  [ValueConversion(typeof(DateTime), typeof(String))]
  public class DateToKWStringConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
      if ((value != null) && (value is DateTime))
      {
        DateTime tempDate = (DateTime)value;
        tempDate = tempDate.Date;
        // Converts the date, with its time dropped, to a Julian day number using the Gregorian
        // formula; a is 1 for January and February, which moves them to the end of the previous
        // counting year.
        double a = Math.Floor((14.0 - tempDate.Month) / 12.0);
        double y = tempDate.Year + 4800 - a;
        double m = tempDate.Month + 12.0 * a - 3;
        double jdn = tempDate.Day + Math.Floor((153 * m + 2) / 5) + 365 * y
           + Math.Floor(y / 4) - Math.Floor(y / 100) + Math.Floor(y / 400) - 32045;
        // Reduces the day number to a day offset within the week-numbering year, so floor(d1 / 7)
        // + 1 is the week number.
        double d4 = (jdn + 31741 - (jdn % 7)) % 146097 % 36524 % 1461;
        double L = Math.Floor(d4 / 1460);
        double d1 = ((d4 - L) % 365) + L;
        int week = (int)Math.Floor(d1 / 7) + 1;

        // Week 1 that falls in December belongs to the next year, and week 52 or 53 in January
        // belongs to the previous year, so the printed year is the year of the week.
        int tempYear = tempDate.Year;
        if (week == 1 && tempDate.Month == 12)
          tempYear += 1;
        else if (week >= 52 && tempDate.Month == 1)
          tempYear -= 1;

        return string.Format("Kalenderwoche {0:D2}/{1}", week, tempYear);
      }
      else
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
