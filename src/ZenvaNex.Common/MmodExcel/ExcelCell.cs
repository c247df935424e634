/*
 * Base for spreadsheet cells: keeps row and column positions and a link to a column header.
 */
using System;

namespace ZenvaNex.Common.MmodExcel {
    [Serializable]
    public abstract class ExcelCell {
        protected ExcelDataColumnHeader _header;
        protected int _columnIndex = -1;
        protected int _rowIndex = -1;

        public abstract int ColumnIndex { get; }

        public int RowIndex {
            get {
                return this._rowIndex;
            }
            set {
                this._rowIndex = value;
            }
        }

        /// <summary>
        /// Reads the header's DataIndex, so a cell without a header throws here.
        /// </summary>
        public int SourceColumnIndex {
            get {
                return this._header.DataIndex;
            }
        }

        protected ExcelCell() {
        }
    }
}
