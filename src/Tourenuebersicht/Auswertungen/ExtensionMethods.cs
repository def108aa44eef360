/*
 * Extension that turns a GenericRowSet into a named DataTable inside a DataSet. It creates one
 * DataColumn per rowset column with its name and type, then copies every row value by value.
 */
using Sagede.OfficeLine.Data;
using System;
using System.Data;

namespace zenlera.Vending.Tourenuebersicht.Auswertungen
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Hängt dem Dataset eine Table an
        /// </summary>
        /// <param name="_DataSet"></param>
        /// <param name="_GenericRowSet"></param>
        /// <param name="_Tablename"></param>
        public static void AddGenericRowSetAsTable(this DataSet _DataSet, GenericRowSet _GenericRowSet, string _Tablename)
        {
            // A null rowset or a blank table name is rejected before any table is created, so the
            // DataSet is left unchanged.
            if (_GenericRowSet == null) throw new ArgumentNullException(nameof(_GenericRowSet), $"Das Quell-Rowset darf nicht NULL sein");
            if (string.IsNullOrWhiteSpace(_Tablename)) throw new ArgumentException($"Es muss ein gültiger Tablename angegeben werden", nameof(_Tablename));

            DataTable _newDatatable = new DataTable();
            _newDatatable.TableName = _Tablename;

            // add columns
            foreach (var column in _GenericRowSet.Columns)
                _newDatatable.Columns.Add(new DataColumn(column.Name, column.DataType));

            // now, copy the content
            foreach (GenericRow row in _GenericRowSet.Rows)
            {
                DataRow _dataRow = _newDatatable.NewRow();
                // Cells are matched by index, not by name, so the DataTable's column order mirrors
                // the rowset's.
                for (int i = 0; i < _GenericRowSet.Columns.Count; i++)
                    _dataRow[i] = row[i];

                _newDatatable.Rows.Add(_dataRow);
            }

            // If the DataSet already has a table with this name, Add throws after the whole copy
            // has been built.
            _DataSet.Tables.Add(_newDatatable);

        }
    }
}
