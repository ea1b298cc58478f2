using System.Collections.Generic;
using System.Linq;
using Kendo.Mvc.UI;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>A whole list the API returned, as the grid's result: every row, the total its count.</summary>
        protected DataSourceResult ConvertListResultToDataSourceResult<T>(IEnumerable<T> result)
        {
            var list = result?.ToList() ?? new List<T>();
            return new DataSourceResult
            {
                Data = list,
                Total = list.Count
            };
        }
    }
}
