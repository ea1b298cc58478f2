using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SSTArchitectureBase.ExtensionMethods
{
    public static class QueryExtensions
    {
        /// <summary>Filters by the predicate only when the condition holds.</summary>
        public static IEnumerable<T> WhereIf<T>(this IEnumerable<T> source, bool condition, Func<T, bool> predicate)
        {
            return condition ? source.Where(predicate) : source;
        }

        /// <summary>Filters by the predicate only when the condition holds, in the query itself.</summary>
        public static IQueryable<T> WhereIf<T>(this IQueryable<T> source, bool condition, Expression<Func<T, bool>> predicate)
        {
            return condition ? source.Where(predicate) : source;
        }
    }
}
