/*
 * Tests ExcelValidator on sheets built with Mmods. It checks how Validate keeps or hands out Ids
 * and refreshes Crc values, which columns CalculateCrc depends on, and the text reports of
 * ValidateIdColumns and ValidateUniqueColumns.
 */
using Xunit;
using ZenvaNex.Common.MmodExcel;
using ZenvaNex.Common.MmodExcel.Validators;

namespace ZenvaNex.Common.Tests
{
    public class ExcelValidatorTests
    {
        /// <summary>
        /// Returns the CRC of a one-row sheet built with the given changes, so another row can
        /// carry the CRC it would have with exactly those values.
        /// </summary>
        private static string Crc(params string[] changes)
        {
            return new ExcelValidator().CalculateCrc(Mmods.Sheet(Mmods.Row(changes))[0]);
        }

        [Fact]
        public void ValidateKeepsMatchingIdsAndGivesNewOnesAfterTheHighest()
        {
            // Row 0's Crc matches its contents. Row 1 has no Id, and row 2 has an Id but no Crc.
            // Row 3's Crc was computed without AarNr 31, so it no longer matches.
            ExcelDataSheet sheet = Mmods.Sheet(Mmods.Row("Id", "1200005", "Crc", Crc("Id", "1200005")),
                                               Mmods.Row(),
                                               Mmods.Row("Id", "1300001"),
                                               Mmods.Row("AarNr", "31", "Id", "1200002", "Crc", Crc("Id", "1200002")));

            new ExcelValidator().Validate(sheet);

            // A kept Id stays the string it was read as, while handed-out Ids are ints.
            Assert.Equal("1200005", sheet[0]["Id"].Value);
            // The new Ids count up from the highest kept Id, 1200005, in row order: 1200006,
            // 1200007, 1200008. The 1300001 of the row without a Crc is not taken as the highest.
            Assert.Equal(1200006, sheet[1]["Id"].Value);
            Assert.Equal(1200007, sheet[2]["Id"].Value);
            Assert.Equal(1200008, sheet[3]["Id"].Value);
            ExcelValidator validator = new ExcelValidator();
            // After Validate, every row's Crc equals the CRC of its current contents.
            foreach (ExcelDataRow row in sheet.Rows)
                Assert.Equal(validator.CalculateCrc(row), row["Crc"].Value);
        }

        [Fact]
        public void OfTwoRowsSharingAnIdTheChangedOneGetsANewId()
        {
            string crc = Crc("Id", "1200003");
            ExcelDataSheet sheet = Mmods.Sheet(Mmods.Row("Id", "1200003", "Crc", crc),
                                               Mmods.Row("x", "Chassi", "Id", "1200003", "Crc", crc));

            // Both rows claim Id 1200003 with the same Crc, but only the first still matches its
            // contents. The changed second row moves to 1200003 + 1.
            new ExcelValidator().Validate(sheet);

            Assert.Equal("1200003", sheet[0]["Id"].Value);
            Assert.Equal(crc, sheet[0]["Crc"].Value);
            Assert.Equal(1200004, sheet[1]["Id"].Value);
        }

        [Fact]
        public void CrcChangesWithEachOfItsColumnsOnly()
        {
            string crc = Crc();
            // Setting any of these columns to "9" must change the CRC, while setting Volym must
            // leave it as it was.
            foreach (string column in new[] { "MaerkeNr", "ModellNr", "AarNr", "SystypNr", "x", "Id" })
                Assert.NotEqual(crc, Crc(column, "9"));
            Assert.Equal(crc, Crc("Volym", "9"));
        }
    
        [Theory]
        [InlineData("MaerkeNr")]
        [InlineData("ModellNr")]
        [InlineData("AarNr")]
        [InlineData("xNr")]
        [InlineData("xxNr")]
        [InlineData("xxxNr")]
        public void ValidateIdColumnsReportsTheRowOfAMissingNumber(string column)
        {
            ExcelValidator validator = new ExcelValidator();
            // A sheet with no gaps gives an empty string.
            Assert.Equal(string.Empty, validator.ValidateIdColumns(Mmods.Sheet(Mmods.Row(), Mmods.Row("AarNr", "31"))));

            string errors = validator.ValidateIdColumns(Mmods.Sheet(Mmods.Row(), Mmods.Row(column, "")));
            // The faulty second row is reported on a line of its own as its number, three tabs and
            // the column name. The \r characters are removed so either line ending passes.
            Assert.Contains("\n2\t\t\t" + column + "\n", errors.Replace("\r", ""));
            Assert.DoesNotContain("\n1\t", errors.Replace("\r", ""));

            // A cell that holds no value at all counts as an empty one
            ExcelDataSheet empty = Mmods.Sheet(Mmods.Row(), Mmods.Row(column, ""));
            ExcelDataSheet unset = Mmods.Sheet(Mmods.Row(), Mmods.Row(column, null));
            Assert.Equal(errors, validator.ValidateIdColumns(unset));
            Assert.Equal(validator.ValidateUniqueColumns(empty), validator.ValidateUniqueColumns(unset));
        }

        [Fact]
        public void ValidateUniqueColumnsReportsTwoModellNamesForOneModellNr()
        {
            ExcelValidator validator = new ExcelValidator();
            // A sheet whose rows agree gives an empty string.
            Assert.Equal(string.Empty, validator.ValidateUniqueColumns(Mmods.Sheet(Mmods.Row(), Mmods.Row("AarNr", "31"))));

            // The second row's Modell is set to S80, so ModellNr 1201 is expected to list two
            // values, V70 and S80, each counted once.
            string errors = validator.ValidateUniqueColumns(Mmods.Sheet(Mmods.Row(), Mmods.Row("AarNr", "31", "Modell", "S80")));
            Assert.Contains("1201 har flera värden (2 st) på Modell", errors);
            Assert.Contains("     V70 (1st)", errors);
            Assert.Contains("     S80 (1st)", errors);
            // Modell_Sort, whose name starts with Modell, must not show up in the report.
            Assert.DoesNotContain("Modell_Sort", errors);
        }
    }
}
