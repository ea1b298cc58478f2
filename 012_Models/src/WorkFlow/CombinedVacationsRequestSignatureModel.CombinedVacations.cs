using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A signer's row of a combined vacation request (table WF_CombinedVacationsRequestSignature). The signatures
    /// of a request are on the first vacation row of its unit.</summary>
    public partial class CombinedVacationsRequestSignatureModel
    {
        public long VacationRequestSignatureId { get; set; }
        public long VacationRequestId { get; set; }
        public double UnitNumber { get; set; }
        public int StepNumber { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public int Turn { get; set; }
        public bool Closed { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? MissionPlaceCode { get; set; }
        public bool AddTrackDisclaimer { get; set; }
    }

    /// <summary>A combined vacation signature saved by the signature screen, queued for the mails and push notices sent after the batch.</summary>
    public partial class CombinedVacationSendMailThread
    {
        public CombinedVacationsRequestModel VacationRequest { get; set; }
        public CombinedVacationsRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public long NextSignId { get; set; }
        public int StepNumber { get; set; }
        public List<int> UserIdZAfterTrack { get; set; }
        public List<Personal.EmployeeModel> DisclaimerMailingList { get; set; }
        public List<int> UserIdzForDisclaimer { get; set; }
        public string NextUserSignatureLink { get; set; }
        public string SignatureLink { get; set; }
        public string DisclaimerSignatureLink { get; set; }
    }
}

namespace Models.WorkFlow
{
    public partial class CombinedVacationsRequestSignatureModel
    {
        public string RepacementName { get; set; }
    }

    /// <summary>A vacation request (table WF_VacationRequest, one row a vacation) as the signers' bridge list shows it.</summary>
    public partial class VacationRequestModel
    {
        public long VacationRequestId { get; set; }
        public int EmployeeId { get; set; }
        public int? VacationTypeId { get; set; }
        public double? DaysCount { get; set; }
        public DateTime AddDate { get; set; }
        public string AddDateHijri { get; set; }
        public DateTime FromDate { get; set; }
        public string FromDateHijri { get; set; }
        public double CurrentBalance { get; set; }
    }
}
