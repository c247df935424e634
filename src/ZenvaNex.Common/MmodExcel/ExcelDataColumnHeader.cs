/*
 * Column header cell in row 0 that names a column and maps it to a data index.
 */
using System;

namespace ZenvaNex.Common.MmodExcel {
    [Serializable]
    public class ExcelDataColumnHeader : ExcelCell {
        /// <summary>
        /// Stays -1 until set, and SourceColumnIndex then returns -1.
        /// </summary>
        private int _dataIndex = -1;
        private string _columnName;

        public int DataIndex {
            get {
                return this._dataIndex;
            }
            set {
                this._dataIndex = value;
            }
        }

        public override int ColumnIndex {
            get {
                return this._columnIndex;
            }
        }

        public string ColumnName {
            get {
                return this._columnName;
            }
        }

        public ExcelDataColumnHeader( int columnIndex, string columnName ) {
            this._rowIndex = 0;
            this._columnIndex = columnIndex;
            this._columnName = columnName;
            // The header is its own header, so the inherited SourceColumnIndex returns this
            // header's DataIndex.
            this._header = this;
        }

        public override string ToString() {
            return string.Format( "ColumnName {0}, DataIndex: {1}", this._columnName, this._dataIndex );
        }
    }
}
