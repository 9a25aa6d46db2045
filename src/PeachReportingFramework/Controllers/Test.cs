/*
 * Sorts a list in place by a property named at run time, found by reflection on the first
 * element's type, and returns that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeachReportingFramework.Controllers
{
    public static class Test
    {
        public static List<T> SortList<T>(this List<T> dataSource, string fieldName, bool asc)
        {
            // remove spaces from the field name
            fieldName = fieldName.Replace(" ", "");

            if (dataSource.Count == 0)
            {
                return dataSource;
            }
            var t = dataSource.FirstOrDefault()!.GetType();
            var propInfo = t.GetProperty(fieldName);
            Comparison<T> comparison = (T a, T b) =>
            {
                // Descending order comes from swapping the operands, not from negating the result.
                var left = asc ? propInfo.GetValue(a, null) : propInfo.GetValue(b, null);
                var right = asc ? propInfo.GetValue(b, null) : propInfo.GetValue(a, null);
                // A null sorts first; values that are not comparable compare as equal.
                return left is IComparable aa ? aa.CompareTo(right) : right is IComparable bb ? -bb.CompareTo(left) : 0;
            };
            // List.Sort is unstable, so items with equal keys may change their relative order.
            dataSource.Sort(comparison);
            return dataSource;
        }
    }
}
