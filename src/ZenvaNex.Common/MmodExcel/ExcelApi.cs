using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ZenvaNex.Common.MmodExcel.Types;
using System.Threading;

namespace ZenvaNex.Common.MmodExcel
{
    /// <summary>
    /// Class for working with excel documents
    /// Use:
    ///     - OpenXls to open an excel file
    ///     - CreateXls to create an empty excel file write the data you want and then call SaveAs
    /// </summary>
    public class ExcelApi : IDisposable
    {
        private ApplicationClass _excel;
        protected int rowCount;
        protected int columnCount;
        /// <summary>
        /// Excel processes seen before each start; StartXls uses them to pick out the process it
        /// created.
        /// </summary>
        private List<Process> processes;
        /// <summary>
        /// -1 means no process of ours was identified, and QuitXls then kills nothing.
        /// </summary>
        public int ExcelProcessId { get; private set; } 
        protected List<string> sheets;

        /// <summary>
        /// Ctor
        /// </summary>
        public ExcelApi()
        {
            processes = new List<Process>();
            ExcelProcessId = -1;
        }

        /// <summary>
        /// Starts a new Excel instance and records its process id. Processes named excel are listed
        /// before and after the start. An id that is absent from the before list is taken as the
        /// new instance, and if several appear, the last one found wins. The before list keeps
        /// growing across calls, and ExcelProcessId is only overwritten here, never reset.
        /// </summary>
        private void StartXls()
        {
            Process p = null;
            try
            {
                /// Get all excel processes before starting the new one that way we can check
                /// whenever there are allready some processes running ( if the user opened a xls and then tries to 
                /// open the same file again our code will notice that the file is allready open. In that way the 
                /// User won't need to close the open file so we want our software to behave like exel)
                
                Process[] processesBefore = Process.GetProcessesByName("excel");
                for (int i = 0; i < processesBefore.Length; i++)
                {
                    processes.Add(processesBefore[i]);
                }
                // Create new instance of excel
                _excel = new ApplicationClass();
                // Gives the new process time to appear in the process list. If it shows up later
                // than this, no id is recorded and QuitXls will not kill it.
                Thread.Sleep(50);
                Process[] processesAfter = Process.GetProcessesByName("excel");
                for (int i = 0; i < processesAfter.Length; i++)
                {
                    Process process = processesAfter[i];
                    // Compares by Id because every GetProcessesByName call returns new Process
                    // objects.
                    if (processes.Find(pr => pr.Id == process.Id) == null)
                    {
                        this.ExcelProcessId = process.Id;
                        p = process;
                    }
                }
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                // Only the Process handle is released here. The Excel process keeps running, and
                // its id stays in ExcelProcessId for QuitXls.
                if (p != null)
                {
                    p.Close();
                    p.Dispose();
                    p = null;
                }   
            }

        }
        /// <summary>
        /// Create new instance of excel and open the given workbook
        /// </summary>
        /// <returns></returns>
        public Workbook OpenXls(string fileName)
        {
            StartXls();
            Workbook book = null;
            try
            {
                // Hidden and with alerts off, so no dialog can block the automated session. With
                // alerts off, SaveAs also overwrites an existing file without asking.
                _excel.Visible = false;
                _excel.ScreenUpdating = false;
                _excel.DisplayAlerts = false;
                // Only the file name is passed; Missing.Value leaves every other open option at
                // Excel's default.
                book = _excel.Workbooks.Open(fileName, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value, 
                                                Missing.Value);
                return book;
            }
            catch (Exception er)
            {
                throw er;
            }
        }

        /// <summary>
        /// Creates a new workbook and returns its first sheet
        /// </summary>
        /// <returns></returns>
        public Worksheet CreateXls()
        {
            StartXls();
            Workbook book = null;
            try
            {
                _excel.Visible = false;
                _excel.ScreenUpdating = false;
                _excel.DisplayAlerts = false;
                book = _excel.Workbooks.Add(1);
                Worksheet ws = (Worksheet)book.Sheets[1];
                return ws;
            }
            catch (Exception er)
            {
                throw er;
            }
      
        }

