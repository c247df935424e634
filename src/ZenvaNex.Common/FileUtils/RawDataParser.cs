/*
 * Applies the LineParser to each input record in order and gathers the non-empty results.
 * LineParser must be set before Parse is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenvaNex.Common.FileUtils;

namespace ZenvaNex.Common.FileUtils
{
	public class RawDataParser<T>
	{
        public RawDataLineParser<T> LineParser { get;set;}

		public string[] Parse (T[] lines)
		{
            if (LineParser == null)
                throw new InvalidOperationException("Property LineParser is not set");

			if (lines == null || lines.Length == 0)
			    return new string[0];                
			
			var result = new List<string>();

			for (int i = 0; i < lines.Length; i++)
            {
                var line = LineParser.Parse(lines[i]);
                // Null or empty results are dropped, so the output can be shorter than the input.
                if (!string.IsNullOrEmpty(line))
				    result.Add(line);
			}
			return result.ToArray();
		}
	}
}
