/*
 * Rejects requests whose headers or User-Agent look like an HTTP client, testing or proxy tool,
 * before the MVC action runs. OnActionExecuting checks a few Postman headers, then a User-Agent
 * scan done by DetectApiTool against CommonApiTools, then every header named in ToolHeaderLst. Any
 * hit sets a 403 JSON result, and that result stops the action from running. The checks never
 * return early, so several hits just rewrite the same result.
 */
namespace ERPWeb.App_Start
{
    using ERPWeb.Controllers;

    using System;
    using System.Linq;
    using System.Text.RegularExpressions;


    using System.Web.Mvc;
    using System.Web;

    using global::Models.Base;
    using global::Models.Base.Resources;
    using global::Models.AdminComm.Resources;

    public class BlockApiAccessAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Matched as substrings of the lower-cased User-Agent in array order, so the first entry
        /// found is the one returned; entries have to stay lower case to ever match.
        /// </summary>
        private static readonly string[] CommonApiTools = new string[]
        {
            "postman", "insomnia", "curl", "wget", "python-requests", "python-urllib",
            "apache-httpclient", "rest-client", "swagger", "jmeter", "soapui",
            "fiddler", "charles", "katalon", "selenium", "apachebench", "loadrunner"
        };

        /// <summary>
        /// Checked by presence alone; a header's value is never read.
        /// </summary>
        private static readonly string[] ToolHeaderLst = new string[]
        {
            "Postman-Token", "X-Postman-Signature", "X-Postman-Track", "X-Insomnia-Plugin",
            "X-Insomnia-Cookie", "X-JMeter", "JMeter-Cookie", "X-SOAPUI-Version", "SOAPUI-Transaction",
            "X-Swagger-Token", "Swagger-API-Key", "X-Katalon-Recorder", "X-Katalon-Test",
            "X-Fiddler", "X-RequestOrigin"
        };

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var request = filterContext.HttpContext.Request;
            var headers = request.Headers;

            // A missing User-Agent becomes an empty string, which matches no entry, so
            // DetectApiTool returns null for it.
            string userAgent = (filterContext.HttpContext.Request.Headers["User-Agent"] ?? string.Empty).ToLowerInvariant();
            string detectedTool = DetectApiTool(userAgent);

            // The Contains("Postman") test runs on the raw header and is case-sensitive, unlike
            // the lower-cased scan in DetectApiTool.
            if (headers["Postman-Token"] != null || request.Headers["User-Agent"]?.Contains("Postman") == true || headers["X-Postman-Interceptor"] != null || !string.IsNullOrEmpty(detectedTool))
            {
                filterContext.Result = new JsonResult
                {
                    Data = new { result = false, message = " not allowed to access system." },
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };

                // TrySkipIisCustomErrors keeps IIS from swapping the 403 body for its own error
                // page, so the client still receives the JSON.
                filterContext.HttpContext.Response.StatusCode = 403;
                filterContext.HttpContext.Response.StatusDescription = "Forbidden";
                filterContext.HttpContext.Response.TrySkipIisCustomErrors = true;
            }

            foreach (string HeaderKey in ToolHeaderLst)
            {
                if (headers[HeaderKey ?? ""] != null)
                {
                    filterContext.Result = new JsonResult
                    {
                        Data = new { result = false, message = " not allowed to access system." },
                        JsonRequestBehavior = JsonRequestBehavior.AllowGet
                    };

                    filterContext.HttpContext.Response.StatusCode = 403;
                    filterContext.HttpContext.Response.StatusDescription = "Forbidden";
                    filterContext.HttpContext.Response.TrySkipIisCustomErrors = true;
                }
            }
            // Reached whether or not a result was set; a non-null Result is what makes MVC skip
            // the action.
            base.OnActionExecuting(filterContext);

        }

        /// <summary>
        /// Example: a User-Agent containing "Python-Requests" lowers to "python-requests" and
        /// returns that entry; an ordinary browser string matches nothing and yields null.
        /// </summary>
        private string DetectApiTool(string userAgent)
        {
            if (userAgent.Contains("curl") || Regex.IsMatch(userAgent, @"curl/\d+"))
                return "curl";

            foreach (string tool in CommonApiTools)
            {
                if (userAgent.Contains(tool))
                    return tool;
            }

            if (Regex.IsMatch(userAgent, @"Mozilla.*Chrome.*Safari") && userAgent.Contains("electron"))
                return "insomnia";

            return null;
        }
    }
}
