using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The fields an event's e-mail template may show (@Model.Title, ...).
    /// </summary>
    public class EventFields
    {
        [Display(Name = "CoordinatorName", ResourceType = typeof(TransRepResources))]
        public string CoordinatorName { get; set; }

        [Display(Name = "Title", ResourceType = typeof(TransRepResources))]
        public string Title { get; set; }

        [Display(Name = "Description", ResourceType = typeof(TransRepResources))]
        public string Description { get; set; }

        [Display(Name = "StartDate", ResourceType = typeof(TransRepResources))]
        public string Start { get; set; }

        [Display(Name = "EndDate", ResourceType = typeof(TransRepResources))]
        public string End { get; set; }
    }
}
