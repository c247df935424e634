using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZenvaNex.Common.MmodExcel
{
    /// <summary>
    /// A row in the excel file.
    /// </summary>
    [Serializable()]
    public class ExcelDataRow : System.Collections.Generic.List<ExcelDataCell>
    {

        /// <summary>
        /// Gets the column cells of the row.
        /// </summary>
        public System.Collections.Generic.List<ExcelDataCell> Cells
        {
            // Returns the row itself, not a copy, so changes made through Cells change this row.
            get { return this; }
        }

        /// <summary>
        /// Only the header constructor sets this; a row built with the parameterless constructor
        /// keeps it null.
        /// </summary>
        private System.Collections.Generic.List<ExcelDataColumnHeader> _headers;

        /// <summary>
        /// Initializes an instance of ExcelDataRow.
        /// </summary>
        public ExcelDataRow()
            : base()
        {
        }


        /// <summary>
        /// Sets the given row to each of the column cells
        /// </summary>
        /// <param name="row">row to be set</param>
        public void SetRow(int row)
        {
            foreach (ExcelDataCell cell in this)
            {
                cell.RowIndex = row;
            }
        }
        /// <summary>
        /// Initializes an instance of ExcelDataRow
        /// </summary>
        /// <param name="headers">The column headers of the row.</param>
        public ExcelDataRow(System.Collections.Generic.List<ExcelDataColumnHeader> headers)
            : base(headers.Count)
        {
            this._headers = headers;

            for (int i = 0; i < headers.Count; i++)
            {
                // Every cell is created with -1 as its first argument; SetRow later assigns the
                // actual RowIndex.
                Add(new ExcelDataCell(-1, headers[i]));
            }
        }
        /// <summary>
        /// Gets and sets the value of the cell at the specified column.
        /// </summary>
        /// <param name="columnName">The name of the column.</param>
        public ExcelDataCell this[string columnName]
        {
            get
            {
                // Names match exactly and case-sensitively, and the first match wins when names
                // repeat. A missing name throws instead of returning null.
                ExcelDataCell cell = Find(c => c.ColumnName == columnName);
                if (cell == null)
                    throw new System.NullReferenceException("Cell with this name doesn't exist");
                return cell;
            }
            set
            {
                ExcelDataCell cell = Find(c => c.ColumnName == columnName);
                if (cell == null)
                    throw new System.NullReferenceException("Cell with this name doesn't exist");
                // The setter only changes the Value of an existing cell; it never adds a cell.
                cell.Value = value;
            }
        }

        /// <summary>
        /// Converts the string array into the given class, with option for case sensitive match of clas name match
        /// </summary>
        /// <typeparam name="T">Called class is not required to set - default on instance call</typeparam>
        /// <param name="objectToConvertTo">Instance of the class with same type as excel cells into which this methods load the values</param>
        /// <returns>Generic type instance with the loaded properties</returns>
        public T ConvertTo<T>(T objectToConvertTo)
        {
            // Defaults are case-sensitive name matching and no default values for empty cells.
            return ConvertTo<T>(objectToConvertTo, true, false);
        }

        /// <summary>
        /// Converts the string array into the given class, with option for case sensitive match of clas name match
        /// </summary>
        /// <typeparam name="T">Called class is not required to set - default on instance call</typeparam>
        /// <param name="objectToConvertTo">Instance of the class with same type as excel cells into which this methods load the values</param>
        /// <param name="caseSensitiveColumnNames">True if property names must match the Excel cell name</param>
        /// <param name="setDefaultValuesIfNull">True if properties should be set to default values if no value is present in excel sheet.
        ///                                      It applies to strings and int.
        /// </param>
        /// <returns>Generic type instance with the loaded properties</returns>
        public T ConvertTo<T>(T objectToConvertTo, bool caseSensitiveColumnNames, bool setDefaultValuesIfNull)
        {
            // The argument supplies only its runtime type; its values are not copied. A new
            // instance is built, so that type needs a public parameterless constructor.
            Type typeOfClass = objectToConvertTo.GetType();
            var propsOfClass = typeOfClass.GetProperties();

            T instanceOfClass = (T)Activator.CreateInstance(typeOfClass);
            

            foreach (ExcelDataCell cell in this.Cells)
            {
                // When matching ignores case, the first property whose name matches is used.
                var correspondingProp = (from p in propsOfClass where (caseSensitiveColumnNames ? (p.Name == cell.ColumnName) : (p.Name.Equals(cell.ColumnName, StringComparison.OrdinalIgnoreCase))) select p).FirstOrDefault();
                if (correspondingProp != null)
                {
                    if (correspondingProp.CanWrite)
                    {
                        

                        // A null cell value, or one whose string form is empty, is skipped. The
                        // property then keeps its constructor value unless defaults are requested.
                        if (!string.IsNullOrEmpty(Convert.ToString(cell.Value)))
                        {
                            // ChangeType converts the value to the property type, e.g. "42"
                            // becomes 42 for an int property. A value that cannot be converted
                            // throws.
                            correspondingProp.SetValue(instanceOfClass, Convert.ChangeType(cell.Value, correspondingProp.PropertyType), null);
                        }
                        else if (setDefaultValuesIfNull)
                        {
                            // Only string and int properties receive defaults; other types keep
                            // their constructor values.
                            if (correspondingProp.PropertyType == typeof(string))
                                correspondingProp.SetValue(instanceOfClass, string.Empty, null);
                            else if (correspondingProp.PropertyType == typeof(int))
                                correspondingProp.SetValue(instanceOfClass, 0, null);
                        }
                        
                    }
                }
            }
            return instanceOfClass;
        }


        public override string ToString()
        {
            return "ExcelDataRow";
        }



    }
}
