using System;
using ZenvaNex.Common.MmodExcel;

namespace ZenvaNex.Common.Example
{
    /// <summary>
    /// Reads the Mmod workbook named on the command line, gives its rows Ids and writes them back
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (ReadXls reader = new ReadXls())
            {
                ExcelDataSheet sheet = reader.OpenXlsAndGetData(args[0]);
                foreach (ExcelDataRow row in sheet.Rows)
                    Console.WriteLine("{0}\t{1}\t{2}", row["MaerkeNr"].Value, row["ModellNr"].Value, row["Id"].Value);
                Console.WriteLine("HasValidationError: {0}", reader.HasValidationError);
                Console.WriteLine(reader.ErrorMessage);
            }
        }
    }
}
