using ZenvaNex.Common.Interfaces;

namespace ZenvaNex.Common.FileUtils
{
    /// <summary>
    /// Parses an array of T with RawDataParser and hands all the resulting lines to FileWriter in
    /// one call.
    /// </summary>
    public class DataBulkWriter<T>
    {
        /// <summary>
        /// Writer containing FilePath and method WriteFile(IEnumerable&lt;string&gt;)
        /// </summary>
        public IFileWriter FileWriter { get; set; }
        /// <summary>
        /// Contains custom overridden method Parse(T[]) for convering T into string[] array
        /// </summary>
        public RawDataParser<T> RawDataParser { get; set; }

        /// <summary>
        /// Parses and writes the T data into the file
        /// </summary>
        public void WriteBulkFile(T[] lines)
        {
            // Both properties are checked before parsing, so a missing writer fails before any
            // parsing work is done.
            if(FileWriter == null)
            {
                throw new System.InvalidOperationException("Property FileWriter is not set");
            }
            if(RawDataParser == null)
            {
                throw new System.InvalidOperationException("Property RawDataParser is not set");
            }

            var result = RawDataParser.Parse(lines);
            FileWriter.WriteFile(result);
        }
    }
}
