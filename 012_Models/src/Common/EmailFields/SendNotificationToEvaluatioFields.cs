using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The merge fields of the send notification to evaluatio e-mail templates (@Model.X in the template body).
    /// </summary>
    public class SendNotificationToEvaluatioFields
    {
        [Display(Name = "EvaluationTypeAr", ResourceType = typeof(TransRepResources))]
        public string EvaluationTypeAr { get; set; }

        [Display(Name = "EvaluationTypeEn", ResourceType = typeof(TransRepResources))]
        public string EvaluationTypeEn { get; set; }

        [Display(Name = "PeriodFromDate", ResourceType = typeof(TransRepResources))]
        public string PeriodFromDate { get; set; }

        [Display(Name = "PeriodToDate", ResourceType = typeof(TransRepResources))]
        public string PeriodToDate { get; set; }
    }
}
