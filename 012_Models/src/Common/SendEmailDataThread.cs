using Models.Base;

namespace Models.Common
{
    /// <summary>
    /// A snapshot of the request-bound values (user, branch, connections, settings) that mail sending needs
    /// when it runs on a background thread, where the session and the request are gone.
    /// </summary>
    public class SendEmailDataThread
    {
        public int UserCode { get; set; }
        public int CurrEmployeeCode { get; set; }
        public string ConnectionString { get; set; }
        public string LoggingConnectionString { get; set; }
        public string AppConnectionString { get; set; }
        public int BranchId { get; set; }
        public Languages CurrentLanguage { get; set; }
        public int? LocationCode { get; set; }
        public bool IsGeneralPassword { get; set; }
        public bool IsSendMail { get; set; }
        public int? ClientCode { get; set; }
        public string EmailFilesFolder { get; set; }
        public string AternateReceiveEmail { get; set; }
        public string ApplicationPath { get; set; }
        public string WhatsAppAlternateMobileNumber { get; set; }
        public bool VacationRequestAttachment { get; set; }
        public bool HasWhatsAppService { get; set; }
        public int SendWhatsAppMessageSetting { get; set; }
        public bool CanWorkBy465 { get; set; }
    }
}
