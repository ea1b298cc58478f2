using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The fingerprint request's fields that its signature screen reads.</summary>
    public partial class ApiFingerPrintRequestModel
    {
        public int EmployeeId { get; set; }
        public int TrackCode { get; set; }
        public int? FingerPrintTypeCode { get; set; }
        /// <summary>The fingerprint type's name in the screen's language (set by the screen).</summary>
        public string FingerPrintTypeName { get; set; }
        public List<ApiFingerPrintRequestSignatureModel> FingerPrintRequestSignature { get; set; }
    }

    /// <summary>One signature of a fingerprint request.</summary>
    public partial class ApiFingerPrintRequestSignatureModel
    {
        public int FingerPrintRequestSignatureId { get; set; }
        public long FingerPrintRequestId { get; set; }
        public int? StepNumber { get; set; }
        /// <summary>The signer's reply; 0 while none was chosen.</summary>
        public int Approved { get; set; }
    }

    /// <summary>The fingerprint request with what its signature screen shows beside it.</summary>
    public partial class FingerPrintTotalDetailsModelForFront
    {
        public ApiFingerPrintRequestModel FingerPrintNavigation { get; set; }
        public FingerPrintTypeModel FingerPrintTypeNavigation { get; set; }
        public bool IsOrderTrack { get; set; }
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
    }
}
