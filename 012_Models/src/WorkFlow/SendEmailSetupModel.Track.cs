using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A request type's reminder mails (table WF_SendEmailSetup): after FLevelFromHourCount..FLevelToHourCount hours the
    /// signer is reminded (repeated at the hours of FLevelHoursRepeatReminder), then the request goes up to a user type or is
    /// approved by itself; CC/BCC lists are kept as comma lists of user codes and shown as lists.</summary>
    public partial class SendEmailSetupModel
    {
        public int? SendEmailSetupCode { get; set; }
        public int RequestTypeId { get; set; }
        public int? FLevelFromHourCount { get; set; }
        public int? FLevelToHourCount { get; set; }
        public string FLevelHoursRepeatReminder { get; set; }
        public string FLevelCC { get; set; }
        public string FLevelBcc { get; set; }
        public int? ToUpLevelUserTypeCode { get; set; }
        public string UpLevelCC { get; set; }
        public string UpLevelBcc { get; set; }
        public bool? AutoApprovalRequest { get; set; }
        public List<int> HoursRepeat { get; set; }
        public List<int> FLevelCCs { get; set; }
        public List<int> FLevelBccs { get; set; }
        public List<int> UpLevelCCs { get; set; }
        public List<int> UpLevelBccs { get; set; }
    }

    public partial class SubContractGroupModel
    {
        public int SubContractGroupCode { get; set; }
        public string Name { get; set; }
    }
}
