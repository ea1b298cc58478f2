using System.Web.Mvc;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>Reads a member of the anonymous object a controller's JSON answer carries.</summary>
    internal static class JsonAnswer
    {
        public static object Field(ActionResult result, string name) => Member(Assert.IsType<JsonResult>(result).Data, name);

        public static object Member(object data, string name) => data.GetType().GetProperty(name).GetValue(data);
    }
}
