/*
 * Base for turning one raw record of type T into a single output string. Parse first validates the
 * record, then converts it with the subclass's ParseCore. Any failure reaches the caller as
 * ParseException<T>. GetString helps subclasses cut fixed-width fields out of a StringReader.
 */
using System;
using System.IO;
using ZenvaNex.Common.FileUtils;

namespace ZenvaNex.Common.FileUtils
{
    public abstract class RawDataLineParser<T>
	{
        public char Separator { get; private set; }

        protected abstract string ParseCore(T content);

        protected abstract void BaseValidateContent(T content);

        public RawDataLineParser(char separator)
		{
            Separator = separator;
		}

		public string Parse (T content)
		{
            // ParseException<T> thrown by a subclass passes through unchanged. Any other exception
            // is wrapped together with the failing content.
            try
            {
                BaseValidateContent(content);
                return ParseCore(content);
            }
            catch(Exception exc)
            {
                if (exc is ParseException<T>)
                {
                    throw exc as ParseException<T>;
                }
                else
                {
                    throw new ParseException<T>("Parse failed", exc, content);
                }
            }
		}

        /// <summary>
        /// Skips offset characters from the reader's current position, then reads numChars and
        /// trims them. A blank result becomes null. For example, offset 2 and numChars 3 on
        /// "abcdef" give "cde". The reader is left after the field, so later calls count from
        /// there.
        /// </summary>
        protected string GetString(StringReader sr, int offset, int numChars)
        {
            char[] toGet = new char[numChars];
            if (offset > 0)
            {
                char[] blackhole= new char[offset];
                sr.Read(blackhole, 0, offset);
            }

            sr.Read(toGet, 0, numChars);
            string result = new string(toGet).Trim();
            return string.IsNullOrEmpty(result) ? null : result;
        }
	}
}
