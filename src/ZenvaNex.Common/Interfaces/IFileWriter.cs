using System.Collections.Generic;

namespace ZenvaNex.Common.Interfaces
{
    /// <summary>
    /// WriteFile receives every parsed line at once and replaces any existing file at FilePath.
    /// </summary>
    public interface IFileWriter
    {
        /// <summary>
        /// File path, there files will be written.
        /// </summary>
        string FilePath { get; set; }

        /// <summary>
        /// Write the content of 'data' in the file defined with the FilePath.
        /// If the file does not exists, it will be created.
        /// Otherwise, it will be replaced.
        /// </summary>
        void WriteFile(IEnumerable<string> data);
    }
}
