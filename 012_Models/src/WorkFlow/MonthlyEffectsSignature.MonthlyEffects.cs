using System;

namespace Models.WorkFlow
{
    /// <summary>One row of the monthly effects approval grid as the approver posts it: the reply on a signature of a master request,
    /// and (with the change-after-closing privilege) the payroll year and period the request moves to.</summary>
    public partial class MonthlyEffectsRequestSignatureSaveModel
    {
        public int MasterRequestSignatureCode { get; set; }
        public int MasterRequestCode { get; set; }
        /// <summary>The reply (Models.Base.RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public int PYear { get; set; }
        public int Period { get; set; }
        /// <summary>Who changed the year/period and when (the signer and the signature date).</summary>
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
    }

    /// <summary>What a master request signature sends after it is committed (mail, push): the request, the signature and the next step.</summary>
    public partial class MasterRequestSendMailThread
    {
        public MasterRequestsModel MasterRequests { get; set; }
        public MasterRequestsSignatureModel MasterRequestsSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public int NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }

    public partial class MasterRequestsModel
    {
        /// <summary>The signature the approver opened (the approval screen's form).</summary>
        public int? MasterRequestSignatureCode { get; set; }
    }
}
