/*
 * Registers the Meeting area so its Web API and MVC controllers are reached under the "Meeting/"
 * URL prefix.
 */
namespace ERPWeb.Areas.Meeting
{
  using System.Web.Http;
  using System.Web.Mvc;

  public class MeetingAreaRegistration : AreaRegistration
  {
    public override string AreaName
    {
      get
      {
        return "Meeting";
      }
    }

    public override void RegisterArea(AreaRegistrationContext context)
    {
      // Web API route: /Meeting/api/{controller}, with an optional id, is mapped before the MVC
      // route.
      context.Routes.MapHttpRoute("Meeting_DefaultApi", "Meeting/api/{controller}/{id}", new { id = RouteParameter.Optional });
      context.MapRoute("Meeting_default", "Meeting/{controller}/{action}/{id}", new { action = "Index", id = UrlParameter.Optional });
    }
  }
}
