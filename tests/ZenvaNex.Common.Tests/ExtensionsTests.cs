/*
 * Checks that the Distinct extension judges items by the given equality delegate, with a hash
 * delegate and without one.
 */
using System;
using System.Linq;
using Xunit;

namespace ZenvaNex.Common.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void DistinctUsesTheEqualityDelegate()
        {
            Func<string, string, bool> sameIgnoringCase = (a, b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            string[] items = { "a", "A", "b", "a" };

            // "a" and "A" count as equal, and the first one seen survives in its first-seen place,
            // so {a, A, b, a} gives {a, b}.
            Assert.Equal(new[] { "a", "b" }, items.Distinct(sameIgnoringCase, s => s.ToLowerInvariant().GetHashCode()).ToArray());
            // Without a hash delegate every item is compared with the delegate
            Assert.Equal(new[] { "a", "b" }, items.Distinct(sameIgnoringCase).ToArray());
        }
    }
}
