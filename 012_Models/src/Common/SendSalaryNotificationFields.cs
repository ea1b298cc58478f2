namespace Models.Common
{
    /// <summary>The fields the salary notification template may show (@Model.SalaryNet, @Model.MonthNameArabic, @Model.MonthNameEnglish).</summary>
    public class SendSalaryNotificationFields
    {
        public string SalaryNet { get; set; }
        public string MonthNameArabic { get; set; }
        public string MonthNameEnglish { get; set; }
    }
}
