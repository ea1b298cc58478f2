using System.IO;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// Renders a partial view of this controller with the model into a string, for actions that hand HTML back
        /// inside a JSON answer.
        /// </summary>
        protected string RenderRazorViewToString(string viewName, object model)
        {
            ViewData.Model = model;
            using (var writer = new StringWriter())
            {
                ViewEngineResult viewResult = ViewEngines.Engines.FindPartialView(ControllerContext, viewName);
                var viewContext = new ViewContext(ControllerContext, viewResult.View, ViewData, TempData, writer);
                viewResult.View.Render(viewContext, writer);
                viewResult.ViewEngine.ReleaseView(ControllerContext, viewResult.View);
                return writer.GetStringBuilder().ToString();
            }
        }
    }
}
