using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZenvaNex.Common.Interfaces;

namespace ZenvaNex.Common.FileUtils
{
    public class FileWriter : IFileWriter
    {
        #region Implementation of IFileWriter

        /// <summary>
        /// Path of the file including the filename
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Write an IEnumerable of strings to a file as unicode
        /// </summary>
        /// <param name="data">IEnumerable of strings, each element will be a row, separated by an enter sign</param>
        public virtual void WriteFile(IEnumerable<string> data)
        {
            if (string.IsNullOrEmpty(FilePath))
                throw new InvalidOperationException("Property FilePath is not set");

            FileStream file = null;

            try
            {
                // Any existing file is removed first because FileMode.CreateNew throws when the
                // file already exists.
                if (File.Exists(FilePath))
                    File.Delete(FilePath);

                file = File.Open(FilePath, FileMode.CreateNew);

                // Encoding.Unicode writes UTF-16 little-endian text preceded by a byte order mark.
                StreamWriter sw = new StreamWriter(file,Encoding.Unicode);

                foreach(string item in data)
                {
                    // Rows end with Environment.NewLine, so the separator depends on the platform.
                    sw.WriteLine(item);
                }

                // Closing the writer flushes its buffered text into the file.
                sw.Close();
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Releases the handle even if enumerating data throws; rows already written stay
                // in the file.
                if(file != null)
                {
                    file.Close();
                    file.Dispose();
                    file = null;
                }
            }
        }
        #endregion

    }
}
