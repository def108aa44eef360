/*
 * A DataColumn that also carries presentation data. The constructor sets the name, type and
 * caption on the base column, and keeps a Fach value, a format string and two style keys as
 * read-only properties.
 */
using System;
using System.Data;

namespace zenlera.Vending.Tourenuebersicht
{
    public class DataColumnExt : DataColumn
    {
      public String FormatString { get; private set; }
      public String HeaderStyleKey { get; private set; }
      public String StyleKey { get; private set; }
      public String Fach { get; private set; }

      public DataColumnExt(String _ColumnName, Type _Type, String _Fach, String _HeaderText, String _FormatString, String _HeaderStyleKey, String _StyleKey)
      {
        ColumnName = _ColumnName;
        DataType = _Type;
        Fach = _Fach;
        Caption = _HeaderText;
        FormatString = _FormatString;
        HeaderStyleKey = _HeaderStyleKey;
        StyleKey = _StyleKey;
      }
    }
}
