using System;

namespace ZenvaNex.Common.FileUtils
{
    /// <summary>
    /// Exception raised when parsing fails.
    /// </summary>
    /// <typeparam name="T">Type of the content that failed to parse.</typeparam>
    public class ParseException<T> : Exception {

        /// <summary>
        /// The content that failed to parse.
        /// </summary>
        public T ParseContent { get; private set; }

        /// <summary>
        /// Initializes an instance of ParseException.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        /// <param name="parseContent">The content that failed to parse.</param>
        public ParseException(string message, T parseContent) : base(message) {
            // ParseContent has a private setter, so the constructors are the only place it is
            // assigned.
            ParseContent = parseContent;
        }

        /// <summary>
        /// Initializes an instance of ParseException.
        /// </summary>
        /// <param name="message">Message of the exception.</param>
        /// <param name="inner">The inner exception.</param>
        /// <param name="parseContent">The content that failed to parse.</param>
        public ParseException(string message, Exception inner, T parseContent) : base(message, inner) {
            // The inner exception goes to the base class; the failed content is kept separately
            // for callers to inspect.
            ParseContent = parseContent;
        }
    }
}
