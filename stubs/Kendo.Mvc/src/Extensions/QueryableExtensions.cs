// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): applies the grid's filters, sorts and paging
// to a list or a query and hands back one page with the total count.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Kendo.Mvc.UI;

namespace Kendo.Mvc.Extensions
{
    public static class QueryableExtensions
    {
        public static DataSourceResult ToDataSourceResult(this IEnumerable enumerable, DataSourceRequest request)
        {
            if (enumerable == null)
                throw new ArgumentNullException("enumerable");
            return enumerable.AsQueryable().ToDataSourceResult(request);
        }

        public static DataSourceResult ToDataSourceResult(this IQueryable queryable, DataSourceRequest request)
        {
            if (queryable == null)
                throw new ArgumentNullException("queryable");

            var elementType = queryable.ElementType;
            var parameter = Expression.Parameter(elementType, "item");

            foreach (var filter in request.Filters)
            {
                var predicate = Expression.Lambda(filter.CreateFilterExpression(parameter), parameter);
                queryable = Call(queryable, "Where", new[] { elementType }, predicate);
            }

            var total = queryable.Provider.Execute<int>(
                Expression.Call(typeof(Queryable), "Count", new[] { elementType }, queryable.Expression));

            var first = true;
            foreach (var sort in request.Sorts)
            {
                queryable = Order(queryable, parameter, sort.Member, sort.SortDirection, first);
                first = false;
            }

            if (request.PageSize > 0)
            {
                // a query sent to a database has to be ordered before it can be paged
                if (first && !(queryable.Provider is EnumerableQuery))
                {
                    var key = elementType.GetProperties().FirstOrDefault(p => p.PropertyType.IsPrimitive || p.PropertyType == typeof(string));
                    if (key != null)
                        queryable = Order(queryable, parameter, key.Name, ListSortDirection.Ascending, true);
                }
                var skip = Math.Max(request.Page - 1, 0) * request.PageSize;
                queryable = Call(queryable, "Skip", new[] { elementType }, Expression.Constant(skip));
                queryable = Call(queryable, "Take", new[] { elementType }, Expression.Constant(request.PageSize));
            }

            var data = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(elementType));
            foreach (var item in queryable)
                data.Add(item);

            return new DataSourceResult { Data = data, Total = total };
        }

        private static IQueryable Order(IQueryable queryable, ParameterExpression parameter, string memberPath, ListSortDirection direction, bool first)
        {
            Expression member = parameter;
            foreach (var name in memberPath.Split('.'))
                member = Expression.PropertyOrField(member, name);
            var method = (first ? "OrderBy" : "ThenBy") + (direction == ListSortDirection.Descending ? "Descending" : "");
            return Call(queryable, method, new[] { parameter.Type, member.Type }, Expression.Lambda(member, parameter));
        }

        private static IQueryable Call(IQueryable queryable, string method, Type[] typeArguments, Expression argument)
        {
            var call = Expression.Call(typeof(Queryable), method, typeArguments, queryable.Expression,
                argument is LambdaExpression ? Expression.Quote(argument) : argument);
            return queryable.Provider.CreateQuery(call);
        }
    }
}
