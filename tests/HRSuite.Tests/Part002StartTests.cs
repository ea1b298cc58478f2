using System.Collections.Specialized;
using System.Globalization;
using System.Web.Mvc;
using ERPWeb;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>The start of 002_ERPWeb: what MvcApplication registers, and the login.</summary>
    public class Part002StartTests
    {
        private class AnyController : Controller
        {
        }

        private static object BindString(string posted)
        {
            var values = new NameValueCollection();
            if (posted != null)
                values.Add("name", posted);
            var bindingContext = new ModelBindingContext
            {
                ModelName = "name",
                ValueProvider = new NameValueCollectionValueProvider(values, CultureInfo.InvariantCulture),
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(string))
            };
            return new TrimStringModelBinder().BindModel(new ControllerContext { Controller = new AnyController() }, bindingContext);
        }

        [Fact]
        public void StringBinder_TrimsPostedValues_ButLeavesBlankOnesAsTheyCame()
        {
            Assert.Equal("a b", BindString("  a b "));
            Assert.Equal("  ", BindString("  "));
            Assert.Null(BindString(null));
        }
    }
}
