using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Xunit;

namespace HRSuite.Tests
{
    /// <summary>Reads the anonymous object a controller's JSON answer carries.</summary>
    internal static class JsonAnswer
    {
        public static object Field(ActionResult result, string name) => Member(Assert.IsType<JsonResult>(result).Data, name);

        public static object Member(object data, string name) => data.GetType().GetProperty(name).GetValue(data);

        /// <summary>A grid's read of all its rows.</summary>
        public static DataSourceRequest All => new DataSourceRequest { Page = 1, PageSize = 100000 };

        /// <summary>The rows of a grid's read answer.</summary>
        public static List<T> Rows<T>(ActionResult result) => ((DataSourceResult)Assert.IsType<JsonResult>(result).Data).Data.Cast<T>().ToList();

        /// <summary>The answer's flag (its first bool: status, result, Item1, isSuccess), with its message when it is not the one expected.</summary>
        public static void Answer(bool expected, ActionResult result)
        {
            var data = Assert.IsType<JsonResult>(result).Data;
            var values = data.GetType().GetProperties().Select(p => p.GetValue(data)).ToList();
            Assert.True(expected == values.OfType<bool>().First(), values.OfType<string>().FirstOrDefault());
        }
    }
}
