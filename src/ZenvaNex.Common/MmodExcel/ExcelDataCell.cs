/*
 * Data cell holding a value, with its name and column position taken from a bound column header.
 */
using System;

namespace ZenvaNex.Common.MmodExcel {
    [Serializable]
    public class ExcelDataCell : ExcelCell {
        public string ColumnName {
            get {
                // Only ColumnName checks binding; ColumnIndex and SourceColumnIndex fail in their
                // own way when the header is null.
                if ( this._header == null)
                    throw new NullReferenceException( "Cell is not bound to column" );
                return this._header.ColumnName;
            }
        }

        public override int ColumnIndex {
            get {
                return this._header.ColumnIndex;
            }
        }

        public object Value { get; set; }

        /// <summary>
        /// Builds an unbound cell with row -1, so ColumnName throws until a header is supplied.
        /// </summary>
        public ExcelDataCell()
            : this( -1, null ) {
        }

        public ExcelDataCell( int row, ExcelDataColumnHeader header ) {
            this._rowIndex = row;
            this._header = header;
        }

        public override string ToString() {
            return this.ColumnName;
        }
    }
}
