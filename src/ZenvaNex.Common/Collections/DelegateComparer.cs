/*
 * Adapts two delegates into an IEqualityComparer<T>, so LINQ operators such as Distinct can
 * compare items by rules the caller supplies.
 */
using System;
using System.Collections.Generic;

namespace ZenvaNex.Common
{
    /// <summary>
    /// Class used to facilitates LINQ queries
    /// </summary>
    public class DelegateComparer<T> : IEqualityComparer<T>
    {
        Func<T, T, bool> _equals;
        Func<T, int> _hashCode;

        public DelegateComparer(Func<T, T, bool> equals, Func<T, int> hashCode)
        {
            _equals = equals;
            _hashCode = hashCode;
        }

        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            // With no hash delegate, the object's own GetHashCode is used, and it must then agree
            // with the equality delegate.
            if (_hashCode != null)
                return _hashCode(obj);

            return obj.GetHashCode();
        }
    }

}
