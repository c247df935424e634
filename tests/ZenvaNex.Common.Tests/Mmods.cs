using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using ZenvaNex.Common.MmodExcel;

namespace ZenvaNex.Common.Tests
{
    /// <summary>
    /// Mmod rows for the tests: in memory, or written through ExcelApi to a workbook
    /// </summary>
    internal static class Mmods
    {
        // ExcelDataSheet's columns, in its order, each with a default value
        public static readonly string[] Columns = new ExcelDataSheet(true).Columns.Select(c => c.ColumnName).ToArray();
        /// <summary>
        /// One value per column, in Columns' order, so both arrays must stay the same length. The
        /// two trailing empty values fall in the Id and Crc columns, which Write leaves out.
        /// </summary>
        private static readonly string[] Defaults = { "12", "1", "1", "V70", "30", "1", "1", "1", "Motor", "1", "A", "1", "Styr", "1", "B", "C",
                                                      "1", "ME", "1", "1", "ME7", "1", "P", "B", "O1", "O2", "E1", "E2", "E3", "2400", "0", "", "" };

        /// <summary>
        /// The default values but for the given pairs of column name and value
        /// </summary>
        public static string[] Row(params string[] changes)
        {
            // Cloned, so changes to one row never reach Defaults or later rows.
            string[] values = (string[])Defaults.Clone();
            for (int i = 0; i < changes.Length; i += 2)
                values[Array.IndexOf(Columns, changes[i])] = changes[i + 1];
            return values;
        }

        public static ExcelDataSheet Sheet(params string[][] rows)
        {
            ExcelDataSheet sheet = new ExcelDataSheet(true);
            foreach (string[] values in rows)
            {
                ExcelDataRow row = sheet.NewExcelDataRow();
                // Each row needs at least one value per column.
                for (int i = 0; i < Columns.Length; i++)
                    row[Columns[i]].Value = values[i];
                sheet.Add(row);
            }
            return sheet;
        }

        /// <summary>
        /// Writes the rows, without Id and Crc, under a header that names every column from A to AX,
        /// on a sheet that comes after the given number of empty sheets
        /// </summary>
        public static string Write(string file, int emptySheets, params string[][] rows)
        {
            // The last two columns, Id and Crc, are left for the reader to fill in.
            int dataColumns = Columns.Length - 2;
            using (ExcelApi api = new ExcelApi())
            {
                Worksheet ws = api.CreateXls();
                // ws ends as the last added sheet, named Mmod, after the created sheet and Empty1
                // and onward. With 0 the data goes on the created sheet.
                for (int i = 1; i <= emptySheets; i++)
                    ws = api.AddSheet(i < emptySheets ? "Empty" + i : "Mmod");
                // With 31 data columns, columns 32 to 50 (AX) get Info headers, so the header runs
                // past the data.
                for (int col = 1; col <= api.GetColumnNumber("AX"); col++)
                    api.SetColumnHeader(ws, col, col <= dataColumns ? Columns[col - 1] : "Info" + col);
                object[,] items = new object[rows.Length, dataColumns];
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < dataColumns; c++)
                        items[r, c] = rows[r][c];
                // The data starts on row 2, under the header.
                api.AddItemsToSpreadsheet(2, 1, ws, items);
                api.SaveAs(file);
            }
            return file;
        }
    }

    /// <summary>
    /// A temporary folder of the test's own, removed after it
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        protected readonly string folder = Directory.CreateTempSubdirectory("zenvanex").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }
}
