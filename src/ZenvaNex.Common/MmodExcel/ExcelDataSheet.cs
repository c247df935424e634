/*
 * Holds an Excel sheet in memory as a list of ExcelDataRow objects and a shared list of
 * ExcelDataColumnHeader objects, and can also fill the headers with a fixed 33-column layout. Rows
 * made by NewExcelDataRow receive the sheet's header list, and AddLogic stamps each row with its
 * position before storing it. A maintainer can reach the rows as a list, through the Rows array
 * copy or by int index. ConvertTo maps each row onto a new object by matching property names to
 * column names. ConvertToMultidimensional copies a block of cell values into a 2-D array, the
 * shape that spreadsheet range writes take.
 */
namespace ZenvaNex.Common.MmodExcel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Implements IList&lt;ExcelDataRow&gt; over _rows, while the public non-generic enumeration is
    /// IEnumerable&lt;int&gt;, so a plain foreach over the sheet does not yield rows; the row
    /// enumerator is reached through the interface or through Rows.
    /// </summary>
    [Serializable]
    public class ExcelDataSheet : IEnumerable<int>, IList<ExcelDataRow>, IDisposable
    {
        private List<ExcelDataColumnHeader> _headers;
        private List<ExcelDataRow> _rows;
        private int StartCountdown = 0;

        public ExcelDataSheet()
        {
            _rows = new List<ExcelDataRow>();
            _headers = new List<ExcelDataColumnHeader>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so both lists exist before InitHeader adds to
        /// _headers.
        /// </summary>
        public ExcelDataSheet(bool initHeader):this()
        {
            if (initHeader)
                InitHeader();
        }

        /// <summary>
        /// Does not chain to this(), so it creates both lists itself; maxElement only presets the
        /// row list capacity and does not limit how many rows can be added.
        /// </summary>
        public ExcelDataSheet(bool initHeader, int maxElement)
        {
            _rows = new List<ExcelDataRow>(maxElement);
            _headers = new List<ExcelDataColumnHeader>();

            if(initHeader)
                InitHeader();
        }

        #region Properities
        /// <summary>
        /// The getter returns a new array on each call, so changing the array does not touch the
        /// sheet; the setter replaces the list without renumbering the rows through SetRow.
        /// </summary>
        public ExcelDataRow[] Rows
        {
            get
            {
                return _rows.ToArray();
            }
            set
            {
                _rows = value.ToList();
            }
        }
        /// <summary>
        /// The same list instance is returned, so columns added through it are seen by every row
        /// that shares _headers.
        /// </summary>
        public List<ExcelDataColumnHeader> Columns
        {
            get
            {
                if (_headers == null)
                    throw new NullReferenceException("Column collection is missing");

                return _headers;
            }
        }
        public int Count
        {
            get { return _rows.Count; }
        }
        #endregion

        #region Auxiliary Functions
        /// <summary>
        /// Each header's index is taken from _headers.Count before the add, so indexes run 0 to 32
        /// in the order listed; ExcelValidator looks up "MaerkeNr", "Id" and "Crc" by name, so
        /// renaming them breaks validation.
        /// </summary>
        private void InitHeader()
        {
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "MaerkeNr"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Modell_Sort"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "ModellNr"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Modell"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "AarNr"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "AarNr_descr_ID"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "SystypNr"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xNr"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "x"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "x_descr_ID"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Pkt_x"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xxNr"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xx"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xx_descr_ID"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Pkt_xx"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Pkt_xxd"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xxxNr"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xxx"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xxx_descr_ID"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xxxxNr"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xxxx"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "xxxx_descr_ID"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Par_Prot"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Blink_Prot"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "OBD1_Prot"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "OBD2_Prot"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "ECU_Par"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "ECU_Blink"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "ECU_OBD"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Volym"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "NON_EU"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Id"));
            _headers.Add(new ExcelDataColumnHeader(_headers.Count, "Crc"));
        }
        #endregion

        /// <summary>
        /// The row receives the sheet's own header list, so a row made here belongs to this sheet's
        /// column layout.
        /// </summary>
        public ExcelDataRow NewExcelDataRow()
        {
            if (_headers == null)
                throw new NullReferenceException("The sheet doesn't contain any set columns");

            return new ExcelDataRow(_headers);
        }

        /// <summary>
        /// Only suppresses finalization; the row and header lists are left as they are.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #region Implementation of IEnumerable

        public IEnumerator<int> GetEnumerator()
        {
            for (int i = StartCountdown - 1; i >= 0; i--)
                yield return i;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Implementation of IList<T>

        /// <summary>
        /// SetRow receives the count before the add, so the first row gets 0, the second 1, and so
        /// on.
        /// </summary>
        public void AddLogic(ExcelDataRow row)
        {
            row.SetRow(_rows.Count);
            _rows.Add(row);
        }
        /// <summary>
        /// Anything that is not an ExcelDataRow is ignored without an error.
        /// </summary>
        public void Add(object obj)
        {
            if (obj is ExcelDataRow)
            {
                AddLogic(obj as ExcelDataRow);
            }
        }

        public void Clear()
        {
            if (_rows.Count > 0)
                _rows.Clear();
        }

        /// <summary>
        /// Converting a sheet to a ObjectToConvertTo object list
        /// </summary>
        /// <typeparam name="T">Return type of the method</typeparam>
        /// <param name="objectToConvertTo">Type of object to convert to, getter/setter properties will be mapped as field in the result Excel sheet</param>
        /// <returns></returns>
        public List<T> ConvertTo<T>(T objectToConvertTo)
        {
            // Defaults to case-sensitive name matching and leaves properties unset when a cell is
            // empty.
            return ConvertTo(objectToConvertTo, true, false);
        }

        /// <summary>
        /// Converting a sheet to a ObjectToConvertTo object list
        /// </summary>
        /// <typeparam name="T">Return type of the method</typeparam>
        /// <param name="objectToConvertTo">Type of object to convert to, getter/setter properties will be mapped as field in the result Excel sheet</param>
        /// <param name="caseSensitiveColumnNames">Bool value to check property names as case sensitive</param>
        /// <param name="setDefaultValuesIfNull">Bool value to set default value for property types - if true is set, string => string.empty, int => 0</param>
        /// <returns></returns>
        public List<T> ConvertTo<T>(T objectToConvertTo, bool caseSensitiveColumnNames,bool setDefaultValuesIfNull)
        {
            List<T> convertedElements = new List<T>();

            // Properties are read from the runtime type of the argument, which may be a subclass
            // of T; only that instance's type is used, never its values.
            Type tType = objectToConvertTo.GetType();
            PropertyInfo[] properties = tType.GetProperties();

            foreach (ExcelDataRow row in this.Rows)
            {
                // The type needs a public parameterless constructor for Activator.CreateInstance
                // to succeed.
                T inst = (T)Activator.CreateInstance(tType);

                foreach(var cell in row)
                {
                    // Searches the properties once per cell; with case-insensitive matching, a
                    // column "modellnr" fills a property "ModellNr".
                    var prop = properties.Where(p => caseSensitiveColumnNames ? p.Name == cell.ColumnName : p.Name.Equals(cell.ColumnName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    if(prop != null)
                    {
                        if(prop.CanWrite )
                        {
                            // A null cell and an empty string both count as empty here.
                            // Convert.ChangeType then turns, for example, the cell text "12" into
                            // 12 for an int property, and throws if the text does not parse.
                            if (!string.IsNullOrEmpty(Convert.ToString(cell.Value)))
                            {
                                prop.SetValue(inst, Convert.ChangeType(cell.Value, prop.PropertyType), null);
                            }
                            else if (setDefaultValuesIfNull)
                            {
                                // Only string and int get defaults; other property types stay at
                                // whatever the constructor set.
                                if (prop.PropertyType == typeof(string))
                                    prop.SetValue(inst, string.Empty, null);
                                else if (prop.PropertyType == typeof(int))
                                    prop.SetValue(inst, 0, null);
                            }
                        }
                    }
                }

                convertedElements.Add(inst);
            }

            return convertedElements;
        }

        /// <summary>
        /// Takes every row from startRow and every column from startColumn to the end; neither
        /// value may exceed the matching count.
        /// </summary>
        public object[,] ConvertToMultidimensional(int startRow, int startColumn)
        {
            int rowCount = this.Count;
            int columnCount = this.Columns.Count;

            // For example, 5 rows and 33 columns with startRow 1 and startColumn 0 give a 4 by 33
            // array.
            object[,] convertedRows = new object[rowCount - startRow, columnCount - startColumn];

            int rowCounter = 0;
            for (int i = startRow; i < rowCount; i++)
            {
                int columnCounter = 0;
                for (int j = startColumn; j < columnCount; j++)
                {
                    // Cells are reached by column position, so j follows the header order set in
                    // InitHeader.
                    convertedRows[rowCounter, columnCounter] = this[i][j].Value;

                    columnCounter++;
                }

                rowCounter++;
            }

            return convertedRows;
        }

        public int IndexOf(ExcelDataRow item)
        {
            return _rows.IndexOf(item);
        }

        public void Insert(int index, ExcelDataRow item)
        {
            _rows.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _rows.RemoveAt(index);
        }

        /// <summary>
        /// Only the upper bound is checked here; a negative index reaches List&lt;T&gt;, which
        /// throws its own exception.
        /// </summary>
        public ExcelDataRow this[int index]
        {
            get
            {
                if (_rows.Count > index)
                    return _rows[index];
                else
                    throw new IndexOutOfRangeException("This element doesn't exists");
            }
            set
            {
                if (_rows.Count > index)
                    _rows[index] = value;
                else
                    throw new IndexOutOfRangeException("This element doesn't exists");
            }
        }

        #endregion

        #region Implementation of ICollection<T>
        /// <summary>
        /// Unlike AddLogic, this interface path stores the row without calling SetRow.
        /// </summary>
        void ICollection<ExcelDataRow>.Add(ExcelDataRow item)
        {
            _rows.Add(item);
        }

        void ICollection<ExcelDataRow>.Clear()
        {
            _rows.Clear();
        }

        public bool Contains(ExcelDataRow item)
        {
            return _rows.Contains(item);
        }

        public void CopyTo(ExcelDataRow[] array, int arrayIndex)
        {
            _rows.CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(ExcelDataRow item)
        {
            return _rows.Remove(item);
        }
        #endregion

        #region Implementation of IEnumerable<ExcelDataRow>

        IEnumerator<ExcelDataRow> IEnumerable<ExcelDataRow>.GetEnumerator()
        {
            // Enumerates a snapshot array, so changing the sheet during a foreach over its rows
            // does not throw.
            ExcelDataRow[] rows = Rows;

            foreach (var item in rows)
            {
                yield return item;
            }
        }
        #endregion
    }
}
