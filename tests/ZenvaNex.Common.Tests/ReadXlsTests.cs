/*
 * Tests ReadXls on workbooks that Mmods writes into the test's own temporary folder. Each test
 * writes rows, reads them with OpenXlsAndGetData, and checks the returned ExcelDataSheet and the
 * reader's HasValidationError and ErrorMessage. Some tests then reopen the saved file with
 * ClosedXML to check the Id and Crc that the reader wrote into columns AY and AZ. With
 * UseValidation off, the file's bytes are expected to stay unchanged.
 */
using System;
using System.IO;
using ClosedXML.Excel;
using Xunit;
using ZenvaNex.Common.MmodExcel;

namespace ZenvaNex.Common.Tests
{
    public class ReadXlsTests : TempFolderTest
    {
        [Fact]
        public void OpenXlsAndGetDataGivesEachRowAnIdAndWritesItBack()
        {
            // Only three rows are expected back, so the fourth row's AarNr_descr_ID value is
            // expected to end the data.
            string file = Mmods.Write(Path.Combine(folder, "mmod.xls"), 0,
                                      Mmods.Row(), Mmods.Row("AarNr", "31"), Mmods.Row("ModellNr", "2", "Modell", "S80"),
                                      Mmods.Row("AarNr_descr_ID", "aaa: a sixth column like this ends the data"));
            ExcelDataSheet sheet;
            using (ReadXls reader = new ReadXls())
            {
                sheet = reader.OpenXlsAndGetData(file);
                Assert.False(reader.HasValidationError);
                Assert.Equal(string.Empty, reader.ErrorMessage);
            }

            Assert.Equal(3, sheet.Count);
            Assert.Equal("31", sheet[1]["AarNr"].Value);
            Assert.Equal("S80", sheet[2]["Modell"].Value);
            using (XLWorkbook saved = new XLWorkbook(new MemoryStream(File.ReadAllBytes(file))))
            {
                IXLWorksheet ws = saved.Worksheet(1);
                // AY is column 51 and AZ is column 52. Its last used row is 4: the header plus one
                // Id for each of the three data rows, so nothing is written for the fourth row.
                Assert.Equal(4, ws.Column("AY").LastCellUsed().Address.RowNumber);
                Assert.Equal("Id", ws.Cell("AY1").GetString());
                Assert.Equal("Crc", ws.Cell("AZ1").GetString());
                for (int i = 0; i < 3; i++)
                {
                    // Ids run from 1200000 upward in row order, and each Crc in the file matches
                    // the one in the returned sheet.
                    Assert.Equal((1200000 + i).ToString(), ws.Cell(i + 2, 51).GetString());
                    Assert.Equal(sheet[i]["Crc"].Value, ws.Cell(i + 2, 52).GetString());
                    Assert.NotEqual(string.Empty, ws.Cell(i + 2, 52).GetString());
                }
            }

            // A second read must keep the Ids and Crcs already stored in the file rather than
            // assign new ones.
            using (ReadXls reader = new ReadXls())
            {
                ExcelDataSheet again = reader.OpenXlsAndGetData(file);
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal((1200000 + i).ToString(), again[i]["Id"].Value);
                    Assert.Equal(sheet[i]["Crc"].Value, again[i]["Crc"].Value);
                }
            }
        }

        [Fact]
        public void AHeaderWithAnEmptyColumnIsRefused()
        {
            string file = Mmods.Write(Path.Combine(folder, "mmod.xlsx"), 0, Mmods.Row());
            using (XLWorkbook book = new XLWorkbook(file))
            {
                // Blanking AX1 leaves a gap in the header, and the reader is expected to throw
                // NullReferenceException.
                book.Worksheet(1).Cell("AX1").Value = Blank.Value;
                book.Save();
            }
            using (ReadXls reader = new ReadXls())
                Assert.Throws<NullReferenceException>(() => reader.OpenXlsAndGetData(file));
        }

        [Fact]
        public void WithoutValidationTheFileIsLeftAsItWas()
        {
            // The second row has an empty ModellNr. With validation off, no Id is assigned, no
            // error is raised and the file is not rewritten.
            string file = Mmods.Write(Path.Combine(folder, "mmod.xlsx"), 0, Mmods.Row(), Mmods.Row("ModellNr", ""));
            byte[] before = File.ReadAllBytes(file);
            using (ReadXls reader = new ReadXls { UseValidation = false })
            {
                ExcelDataSheet sheet = reader.OpenXlsAndGetData(file);
                Assert.Equal(2, sheet.Count);
                Assert.Null(sheet[0]["Id"].Value);
                Assert.False(reader.HasValidationError);
            }
            Assert.Equal(before, File.ReadAllBytes(file));
        }
    
        [Fact]
        public void ValidationReportsBadNumbersAndRowsDisagreeingOnVolym()
        {
            // The first two rows differ only in Volym. The third row has AarNr 31 and an empty
            // ModellNr, and the fourth has AarNr "3a".
            string file = Mmods.Write(Path.Combine(folder, "mmod.xlsx"), 0,
                                      Mmods.Row(), Mmods.Row("Volym", "2500"), Mmods.Row("AarNr", "31", "ModellNr", ""), Mmods.Row("AarNr", "3a"));
            using (ReadXls reader = new ReadXls())
            {
                reader.OpenXlsAndGetData(file);
                Assert.True(reader.HasValidationError);
                // Carriage returns are stripped so the checks hold for either line ending. The
                // third and fourth data rows are reported under 3 and 4, each with its bad column.
                Assert.Contains("\n3\t\t\tModellNr", reader.ErrorMessage.Replace("\r", ""));
                Assert.Contains("\n4\t\t\tAarNr", reader.ErrorMessage.Replace("\r", ""));
                // Rows sharing the key 1201300101 but with 2400 and 2500 in Volym are reported
                // with a count for each value.
                Assert.Contains("1201300101 har flera värden (2 st) på Volym", reader.ErrorMessage);
                Assert.Contains("     2400 (1st)", reader.ErrorMessage);
                Assert.Contains("     2500 (1st)", reader.ErrorMessage);
            }
        }

        [Fact]
        public void OnlyTheActiveSheetIsRead()
        {
            // Two empty sheets come first, so the rows go to the "Mmod" sheet added last, and the
            // Ids are expected there in AY rows 2 and 3.
            string file = Mmods.Write(Path.Combine(folder, "mmod.xlsx"), 2, Mmods.Row(), Mmods.Row("AarNr", "31"));
            using (ReadXls reader = new ReadXls())
                Assert.Equal(2, reader.OpenXlsAndGetData(file).Count);
            using (XLWorkbook saved = new XLWorkbook(file))
            {
                IXLColumn ids = saved.Worksheet("Mmod").Column("AY");
                Assert.Equal(3, ids.LastCellUsed().Address.RowNumber);
                Assert.Equal("1200001", ids.Cell(3).GetString());
            }
        }
    }
}
