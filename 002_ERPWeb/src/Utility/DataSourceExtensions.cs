using System.Collections;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

namespace ERPWeb.Utility
{
    /// <summary>The grid's page of a list (the online job search's): Kendo's filters, sorts and paging applied to it.</summary>
    public static class DataSourceExtensions
    {
        public static DataSourceResult ToDataSourceResult(this IEnumerable enumerable, DataSourceRequest request) => QueryableExtensions.ToDataSourceResult(enumerable, request);
    }
}
