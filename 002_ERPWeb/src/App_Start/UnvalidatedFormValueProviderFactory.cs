using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.Web.Infrastructure.DynamicValidationHelper;

namespace ERPWeb
{
    /// <summary>
    /// The form's values for Mono, whose request hands MVC the validating form as its unvalidated one once MVC has made
    /// request validation lazy (Microsoft.Web.Infrastructure's EnableDynamicValidation): there a value bound with validation
    /// off ([AllowHtml], [ValidateInput(false)]) was refused all the same. Here MVC's form value provider reads its unvalidated
    /// values from Microsoft.Web.Infrastructure, which keeps the form as posted, as under ASP.NET; the others stay validated.
    /// </summary>
    public class UnvalidatedFormValueProviderFactory : ValueProviderFactory
    {
        /// <summary>Puts this factory in place of MVC's form value provider factory.</summary>
        public static void Apply(ValueProviderFactoryCollection factories) =>
            factories[factories.IndexOf(factories.OfType<FormValueProviderFactory>().Single())] = new UnvalidatedFormValueProviderFactory();

        public override IValueProvider GetValueProvider(ControllerContext controllerContext) =>
            new FormValueProvider(new ControllerContext(new Context(HttpContext.Current), controllerContext.RouteData, controllerContext.Controller));

        private class Context : HttpContextWrapper
        {
            private readonly HttpRequestBase _request;
            public Context(HttpContext context) : base(context) { _request = new Request(context); }
            public override HttpRequestBase Request => _request;
        }

        private class Request : HttpRequestWrapper
        {
            private readonly HttpContext _context;
            public Request(HttpContext context) : base(context.Request) { _context = context; }
            public override UnvalidatedRequestValuesBase Unvalidated => new Values(_context);
        }

        private class Values : UnvalidatedRequestValuesBase
        {
            private readonly HttpContext _context;
            public Values(HttpContext context) { _context = context; }
            public override NameValueCollection Form
            {
                get { ValidationUtility.GetUnvalidatedCollections(_context, out var form, out _); return form(); }
            }
        }
    }
}
