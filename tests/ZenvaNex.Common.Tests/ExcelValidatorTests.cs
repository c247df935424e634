using Xunit;
using ZenvaNex.Common.MmodExcel;
using ZenvaNex.Common.MmodExcel.Validators;

namespace ZenvaNex.Common.Tests
{
    public class ExcelValidatorTests
    {
        private static string Crc(params string[] changes)
        {
            return new ExcelValidator().CalculateCrc(Mmods.Sheet(Mmods.Row(changes))[0]);
        }

        [Fact]
        public void ValidateKeepsMatchingIdsAndGivesNewOnesAfterTheHighest()
        {
            ExcelDataSheet sheet = Mmods.Sheet(Mmods.Row("Id", "1200005", "Crc", Crc("Id", "1200005")),
                                               Mmods.Row(),
                                               Mmods.Row("Id", "1300001"),
                                               Mmods.Row("AarNr", "31", "Id", "1200002", "Crc", Crc("Id", "1200002")));

            new ExcelValidator().Validate(sheet);

            Assert.Equal("1200005", sheet[0]["Id"].Value);
            Assert.Equal(1200006, sheet[1]["Id"].Value);
            Assert.Equal(1200007, sheet[2]["Id"].Value);
            Assert.Equal(1200008, sheet[3]["Id"].Value);
            ExcelValidator validator = new ExcelValidator();
            foreach (ExcelDataRow row in sheet.Rows)
                Assert.Equal(validator.CalculateCrc(row), row["Crc"].Value);
        }

        [Fact]
        public void OfTwoRowsSharingAnIdTheChangedOneGetsANewId()
        {
            string crc = Crc("Id", "1200003");
            ExcelDataSheet sheet = Mmods.Sheet(Mmods.Row("Id", "1200003", "Crc", crc),
                                               Mmods.Row("x", "Chassi", "Id", "1200003", "Crc", crc));

            new ExcelValidator().Validate(sheet);

            Assert.Equal("1200003", sheet[0]["Id"].Value);
            Assert.Equal(crc, sheet[0]["Crc"].Value);
            Assert.Equal(1200004, sheet[1]["Id"].Value);
        }

        [Fact]
        public void CrcChangesWithEachOfItsColumnsOnly()
        {
            string crc = Crc();
            foreach (string column in new[] { "MaerkeNr", "ModellNr", "AarNr", "SystypNr", "x", "Id" })
                Assert.NotEqual(crc, Crc(column, "9"));
            Assert.Equal(crc, Crc("Volym", "9"));
        }
    }
}
