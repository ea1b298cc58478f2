// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): the grid's data request and its result.
using System.Collections;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Kendo.Mvc.UI
{
    public class DataSourceRequest
    {
        public DataSourceRequest()
        {
            Page = 1;
            Sorts = new List<SortDescriptor>();
            Filters = new List<IFilterDescriptor>();
        }

        public int Page { get; set; }

        public int PageSize { get; set; }

        public IList<SortDescriptor> Sorts { get; set; }

        public IList<IFilterDescriptor> Filters { get; set; }
    }

    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }

        public int Total { get; set; }

        public object Errors { get; set; }
    }

    /// <summary>Binds a <see cref="DataSourceRequest"/> from the grid's request values: page, pageSize, sort, filter.</summary>
    public class DataSourceRequestAttribute : CustomModelBinderAttribute
    {
        public override IModelBinder GetBinder()
        {
            return new DataSourceRequestModelBinder();
        }
    }

    public class DataSourceRequestModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var request = new DataSourceRequest();

            int number;
            if (int.TryParse(GetValue(bindingContext, "page"), out number))
                request.Page = number;
            if (int.TryParse(GetValue(bindingContext, "pageSize"), out number))
                request.PageSize = number;

            request.Sorts = DataSourceDescriptorSerializer.DeserializeSorts(GetValue(bindingContext, "sort"));
            request.Filters = DataSourceDescriptorSerializer.DeserializeFilters(GetValue(bindingContext, "filter"));
            return request;
        }

        private static string GetValue(ModelBindingContext bindingContext, string key)
        {
            var result = bindingContext.ValueProvider.GetValue(key);
            return result == null ? null : result.AttemptedValue;
        }
    }
}
