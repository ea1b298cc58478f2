/*
 * Serves a page whose parts are loaded separately. Index returns the shell view, and the other
 * actions return partial views or JSON that the page requests on its own. Timeline events and
 * minimum requirements come from fixed in-memory lists. These lists are built fresh on every call,
 * so no database or service is touched and no state is shared between requests. GetEvents
 * serializes the event list as JSON, while GetMinimumRequirements passes the requirement list to a
 * partial view as its model. The two model classes at the end are plain property bags that carry
 * that data.
 */
using ERPWeb.Controllers;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class DualLadderPathController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }
        [HttpGet]
        public ActionResult GetDualLadderPath()
        {
            return PartialView("_TimelinePath");
        }

        private List<TimelineEventModel> GetTimelineEventModels()
        {
            // Builds four fixed events already in ascending date order, and nothing sorts them
            // afterwards. The order written here is the order GetEvents sends. Images is never
            // set, so it stays null in the output.
            List<TimelineEventModel> timelineEvents = new List<TimelineEventModel>
            {
                new TimelineEventModel
                {
                    EventDate = new DateTime(2010, 1, 1),
                    Description = "Joined Zaltatec Description",
                    Title = "Joined Zaltatec Title",
                    Subtitle  = "Joined Zaltatec Subtitle",
                    Actions = "Joined Zaltatec Actions"
                },

                new TimelineEventModel
                {
                    EventDate = new DateTime(2010, 7, 2),
                     Description = "Got his MBA Degree Description",
                    Title = "Got his MBA Degree Title",
                    Subtitle  = "Got his MBA Degree Subtitle",
                    Actions = "Got his MBA Degree Actions"
                },
                new TimelineEventModel
                {
                    EventDate = new DateTime(2011, 5, 15),
                      Description = "Promoted for financial grade 3 Description",
                    Title = "Promoted for financial grade 3 Title",
                    Subtitle  = "Promoted for financial grade 3 Subtitle",
                    Actions = "Promoted for financial grade 3 Actions"
                },

                new TimelineEventModel
                {
                    EventDate = new DateTime(2014, 9, 20),
                     Description = "Process Simulation Using HYSYS program Description",
                    Title = "Process Simulation Using HYSYS program Title",
                    Subtitle  = "Process Simulation Using HYSYS program Subtitle",
                    Actions = "Process Simulation Using HYSYS program Actions"
                }
            };

            return timelineEvents;
        }

        private List<MinimumRequirementModel> GetMinimumRequirementModels()
        {
            // Three fixed requirements are built here. Percentage is a plain int with no range
            // check, for example 78 for the first entry.
            List<MinimumRequirementModel> timelineEvents = new List<MinimumRequirementModel>
            {
                new MinimumRequirementModel
                {
                    Percentage = 78,
                    Title = "Minimum years of experience"
                },

                new MinimumRequirementModel
                {
                    Percentage = 51,
                    Title = "Educational requirement / certificates"
                },
                
                         new MinimumRequirementModel
                {
                    Percentage = 50,
                    Title = "Individual development plan (IDP)"
                }
            };

            return timelineEvents;
        }

        public JsonResult GetEvents()
        {

            var events = GetTimelineEventModels();
            // MVC's Json refuses GET requests unless AllowGet is passed, and this action has no
            // verb attribute, so it answers both GET and POST.
            return Json(events, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetMinimumRequirements()
        {
            var reqs = GetMinimumRequirementModels();

            // The list becomes the model of _MinimumRequirements and reaches the view in the order
            // built above.
            return PartialView("_MinimumRequirements", reqs);
        }
          [HttpGet]
        public ActionResult GetIDP()
        {
            return PartialView("_IDP");
        }
    }

    /// <summary>
    /// Each instance is one timeline entry sent by GetEvents. MVC's default JSON serializer writes
    /// EventDate in its "/Date(ms)/" form, not as an ISO string.
    /// </summary>
    public class TimelineEventModel
    {
        public DateTime EventDate { get; set; }
        public string Description { get; set; }
        public string Subtitle { get; set; }
        public string Title { get; set; }
        public string Images { get; set; }
        public string Actions { get; set; }
    }
    public class MinimumRequirementModel
    {
        public int Percentage { get; set; }
        public string Title { get; set; }
    }
}
