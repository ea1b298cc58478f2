using System;
using System.IO;
using System.Web.Mvc;
using Newtonsoft.Json;

namespace ERPWeb
{
    /// <summary>
    /// Binds the action parameter named Param from a JSON request body, as JsonDataType (lists of models that the
    /// default binder can't read from a posted JSON array).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class JsonFilterAttribute : ActionFilterAttribute
    {
        public string Param { get; set; }
        public Type JsonDataType { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var request = filterContext.HttpContext.Request;
            if ((request.ContentType ?? string.Empty).Contains("application/json"))
            {
                string inputContent;
                request.InputStream.Position = 0;
                using (var reader = new StreamReader(request.InputStream))
                    inputContent = reader.ReadToEnd();
                filterContext.ActionParameters[Param] = JsonConvert.DeserializeObject(inputContent, JsonDataType);
            }
            base.OnActionExecuting(filterContext);
        }
    }
}
