/*
 * Checks how ExcelDataSheet and ExcelDataRow hand their cells on: ConvertTo fills Target's
 * properties from the matching columns, ConvertToMultidimensional cuts a block out of the rows,
 * and a row's indexer rejects column names it lacks.
 */
using System;
using Xunit;
using ZenvaNex.Common.MmodExcel;

namespace ZenvaNex.Common.Tests
{
    public class ExcelDataSheetTests
    {
        public class Target
        {
            public string maerkenr { get; set; }
            public string Modell { get; set; }
            public int Modell_Sort { get; set; }
            public int AarNr_descr_ID { get; set; }
            public string Volym { get; set; }
        }

        [Fact]
        public void ConvertToMapsColumnsToProperties()
        {
            ExcelDataSheet sheet = Mmods.Sheet(Mmods.Row("Modell", "", "Modell_Sort", "7", "AarNr_descr_ID", "", "Volym", null));

            // With the default arguments, the empty string and the null both come out as null, and
            // maerkenr is left unfilled.
            Target exact = sheet.ConvertTo(new Target())[0];
            Assert.Null(exact.maerkenr);
            Assert.Null(exact.Modell);
            Assert.Null(exact.Volym);
            Assert.Equal(7, exact.Modell_Sort);

            // With (false, true), maerkenr gets "12", a value this test never sets, so it comes
            // from the row Mmods builds. Empty cells come out as empty strings, and the empty int
            // column becomes 0. Both the sheet and the row overloads must agree.
            foreach (Target loose in new[] { sheet.ConvertTo(new Target(), false, true)[0], sheet[0].ConvertTo(new Target(), false, true) })
            {
                Assert.Equal("12", loose.maerkenr);
                Assert.Equal(string.Empty, loose.Modell);
                Assert.Equal(7, loose.Modell_Sort);
                Assert.Equal(0, loose.AarNr_descr_ID);
                Assert.Equal(string.Empty, loose.Volym);
            }
            Assert.Null(sheet[0].ConvertTo(new Target()).maerkenr);
        }

        [Fact]
        public void ConvertToMultidimensionalCutsFromTheGivenRowAndColumn()
        {
            ExcelDataSheet sheet = Mmods.Sheet(Mmods.Row("Id", "1", "Crc", "A"), Mmods.Row("Id", "2", "Crc", "B"));
            int idColumn = sheet.Columns.FindIndex(c => c.ColumnName == "Id");

            // Starting at row 0 and the Id column, the block is expected to hold the Id and Crc
            // values, one array row per sheet row.
            object[,] all = sheet.ConvertToMultidimensional(0, idColumn);
            Assert.Equal(new object[,] { { "1", "A" }, { "2", "B" } }, all);
            // Starting at row 1 drops the first sheet row.
            Assert.Equal(new object[,] { { "2", "B" } }, sheet.ConvertToMultidimensional(1, idColumn));
        }

        [Fact]
        public void RowRefusesAnUnknownColumnName()
        {
            ExcelDataRow row = Mmods.Sheet(Mmods.Row())[0];
            // An unknown name throws NullReferenceException on reading and on writing alike.
            Assert.Throws<NullReferenceException>(() => row["Maerke"]);
            Assert.Throws<NullReferenceException>(() => row["Maerke"] = null);
        }
    }
}
