using System;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// An interface for datetime. DateTime is final and cannot be extended, but there are a couple of 
    /// methods in the lib that are really useful in our messaging serialization framework and many others, 
    /// so we have wrapped it in a testable shell.
    /// </summary>
    public interface IDateTime
    {
        /// <summary>
        /// Returns the current time.
        /// </summary>
        DateTime Now { get; }

        /// <summary>
        /// Returns the current date.
        /// </summary>
        DateTime Today { get; }

        /// <summary>
        /// The minimum time possible.
        /// </summary>
        DateTime MinValue { get; }

        /// <summary>
        /// Parses the string.
        /// </summary>
        /// <param name="s">the string to parse</param>
        /// <param name="result">the parse results</param>
        /// <returns>whether or not parse succeeded</returns>
        bool TryParse(string s, out DateTime result);
    }
}