        /// <summary>
        /// Adds more sheets to an existing workbook
        /// </summary>
        /// <param name="name"></param>
        public Worksheet AddSheet(string name)
        {
            // Only the first open workbook is ever used, both here and in SaveAs.
            if (_excel == null || _excel.Workbooks == null || _excel.Workbooks.Count < 1) throw new Exception("No WoorkBook exists, use CreateXls before calling this method");
            Workbook book = _excel.Workbooks[1];
            
            // Passing the last sheet as After appends the new sheet at the end.
            object sheet = book.Sheets.Add(Type.Missing, book.Sheets[book.Sheets.Count], 1, Type.Missing);
            (sheet as Worksheet).Name = name;

            return sheet as Worksheet;

        }
        /// <summary>
        /// Saves the first workbook as excel file
        /// </summary>
        /// <param name="filename"></param>
        public void SaveAs(string filename)
        {
            // An empty name throws NullReferenceException rather than an argument exception, so
            // callers that catch must expect that type.
            if (string.IsNullOrEmpty(filename)) throw new NullReferenceException("Filename is missing, or empty");
            FileInfo info = new FileInfo(filename);
            // The extension check is case sensitive, so ".XLS" is rejected.
            if (info.Extension != ".xls" && info.Extension != ".xlsx") throw new Exception("Filename is wrong, incorrect extension");
            Workbook book = _excel.Workbooks[1];
            // .xls is saved in the Excel 97-2003 format, and .xlsx in the default workbook format.
            XlFileFormat format = XlFileFormat.xlExcel8;
            if (info.Extension == ".xlsx") format = XlFileFormat.xlWorkbookDefault;
            book.SaveAs(filename, format, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        /// <summary>
        /// Gets a specific worksheet by the name
        /// </summary>
        /// <param name="book"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public Worksheet OpenSheet(Workbook book, string sheetName)
        {
            Sheets sheets = book.Worksheets;

            foreach (Worksheet ws in sheets)
            {
                if (ws.Name == sheetName) return ws;
            }

            return null;
        }

        /// <summary>
        /// Closes the excel session
        /// </summary>
        public void Close()
        {
            QuitXls();
        }

        /// <summary>
        /// Shuts down the excel session (ends the process)
        /// </summary>
        /// <returns></returns>
        public bool QuitXls()
        {
            // Returns true at once when no session is open, so repeated calls do nothing.
            if (_excel == null) return true;
            Process p = null;
            _excel.Quit();
            _excel.Wait(50);
            // Cleared before the kill, so a later call returns true at once even if the kill below
            // throws.
            _excel = null;
            try
            {
                // See if we have created a specific process id, then kill that process
                if (ExcelProcessId > -1)
                {
                    // GetProcessById throws when no process has that id any more. That lands in
                    // the catch and returns false, and _excel is already null by then.
                    p = Process.GetProcessById(ExcelProcessId);
                    if (!p.HasExited)
                    {   // A process does not always terminate itself when excel quits
                        p.Kill();
                        p.WaitForExit(100);
                    }
                    Thread.Sleep(10);
                    p.Close();
                    p.Dispose();
                    p = null;
                }
               
                return true;
            }
            catch (Exception)
            {
                // The Process has allready ended
                return false;
            }

        }

        /// <summary>
        /// Activates the active worksheet of the excel session
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        public Worksheet Activate(Workbook workbook)
        {
            Worksheet ws;
            try
            {
                // Uses the application's active sheet. Any error is printed to the console and
                // null is returned.
                ws = (Worksheet)_excel.ActiveSheet;
                ws.Activate();
                return ws;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Converts a column number to a column letter
        /// </summary>
        /// <param name="nCol"></param>
        /// <returns></returns>
        public string GetExcelColumnName(int nCol)
        {
            // Bijective base 26 with no zero digit: index 0 of letters is filler, so 1 maps to A.
            // Example: 28 gives mod 2 = B, then (28 - 2) / 26 = 1 = A, so the result is "AB". 52
            // gives mod 0, taken as 26 = Z, then (52 - 26) / 26 = 1, so the result is "AZ". Zero
            // or negative input returns an empty string.
            string letters = "0ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string res = string.Empty;
            while (nCol > 26)
            {
                int mod = nCol % 26;
                // A remainder of 0 means the digit is Z, so 26 is taken off before dividing.
                if (mod == 0) mod = 26;
                nCol = (nCol - mod) / 26;
                res = letters[mod] + res;
            }
            if (nCol != 0)
                res = letters[nCol] + res;

            return res;
        }


        /// <summary>
        /// Gets the number of a column from its upper case letters
        /// A -> 1
        /// AA -> 27
        /// SM -> 507
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetColumnNumber(string name)
        {
            // Reads the letters as base-26 digits from the right. Example: "AY" = 1 * 26 + 25 =
            // 51, and "AZ" = 52. Only upper case A to Z give meaningful results. Other characters
            // are not rejected, and an empty name returns 0.
            int number = 0;
            int pow = 1;
            for (int i = name.Length - 1; i >= 0; i--)
            {
                number += (name[i] - 'A' + 1) * pow;
                pow *= 26;
            }
            return number;
        }

        /// <summary>
        /// Adds a spreadsheet from a starting location(ROW/COLUMN)
        /// Example AddItemsToSpreadsheet(2, 1, ws, items), will add the array items to ws at
        /// Row  = 2, Col = 1 and then fill any other columns or rows with the rest of the items in the
        /// array.
        /// </summary>
        /// <param name="startRow">The starting row, the first items in the first array will start adding to this col</param>
        /// <param name="startColumn">The starting col, the first items in the first array will start adding to this row</param>
        /// <param name="ws">The worksheet where you want to add items</param>
        /// <param name="items">The items</param>
        public void AddItemsToSpreadsheet(int startRow, int startColumn, Worksheet ws, object[,] items)
        {
            // Cells are 1-based, and the far corner follows from the array size. Example: start
            // 2,1 with a 3 x 4 array fills rows 2 to 4 and columns 1 to 4 in one write.
            object a1 = ws.Cells[startRow, startColumn];
            int numRows = items.GetLength(0);
            int numCols = items.GetLength(1);
            object a2 = ws.Cells[startRow + numRows - 1, startColumn + numCols - 1];
          
            ws.Range[a1, a2].Value2 = items;
        }

        /// <summary>
        /// Adds a single item to a spreadsheet
        /// </summary>
        /// <param name="row">Row where the item should be added</param>
        /// <param name="column">Column where the item should be added</param>
        /// <param name="ws">The worksheet where you add the item</param>
        /// <param name="item">The item to be added</param>
        public void AddItemToSpreadsheet(int row, int column, Worksheet ws, string item)
        {
            ((Range)ws.Cells[row, column]).Value2 = item;
        }

        /// <summary>
        /// Adds a single item to a spread
        /// </summary>
        /// <param name="row">Row where the item should be added</param>
        /// <param name="column">Column where the item should be added</param>
        /// <param name="ws">The worksheet where you add the item</param>
        /// <param name="item">The item to be added</param>
        public void AddItemToSpreadsheet(int row, int column, Worksheet ws, string item, bool bold, bool Italic)
        {
            Range r = ((Range)ws.Cells[row, column]);
            r.Value2 = item;
            r.Font.Bold = bold;
            r.Font.Italic = Italic;
            r.HorizontalAlignment = XlHAlign.xlHAlignLeft;
        }

        /// <summary>
        /// Adds a header value to the worksheet
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="column"></param>
        /// <param name="headerText"></param>
        public void SetColumnHeader(Worksheet ws, int column, string headerText)
        {
            // Headers always go in row 1.
            var r = ((Range)ws.Cells[1, column]);
            r.Value2 = headerText;
            r.HorizontalAlignment = XlHAlign.xlHAlignLeft;
        }

        /// <summary>
        /// Adds a header value to the worksheet
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="column"></param>
        /// <param name="headerText"></param>
        public void SetColumnHeader(Worksheet ws, int column, string headerText, bool bold, bool italic)
        {
            var r = ((Range)ws.Cells[1, column]);
            r.Value2 = headerText;
            r.Font.Bold = bold;
            r.Font.Italic = italic;
            r.HorizontalAlignment = XlHAlign.xlHAlignLeft;
        }

        public void SetColumnHeader(Worksheet ws, int column, string headerText, bool bold, bool italic, System.Drawing.Color fontColor, System.Drawing.Color backgroundColor)
        {
            var r = ((Range)ws.Cells[1, column]);
            // ToOle turns the .NET color into the OLE color value that Excel expects.
            r.Interior.Color = System.Drawing.ColorTranslator.ToOle(backgroundColor);
            r.Value2 = headerText;
            r.Font.Bold = bold;
            r.Font.Italic = italic;
            r.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            r.Font.Color = System.Drawing.ColorTranslator.ToOle(fontColor);
         }
        /// <summary>
        /// Bolds a row in the worksheet
        /// </summary>
        /// <param name="row"></param>
        /// <param name="ws"></param>
        public void BoldRow(int row, Worksheet ws)
        {
            ((Range)ws.Cells[row, 1]).EntireRow.Font.Bold = true;
        }

        /// <summary>
        /// Bolds a single cell
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="ws"></param>
        public void BoldCell(int row, int col, Worksheet ws)
        {
            ((Range)ws.Cells[row, col]).Font.Bold = true;
        }

        /// <summary>
        /// Format a column as a given format
        /// </summary>
        /// <param name="ws">Your worksheet</param>
        /// <param name="col">The column you want to format</param>
        /// <param name="format">The format of the column</param>
        public void FormatColumn(Worksheet ws, int col, string format)
        {
            ((Range)ws.Cells[1, col]).EntireColumn.NumberFormat = format;
        }

        /// <summary>
        /// Sets the column as type text
        /// </summary>
        /// <param name="ws">Your worksheet</param>
        /// <param name="col">The column you want to format</param>
        public void FormatColumnText(Worksheet ws, int col)
        {
            ((Range)ws.Cells[1, col]).EntireColumn.NumberFormat = "@";
        }

        /// <summary>
        /// Sets a initial column widht
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="col"></param>
        /// <param name="width"></param>
        public void SetColumnWidth(Worksheet ws, int col, int width)
        {
            ((Range)ws.Cells[1, col]).EntireColumn.ColumnWidth = width;
        }

        /// <summary>
        /// Auto fit a column, the column with max text in any cell will be as wide as possible to
        /// see the text inside in that cell
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="col"></param>
        public void AutoFitColumn(Worksheet ws, int col)
        {
            ((Range)ws.Cells[1, col]).EntireColumn.AutoFit();
        }


        /// <summary>
        /// Checks if a row is empty
        /// </summary>
        /// <param name="array"></param>
        /// <param name="row"></param>
        /// <param name="columnCount"></param>
        /// <returns></returns>
        protected bool IsEmpty(object[,] array, int row, int columnCount)
        {
            // The array is expected to be 1-based, as returned by GetUsedRange, and to have at
            // least six columns, since column 6 is read before anything else.
            bool isEmpty = true;


            // A row whose sixth column starts with "aaa" counts as empty
            if (array[row, 6] != null)
                if (array[row, 6].ToString().StartsWith("aaa")) return true;

            for (int i = 1; i <= columnCount; i++)
            {
                if (array[row, i] != null)
                {
                    isEmpty = false;
                    break;
                }
            }
            return isEmpty;
        }

        /// <summary>
        /// Gets the data from a excel sheet with an open instance and parses the sheet into an multidimensional array
        /// You need to call OpenXls first and then send the worksheet to this method to get the data
        /// </summary>
        /// <param name="ws">The open worksheet</param>
        /// <returns> multidimensional array of object !</returns>
        public object[,] GetUsedRange(Worksheet ws)
        {
            string startCell = "A1";
            int rowCt = GetRowCount(ws);
            string endCell = GetExcelColumnName(GetColumnCount(ws));
            // The range runs from A1 to the last used column and row, e.g. last column 52 and last
            // row 120 give A1:AZ120. Starting at A1 keeps array indexes equal to sheet row and
            // column numbers.
            Range usedRange = ws.get_Range(startCell, endCell + rowCt);
            object value = usedRange.Value2;
            object[,] array = value as object[,];
            if (array == null)
            {   // A single cell gives its value alone
                // Lower bounds of 1 match the 1-based arrays Value2 returns for multi-cell ranges,
                // so callers can index the same way in both cases.
                array = (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
                array[1, 1] = value;
            }
            // Side effect: callers such as ReadXls read rowCount and columnCount after this call,
            // so it must run first.
            rowCount = array.GetLength(0);
            columnCount = array.GetLength(1);
            return array;
        }


        /// <summary>
        /// Gets the number of the last used column from a worksheet
        /// </summary>
        /// <param name="sheet">The worksheet</param>
        /// <returns>int</returns>
        protected int GetColumnCount(Worksheet sheet)
        {
            // Searching backwards from the start wraps round to the end of the sheet, so the first
            // hit gives the right-most used column.
            Range last = sheet.Cells.Find("*", System.Reflection.Missing.Value,
                                  System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                  Microsoft.Office.Interop.Excel.XlSearchOrder.xlByColumns, XlSearchDirection.xlPrevious, false,
                                  System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            // An empty sheet is used up to A1, as in Excel
            return last == null ? 1 : last.Column;
        }

        /// <summary>
        /// Gets the row count from a worksheet
        /// </summary>
        /// <param name="sheet">The worksheet</param>
        /// <returns>int</returns>
        protected int GetRowCount(Worksheet sheet)
        {
            Range last = sheet.Cells.Find("*", System.Reflection.Missing.Value,
                                  System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                  Microsoft.Office.Interop.Excel.XlSearchOrder.xlByRows, XlSearchDirection.xlPrevious, false,
                                  System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            // An empty sheet is used up to A1, as in Excel
            return last == null ? 1 : last.Row;
        }


        /// <summary>
        /// Quits the excel session and clears the lists
        /// </summary>
        public void Dispose()
        {
            // After Dispose the process list is null, so this instance cannot start Excel again.
            QuitXls();
            if (_excel != null)
                _excel = null;

            if (processes != null)
            {
                processes.Clear(); processes = null;
            }

            if (sheets != null)
            {
                sheets.Clear(); sheets = null;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Renames a sheet
        /// </summary>
        /// <param name="sheet">the sheet you want to rename</param>
        /// <param name="newName">the new name of the sheet</param> 
        public void RenameSheet(Worksheet sheet, string newName)
        {
            sheet.Name = newName;
        }
    }
}
