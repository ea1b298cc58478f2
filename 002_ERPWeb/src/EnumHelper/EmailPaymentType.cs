namespace ERPWeb.EnumHelper
{
    /// <summary>The e-mail templates of the payroll mails, by their EmailTemplateCode.</summary>
    public static class EmailPaymentType
    {
        public const int Salary_Notification = (int)global::Models.Base.EmailTemplateCodes.SendSalaryNotification;
    }
}
