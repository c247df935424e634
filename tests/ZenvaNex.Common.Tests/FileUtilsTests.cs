/*
 * Tests a DataBulkWriter built from a FileWriter and a RawDataParser with a
 * RawDataJaggedArrayLineParser. It checks the bytes and lines the writer produces, how it reports
 * a line it cannot parse, and that it throws when any of its parts is unset.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using ZenvaNex.Common.FileUtils;

namespace ZenvaNex.Common.Tests
{
    public class FileUtilsTests : TempFolderTest
    {
        private DataBulkWriter<string[]> Writer(string file)
        {
            // Each call builds a fresh writer, so a test can clear parts of one without touching
            // another.
            return new DataBulkWriter<string[]>
            {
                FileWriter = new FileWriter { FilePath = file },
                RawDataParser = new RawDataParser<string[]> { LineParser = new RawDataJaggedArrayLineParser() }
            };
        }

        [Fact]
        public void WriteBulkFileReplacesTheFileWithUnicodeLines()
        {
            string file = Path.Combine(folder, "bulk.txt");
            // The existing content is longer than the new output, so any leftover tail would show
            // up if the file were written over in place instead of replaced.
            File.WriteAllText(file, "an older and longer content than the new one");

            Writer(file).WriteBulkFile(new[] { new[] { "a", "b", "c" }, new[] { "d" } });

            byte[] bytes = File.ReadAllBytes(file);
            // FF FE is the UTF-16 little-endian byte order mark that Encoding.Unicode writes.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, new[] { bytes[0], bytes[1] });
            // Each array becomes one line, with its elements joined by '|'.
            Assert.Equal(new[] { "a|b|c", "d" }, File.ReadAllLines(file, Encoding.Unicode));
        }

        [Fact]
        public void ANullElementRaisesParseException()
        {
            string[] line = { "a", null };
            // The exception must carry the very array that failed as ParseContent, with an
            // ArgumentException inside.
            var error = Assert.Throws<ParseException<string[]>>(() => Writer(Path.Combine(folder, "bulk.txt")).WriteBulkFile(new[] { line }));
            Assert.Same(line, error.ParseContent);
            Assert.IsType<ArgumentException>(error.InnerException);
        }

        [Fact]
        public void UnsetPartsRaiseInvalidOperationException()
        {
            string[][] lines = { new[] { "a" } };
            DataBulkWriter<string[]> writer = Writer(Path.Combine(folder, "bulk.txt"));
            // Each step clears one more part, from the file path out to the FileWriter itself, and
            // every state must throw InvalidOperationException.
            writer.FileWriter.FilePath = null;
            Assert.Throws<InvalidOperationException>(() => writer.WriteBulkFile(lines));
            writer.RawDataParser.LineParser = null;
            Assert.Throws<InvalidOperationException>(() => writer.WriteBulkFile(lines));
            writer.RawDataParser = null;
            Assert.Throws<InvalidOperationException>(() => writer.WriteBulkFile(lines));
            writer.FileWriter = null;
            Assert.Throws<InvalidOperationException>(() => writer.WriteBulkFile(lines));
        }
    }
}
