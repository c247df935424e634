/*
 * Pairs a field name with a row number.
 */
namespace ZenvaNex.Common.MmodExcel.Types {
    public class IdResult {
        public string FieldName { get; set; }
        public int ErrorRow { get; set; }

        public IdResult(string fieldName, int errorRow) {
            FieldName = fieldName;
            ErrorRow = errorRow;
        }
    }
}
