/*
 * Joins the elements of a string array with '|' after rejecting a null array or null elements. For
 * example, {"a","b"} gives "a|b".
 */
using System;
using System.Linq;

namespace ZenvaNex.Common.FileUtils
{
	public class RawDataJaggedArrayLineParser : RawDataLineParser<string[]>
	{
        public RawDataJaggedArrayLineParser() : base('|') { }
		protected override string ParseCore (string[] line)
        {
            return string.Join(Separator.ToString(), line);
		}

		protected override void BaseValidateContent (string[] content)
		{
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            // An empty array passes here and joins to "", which RawDataParser then drops.
            if (content.Any(c => c == null))
            {
                throw new ArgumentException("Array contains null element(s)");
            }
		}
	}
}
