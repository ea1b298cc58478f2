using System;
using System.IO;
using System.Web.Mvc;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ERPWeb
{
    /// <summary>
    /// Binds the action parameter named Param from a JSON request body, as JsonDataType (lists of models that the
    /// default binder can't read from a posted JSON array). Where the body is an object holding a member named
    /// Param (an action with several JSON parameters), that member is bound; else the whole body.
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
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8, true, 1024, true))
                    inputContent = reader.ReadToEnd();
                var body = string.IsNullOrWhiteSpace(inputContent) ? null : JToken.Parse(inputContent);
                var member = (body as JObject)?.GetValue(Param, StringComparison.OrdinalIgnoreCase);
                filterContext.ActionParameters[Param] = (member ?? body)?.ToObject(JsonDataType);
            }
            base.OnActionExecuting(filterContext);
        }
    }
}
