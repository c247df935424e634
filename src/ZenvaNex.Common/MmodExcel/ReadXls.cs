using System;
using System.Linq;
using System.Text;
using ZenvaNex.Common.MmodExcel.Validators;
using Microsoft.Office.Interop.Excel;

namespace ZenvaNex.Common.MmodExcel
{
    /// <summary>
    /// Provides a demension to the ExcelApi class, adds parsing of a excel table to a ExcelDataSheet
    /// </summary>
    public class ReadXls : ExcelApi
    {
        /// <summary>
        /// Perform various validations to see that the document follows a stricked structure
        /// And that all ids are provided AND that each id are unique.
        /// 
        /// may hurt performance!
        /// </summary>
        public bool UseValidation { get; set; }


        /// <summary>
        /// True or false whether there exists any validation errors
        /// </summary>
        public bool HasValidationError { get; private set; }
        
        /// <summary>
        /// Messages of validation, if there are any
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Ctor
        /// </summary>
        public ReadXls()
        {   // As default use validation, so that we by defaut crould not import any unwanted items
            UseValidation = true;
        }

        private Worksheet worksheet = null;
        /// <summary>
        /// Per-call state shared by GetData, GetHeader and OpenXlsAndGetData, so one instance
        /// cannot read two files at once.
        /// </summary>
        private ExcelDataColumnHeader idColumn = null;
        private ExcelDataColumnHeader crcColumn = null;
        private ExcelDataSheet excelDataSheet = null;

        /// <summary>
        /// Fetches data from a xls and populates a ExcelDataSheet
        /// This method opens the excel sheet (creates a session for itself)
        /// gets the header values
        /// gets the data
        /// Closes the workbook
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public ExcelDataSheet OpenXlsAndGetData(string fileName)
        {
            HasValidationError = false;
            ErrorMessage = string.Empty;

            // GetData must run before validation because it sets the worksheet, idColumn and
            // excelDataSheet fields used below. dataSheet and excelDataSheet are the same object.
            Workbook book = OpenXls(fileName);
            ExcelDataSheet dataSheet = GetData(book);
            if (UseValidation)
            {   
                ValidateExcelSheet(excelDataSheet);
                // Writes the Id and Crc values of every row back, starting at row 2 and at the Id
                // column (AY, 51, by default), then saves over the opened file.
                AddItemsToSpreadsheet(2, idColumn.DataIndex, worksheet, excelDataSheet.ConvertToMultidimensional(0, idColumn.ColumnIndex));
                SaveAs(fileName);
            }
            // Only the workbook is closed; the Excel process runs until Close, QuitXls or Dispose.
            book.Close();
            return dataSheet;
        }


        /// <summary>
        /// Fetches the data from an xls file
        /// </summary>
        /// <param name="book">a Opened sheet</param>
        /// <returns>ExcelDataSheet</returns>
        private ExcelDataSheet GetData(Workbook book)
        {
            if (book == null) throw new NullReferenceException("Excel workbook is not open");

            excelDataSheet = new ExcelDataSheet(true);
            // The data is on the active sheet
            {
                int headerRow = 1;
                worksheet = (Worksheet)book.ActiveSheet;
                if (worksheet.AutoFilter != null) worksheet.AutoFilterMode = false;
                // Read before GetHeader writes AY1 and AZ1, so rowCount and columnCount describe
                // the sheet as it was opened.
                object[,] data = GetUsedRange(worksheet);
                // The the header first, then the data
                GetHeader(worksheet);

                for (int k = (headerRow + 1); k <= rowCount; k++)
                {
                    ExcelDataRow row = excelDataSheet.NewExcelDataRow();

                    if (IsEmpty(data, k, columnCount)) continue;
                    int nodataCount = 0;

                    for (int j = 1; j <= columnCount; j++)
                    {
                        var col = row.Find(c => c.SourceColumnIndex == j);
                        if (col != null)
                        {
                            if (row.Count > nodataCount)
                            {
                                // Convert.ToString gives an empty string for an empty cell, so
                                // every value ends up as trimmed text.
                                var d = Convert.ToString(data[k, j]).Trim();
                                row[col.ColumnIndex].Value = string.IsNullOrEmpty(d) ? string.Empty : d;
                            } 
                            nodataCount++;
                        }
                    }
                    excelDataSheet.Add(row);
                }
       
            }
            
            return excelDataSheet;
        }


        /// <summary>
        /// Various validations
        /// </summary>
        /// <param name="excelDataSheet">All data from current excel file</param>
        public void ValidateExcelSheet(ExcelDataSheet excelDataSheet)
        {
            var validator = new ExcelValidator();

            // Only these checks and the error properties depend on UseValidation;
            // validator.Validate always runs.
            if (UseValidation)
            {
                StringBuilder sb = new StringBuilder();
                string errors = validator.ValidateIdColumns(excelDataSheet);
                // First of all ID Should be filled in. Otherwise all othber validations make no sence
                if (!string.IsNullOrEmpty(errors)) sb.AppendLine(errors);
                errors = validator.ValidateUniqueColumns(excelDataSheet);
                if (!string.IsNullOrEmpty(errors)) sb.AppendLine(errors);

                HasValidationError = sb.Length > 0;
                ErrorMessage = sb.ToString();
            }

            validator.Validate(excelDataSheet);
        }


        /// <summary>
        /// Reads the header row and maps each known column to its position in the sheet
        /// </summary>
        /// <param name="ws">the worksheet to read the header from</param>
        private void GetHeader(Worksheet ws)
        {
            // Write the Id and checksum headers into columns AY and AZ
            int headerRow = 1;
            // Headers are written before the columns are counted, so the header row always reaches
            // at least AZ. Every header cell from A up to the last used column must then be
            // filled, or the loop below throws.
            ws.get_Range(ws.Cells[headerRow, GetColumnNumber("AY")], ws.Cells[headerRow, GetColumnNumber("AY")]).Value2 = "Id";
            ws.get_Range(ws.Cells[headerRow, GetColumnNumber("AZ")], ws.Cells[headerRow, GetColumnNumber("AZ")]).Value2 = "Crc";
            int numberOfCols = GetColumnCount(ws);

            Range range = ws.get_Range("A1", GetExcelColumnName(numberOfCols) + headerRow);

            object[,] xlsArray = (object[,])range.Value2;
            for (int col = 1; col <= numberOfCols; col++)
            {
                string columnName = Convert.ToString(xlsArray[headerRow, col]);
                if (string.IsNullOrEmpty(columnName)) throw new NullReferenceException("Column header is missing, check so last columns are named id and crc");

                // Names match exactly and case sensitively. Unknown headers are ignored, and with
                // duplicates the last column wins.
                var columnHeader = excelDataSheet.Columns.Find(c => c.ColumnName == columnName);
                if (columnHeader != null)
                {

                    columnHeader.DataIndex = col;
                }
            }

            idColumn = excelDataSheet.Columns.Find(c => c.ColumnName == "Id");
            // Falls back to AY (51) and AZ (52), the cells written above.
            if (idColumn.DataIndex == -1) idColumn.DataIndex = GetColumnNumber("AY");
            crcColumn = excelDataSheet.Columns.Find(c => c.ColumnName == "Crc");
            if (crcColumn.DataIndex == -1) crcColumn.DataIndex = GetColumnNumber("AZ");

        }

     }

}
