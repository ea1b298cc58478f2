using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>The fields the salary notification template may show (@Model.SalaryNet, @Model.MonthNameArabic, @Model.MonthNameEnglish).</summary>
    public class SendSalaryNotificationFields
    {
        [Display(Name = "SalaryNet", ResourceType = typeof(TransRepResources))]
        public string SalaryNet { get; set; }
        [Display(Name = "MonthNameArabic", ResourceType = typeof(TransRepResources))]
        public string MonthNameArabic { get; set; }
        [Display(Name = "MonthNameEnglish", ResourceType = typeof(TransRepResources))]
        public string MonthNameEnglish { get; set; }
    }
}
