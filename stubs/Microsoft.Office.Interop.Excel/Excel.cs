// Stand-in for Microsoft Excel and its interop assembly Microsoft.Office.Interop.Excel, which no
// registry serves and which cannot run here. It holds only the members that ExcelApi and ReadXls
// call, and does their work on ClosedXML workbooks, so that what the code writes lands in a real
// Office Open XML file (whatever the file's name ends with). A binary .xls saved by Excel does not open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlWorkbookDefault = 51, xlExcel8 = 56 }

    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public enum XlHAlign { xlHAlignLeft = -4131 }

    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }

    public enum XlSearchDirection { xlPrevious = 2 }

    /// <summary>
    /// The Excel session: its open workbooks
    /// </summary>
    public class ApplicationClass
    {
        public ApplicationClass()
        {
            Workbooks = new Workbooks();
        }

        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; private set; }

        /// <summary>
        /// The active sheet of the workbook opened last, null when none is open
        /// </summary>
        public object ActiveSheet
        {
            get { return Workbooks.Count == 0 ? null : Workbooks[Workbooks.Count].ActiveSheet; }
        }

        /// <summary>
        /// Closes every workbook without saving
        /// </summary>
        public void Quit()
        {
            while (Workbooks.Count > 0)
                Workbooks[1].Close();
        }

        /// <summary>
        /// Waits until the given time (a DateTime or an OLE date)
        /// </summary>
        public bool Wait(object time)
        {
            DateTime until = time is DateTime ? (DateTime)time : DateTime.FromOADate(Convert.ToDouble(time));
            TimeSpan left = until - DateTime.Now;
            if (left > TimeSpan.Zero) Thread.Sleep(left);
            return true;
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> books = new List<Workbook>();

        public int Count
        {
            get { return books.Count; }
        }

        /// <summary>
        /// The workbook at a position counting from 1
        /// </summary>
        public Workbook this[object index]
        {
            get { return books[Convert.ToInt32(index) - 1]; }
        }

        /// <summary>
        /// Opens a workbook, reading the whole file into memory so that it can be saved over
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
                             object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
                             object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            // Only Filename is used in this stub; Excel also honours ReadOnly, Password and the
            // other arguments, which are ignored here.
            return Add(new XLWorkbook(new MemoryStream(File.ReadAllBytes(Filename))));
        }

        /// <summary>
        /// Creates a workbook with one sheet
        /// </summary>
        public Workbook Add(object Template)
        {
            XLWorkbook workbook = new XLWorkbook();
            workbook.AddWorksheet("Sheet1");
            return Add(workbook);
        }

        private Workbook Add(XLWorkbook workbook)
        {
            Workbook book = new Workbook(this, workbook);
            books.Add(book);
            return book;
        }

        internal void Remove(Workbook book)
        {
            books.Remove(book);
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        private readonly XLWorkbook workbook;

        internal Workbook(Workbooks owner, XLWorkbook workbook)
        {
            this.owner = owner;
            this.workbook = workbook;
        }

        public Sheets Sheets
        {
            get { return new Sheets(workbook); }
        }

        public Sheets Worksheets
        {
            get { return Sheets; }
        }

        public object ActiveSheet
        {
            get { return new Worksheet(Active(workbook)); }
        }

        internal static IXLWorksheet Active(XLWorkbook workbook)
        {
            return workbook.Worksheets.FirstOrDefault(w => w.TabActive) ?? workbook.Worksheet(1);
        }

        /// <summary>
        /// Saves the workbook as Office Open XML under the given name, whatever its extension
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
                           object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
                           object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            // FileFormat is ignored, so the file is always Office Open XML; Excel writes the
            // format asked for, such as a binary workbook for xlExcel8.
            using (FileStream stream = File.Create(Convert.ToString(Filename)))
                workbook.SaveAs(stream);
        }

        /// <summary>
        /// Closes the workbook without saving
        /// </summary>
        public void Close()
        {
            owner.Remove(this);
            workbook.Dispose();
        }
    }

    public class Sheets : IEnumerable<Worksheet>
    {
        private readonly XLWorkbook workbook;

        internal Sheets(XLWorkbook workbook)
        {
            this.workbook = workbook;
        }

        public int Count
        {
            get { return workbook.Worksheets.Count; }
        }

        /// <summary>
        /// The sheet at a position counting from 1
        /// </summary>
        public Worksheet this[object index]
        {
            get { return new Worksheet(workbook.Worksheet(Convert.ToInt32(index))); }
        }

        /// <summary>
        /// Adds an empty sheet after After, else before Before, else before the active sheet, and activates it
        /// </summary>
        public Worksheet Add(object Before, object After, object Count, object Type)
        {
            int position;
            if (After is Worksheet) position = ((Worksheet)After).Sheet.Position + 1;
            else if (Before is Worksheet) position = ((Worksheet)Before).Sheet.Position;
            else position = Workbook.Active(workbook).Position;

            // Count and Type are ignored, so this stub always adds one worksheet, whereas Excel
            // adds Count sheets.
            int number = workbook.Worksheets.Count + 1;
            while (workbook.Worksheets.Contains("Sheet" + number)) number++;
            IXLWorksheet sheet = workbook.Worksheets.Add("Sheet" + number, position);
            sheet.SetTabActive();
            return new Worksheet(sheet);
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return workbook.Worksheets.Select(w => new Worksheet(w)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Worksheet
    {
        internal Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
        }

        internal IXLWorksheet Sheet { get; private set; }

        public string Name
        {
            get { return Sheet.Name; }
            set { Sheet.Name = value; }
        }

        public void Activate()
        {
            Sheet.SetTabActive();
        }

        /// <summary>
        /// All cells of the sheet; Cells[row, column] is one of them
        /// </summary>
        public Range Cells
        {
            get { return new Range(Sheet, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber); }
        }

        /// <summary>
        /// Range[cell1, cell2] spans the two cells ("A1"-style names or cells)
        /// </summary>
        public Range Range
        {
            get { return Cells; }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            return Cells[Cell1, Cell2];
        }

        /// <summary>
        /// The sheet's autofilter, null where it has none
        /// </summary>
        public object AutoFilter
        {
            get { return Sheet.AutoFilter.IsEnabled ? Sheet.AutoFilter : null; }
        }

        public bool AutoFilterMode
        {
            get { return Sheet.AutoFilter.IsEnabled; }
            set { if (!value) Sheet.AutoFilter.Clear(); }
        }
    }

    /// <summary>
    /// A rectangle of cells, from (row1, column1) to (row2, column2)
    /// </summary>
    public class Range
    {
        private readonly IXLWorksheet sheet;
        private readonly int row1, column1, row2, column2;

        internal Range(IXLWorksheet sheet, int row1, int column1, int row2, int column2)
        {
            this.sheet = sheet;
            this.row1 = row1;
            this.column1 = column1;
            this.row2 = row2;
            this.column2 = column2;
        }

        /// <summary>
        /// [row, column] counting from this range's top-left cell, or [cell1, cell2] spanning two cells
        /// </summary>
        public Range this[object RowIndex, object ColumnIndex]
        {
            get
            {
                if (RowIndex is Range || RowIndex is string)
                {
                    Range first = ToCell(RowIndex), last = ToCell(ColumnIndex);
                    return new Range(sheet, Math.Min(first.row1, last.row2), Math.Min(first.column1, last.column2),
                                     Math.Max(first.row1, last.row2), Math.Max(first.column1, last.column2));
                }
                int row = row1 + Convert.ToInt32(RowIndex) - 1, column = column1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(sheet, row, column, row, column);
            }
        }

        private Range ToCell(object cell)
        {
            if (cell is Range) return (Range)cell;
            IXLAddress address = sheet.Cell((string)cell).Address;
            return new Range(sheet, address.RowNumber, address.ColumnNumber, address.RowNumber, address.ColumnNumber);
        }

        public int Row
        {
            get { return row1; }
        }

        public int Column
        {
            get { return column1; }
        }

        public Range EntireRow
        {
            get { return new Range(sheet, row1, 1, row2, XLHelper.MaxColumnNumber); }
        }

        public Range EntireColumn
        {
            get { return new Range(sheet, 1, column1, XLHelper.MaxRowNumber, column2); }
        }

        private bool IsEntireRow
        {
            get { return column1 == 1 && column2 == XLHelper.MaxColumnNumber; }
        }

        private bool IsEntireColumn
        {
            get { return row1 == 1 && row2 == XLHelper.MaxRowNumber; }
        }

        private IXLStyle Style
        {
            get
            {
                if (IsEntireColumn) return sheet.Columns(column1, column2).Style;
                if (IsEntireRow) return sheet.Rows(row1, row2).Style;
                return sheet.Range(row1, column1, row2, column2).Style;
            }
        }

        /// <summary>
        /// One cell's value, or an object[,] counting from 1 for several; numbers as double, blanks as null.
        /// Set: one value for every cell, or an object[,] laid from the top-left cell.
        /// </summary>
        public object Value2
        {
            get
            {
                if (row1 == row2 && column1 == column2) return ToValue2(sheet.Cell(row1, column1).Value);
                object[,] values = (object[,])Array.CreateInstance(typeof(object), new[] { row2 - row1 + 1, column2 - column1 + 1 }, new[] { 1, 1 });
                for (int r = row1; r <= row2; r++)
                    for (int c = column1; c <= column2; c++)
                        values[r - row1 + 1, c - column1 + 1] = ToValue2(sheet.Cell(r, c).Value);
                return values;
            }
            set
            {
                object[,] values = value as object[,];
                if (values == null)
                {
                    for (int r = row1; r <= row2; r++)
                        for (int c = column1; c <= column2; c++)
                            sheet.Cell(r, c).Value = ToCellValue(value);
                    return;
                }
                for (int r = 0; r < values.GetLength(0); r++)
                    for (int c = 0; c < values.GetLength(1); c++)
                        sheet.Cell(row1 + r, column1 + c).Value = ToCellValue(values.GetValue(values.GetLowerBound(0) + r, values.GetLowerBound(1) + c));
            }
        }

        private static object ToValue2(XLCellValue value)
        {
            switch (value.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Boolean: return value.GetBoolean();
                case XLDataType.Number: return value.GetNumber();
                case XLDataType.DateTime: return value.GetDateTime().ToOADate();
                case XLDataType.TimeSpan: return value.GetTimeSpan().TotalDays;
                case XLDataType.Text: return value.GetText();
                default: return value.ToString();
            }
        }

        private static XLCellValue ToCellValue(object value)
        {
            if (value == null || value as string == string.Empty) return Blank.Value;
            if (value is string) return (string)value;
            if (value is bool) return (bool)value;
            if (value is DateTime) return (DateTime)value;
            return Convert.ToDouble(value);
        }

        public Font Font
        {
            get { return new Font(() => Style); }
        }

        public Interior Interior
        {
            get { return new Interior(() => Style); }
        }

        public object HorizontalAlignment
        {
            get { return Style.Alignment.Horizontal == XLAlignmentHorizontalValues.Left ? (object)XlHAlign.xlHAlignLeft : null; }
            // In this stub any value but xlHAlignLeft becomes General, whereas Excel applies the
            // alignment it is given.
            set { Style.Alignment.Horizontal = XlHAlign.xlHAlignLeft.Equals(value) ? XLAlignmentHorizontalValues.Left : XLAlignmentHorizontalValues.General; }
        }

        public object NumberFormat
        {
            get { return Style.NumberFormat.Format; }
            set { Style.NumberFormat.Format = Convert.ToString(value); }
        }

        public object ColumnWidth
        {
            get { return sheet.Column(column1).Width; }
            set { sheet.Columns(column1, column2).Width = Convert.ToDouble(value); }
        }

        /// <summary>
        /// Fits the rows of an entire row range to their content, else the columns
        /// </summary>
        public object AutoFit()
        {
            if (IsEntireRow && !IsEntireColumn) sheet.Rows(row1, row2).AdjustToContents();
            else sheet.Columns(column1, column2).AdjustToContents();
            return true;
        }

        /// <summary>
        /// Searching backwards from the top-left cell: the last cell in the search order whose text
        /// holds What ("*" for any content), or null where none does
        /// </summary>
        public Range Find(object What, object After, object LookIn, object LookAt, XlSearchOrder SearchOrder,
                          XlSearchDirection SearchDirection, object MatchCase, object MatchByte, object SearchFormat)
        {
            string what = Convert.ToString(What);
            // After, LookIn, LookAt and MatchCase are ignored here: a match is always a
            // case-sensitive substring of the cell text, whereas Excel honours these arguments.
            IXLCell found = sheet.Range(row1, column1, row2, column2).CellsUsed(XLCellsUsedOptions.Contents)
                .Where(c => what == "*" || c.GetString().Contains(what))
                .OrderBy(c => SearchOrder == XlSearchOrder.xlByRows ? c.Address.RowNumber : c.Address.ColumnNumber)
                .ThenBy(c => SearchOrder == XlSearchOrder.xlByRows ? c.Address.ColumnNumber : c.Address.RowNumber)
                .LastOrDefault();
            if (found == null) return null;
            return new Range(sheet, found.Address.RowNumber, found.Address.ColumnNumber, found.Address.RowNumber, found.Address.ColumnNumber);
        }
    }

    public class Font
    {
        private readonly Func<IXLStyle> style;

        internal Font(Func<IXLStyle> style)
        {
            this.style = style;
        }

        public object Bold
        {
            get { return style().Font.Bold; }
            set { style().Font.Bold = Convert.ToBoolean(value); }
        }

        public object Italic
        {
            get { return style().Font.Italic; }
            set { style().Font.Italic = Convert.ToBoolean(value); }
        }

        /// <summary>
        /// The font colour as an OLE colour
        /// </summary>
        public object Color
        {
            // This stub gives Color only a setter, whereas Excel's Font.Color and Interior.Color
            // can also be read.
            set { style().Font.FontColor = XLColor.FromColor(ColorTranslator.FromOle(Convert.ToInt32(value))); }
        }
    }

    public class Interior
    {
        private readonly Func<IXLStyle> style;

        internal Interior(Func<IXLStyle> style)
        {
            this.style = style;
        }

        /// <summary>
        /// The fill colour as an OLE colour
        /// </summary>
        public object Color
        {
            set { style().Fill.BackgroundColor = XLColor.FromColor(ColorTranslator.FromOle(Convert.ToInt32(value))); }
        }
    }
}
