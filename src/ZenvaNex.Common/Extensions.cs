/*
 * Extension overloads of LINQ Distinct that build a DelegateComparer from caller-supplied
 * delegates, so items can be deduplicated by custom equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenvaNex.Common {
    public static class Extensions {
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> items, Func<T,T,bool> equals, Func<T,int> hashCode) {
            return items.Distinct(new DelegateComparer<T>(equals, hashCode));
        }

        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> items, Func<T, T, bool> equals) {
            // Every item gets hash 0, so Distinct must call the equality delegate on each pair
            // that might match.
            return items.Distinct(new DelegateComparer<T>(equals, item => 0));
        }        
    }
}
