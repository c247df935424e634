/*
 * Exercises ExcelApi end to end. One test builds a workbook with three sheets, values and formats,
 * saves it into the temporary folder, reads the values back through a second ExcelApi, and then
 * opens the saved file directly with ClosedXML to check the formats. Another test checks the
 * exceptions raised when there is no workbook or the file name is unusable, and a theory checks
 * column letters against column numbers in both directions.
 */
using System;
using System.Drawing;
using System.IO;
using ClosedXML.Excel;
using Microsoft.Office.Interop.Excel;
using Xunit;
using ZenvaNex.Common.MmodExcel;

namespace ZenvaNex.Common.Tests
{
    public class ExcelApiTests : TempFolderTest
    {
        [Fact]
        public void WrittenWorkbookReadsBackWithItsFormats()
        {
            string file = Path.Combine(folder, "book.xlsx");
            using (ExcelApi api = new ExcelApi())
            {
                Worksheet first = api.CreateXls();
                api.RenameSheet(first, "First");
                api.AddItemToSpreadsheet(1, 1, first, "alone");
                Worksheet ws = api.AddSheet("Second");
                api.SetColumnHeader(ws, 1, "Plain");
                // The two flags after the text are checked below as bold, then italic: B1 must be
                // bold and C1 italic, with Red as C1's font colour and Yellow as its fill.
                api.SetColumnHeader(ws, 2, "Bold", true, false);
                api.SetColumnHeader(ws, 3, "Coloured", false, true, Color.Red, Color.Yellow);
                api.AddItemToSpreadsheet(2, 1, ws, "a");
                api.AddItemToSpreadsheet(2, 2, ws, "b", false, true);
                api.AddItemToSpreadsheet(2, 4, ws, "a text long enough to widen its column");
                // The 2×3 array is laid from row 3, column 1, so it fills A3:C4, and the null
                // lands in B4.
                api.AddItemsToSpreadsheet(3, 1, ws, new object[,] { { "c", 1, 2.5 }, { "d", null, "e" } });
                api.BoldRow(3, ws);
                // BoldRow makes all of row 3 bold, A3 included, while BoldCell touches only C4; A4
                // is checked to stay plain.
                api.BoldCell(4, 3, ws);
                api.FormatColumn(ws, 2, "0.00");
                api.FormatColumnText(ws, 3);
                api.SetColumnWidth(ws, 1, 30);
                // The long text in D2 should make column 4 wider than the untouched column 5.
                api.AutoFitColumn(ws, 4);
                api.AddSheet("Empty");
                api.SaveAs(file);
            }

            // A fresh ExcelApi reopens the saved file, so every value below comes from disk and
            // not from the first session.
            using (ExcelApi api = new ExcelApi())
            {
                Workbook book = api.OpenXls(file);
                // OpenSheet is expected to return null, not throw, for a sheet name the workbook
                // lacks.
                Assert.Null(api.OpenSheet(book, "Third"));
                Assert.Equal("alone", api.GetUsedRange(api.OpenSheet(book, "First"))[1, 1]);
                Assert.Null(api.GetUsedRange(api.OpenSheet(book, "Empty"))[1, 1]);
                object[,] data = api.GetUsedRange(api.OpenSheet(book, "Second"));
                // Second's used range spans rows 1 to 4 (from the headers down to the array's last
                // row) and columns A to D (reaching the text in D2). Its indexes count from 1.
                Assert.Equal(4, data.GetLength(0));
                Assert.Equal(4, data.GetLength(1));
                Assert.Equal("Coloured", data[1, 3]);
                Assert.Equal("b", data[2, 2]);
                // The int 1 that was written reads back as the double 1.0.
                Assert.Equal(1.0, data[3, 2]);
                Assert.Equal(2.5, data[3, 3]);
                Assert.Null(data[4, 2]);
                Assert.Equal("e", data[4, 3]);
            }

            // The fonts, fills, formats and widths are not part of what GetUsedRange returns, so
            // ClosedXML reads them from the file itself.
            using (XLWorkbook saved = new XLWorkbook(file))
            {
                Assert.Equal("First", saved.Worksheet(1).Name);
                IXLWorksheet ws = saved.Worksheet("Second");
                Assert.False(ws.Cell("A1").Style.Font.Bold);
                Assert.True(ws.Cell("B1").Style.Font.Bold);
                Assert.True(ws.Cell("C1").Style.Font.Italic);
                // A1 was written with the plain SetColumnHeader call, yet it must be left-aligned.
                Assert.Equal(XLAlignmentHorizontalValues.Left, ws.Cell("A1").Style.Alignment.Horizontal);
                Assert.Equal(Color.Red.ToArgb(), ws.Cell("C1").Style.Font.FontColor.Color.ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), ws.Cell("C1").Style.Fill.BackgroundColor.Color.ToArgb());
                Assert.True(ws.Cell("B2").Style.Font.Italic);
                Assert.True(ws.Cell("A3").Style.Font.Bold);
                Assert.True(ws.Cell("C4").Style.Font.Bold);
                Assert.False(ws.Cell("A4").Style.Font.Bold);
                Assert.Equal("0.00", ws.Cell("B3").Style.NumberFormat.Format);
                Assert.Equal("@", ws.Cell("C4").Style.NumberFormat.Format);
                Assert.Equal(30, ws.Column(1).Width);
                Assert.True(ws.Column(4).Width > ws.Column(5).Width);
            }
        }

        [Fact]
        public void RefusesWorkWithoutAWorkbookOrABadFileName()
        {
            using (ExcelApi api = new ExcelApi())
            {
                // xUnit's Assert.Throws needs the exact type, so AddSheet before CreateXls must
                // throw a plain Exception.
                Assert.Throws<Exception>(() => api.AddSheet("Second"));
                api.CreateXls();
                Assert.Throws<NullReferenceException>(() => api.SaveAs(""));
                // A name ending in .txt must be refused with an Exception, and no file may be left
                // behind.
                Assert.Throws<Exception>(() => api.SaveAs(Path.Combine(folder, "book.txt")));
                Assert.False(File.Exists(Path.Combine(folder, "book.txt")));
            }
        }

        /// <summary>
        /// The names count in bijective base 26, so 27 becomes AA and 703 becomes AAA (1·676 + 1·26
        /// + 1).
        /// </summary>
        [Theory]
        [InlineData(1, "A")]
        [InlineData(26, "Z")]
        [InlineData(27, "AA")]
        [InlineData(52, "AZ")]
        [InlineData(703, "AAA")]
        public void ColumnNamesAndNumbersAgree(int number, string name)
        {
            ExcelApi api = new ExcelApi();
            Assert.Equal(name, api.GetExcelColumnName(number));
            Assert.Equal(number, api.GetColumnNumber(name));
        }
    }
}
