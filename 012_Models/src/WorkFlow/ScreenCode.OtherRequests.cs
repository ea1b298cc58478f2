namespace Models.WorkFlow
{
    /// <summary>Privilege codes of the maintenance, medical inquiry/insurance, new section, task force and transfer-from-department
    /// screens; the first commit writes no number for them.</summary>
    public static partial class ScreenCode
    {
        public const int MaintenanceRequestSignature = 41001;
        public const int MaintenanceRequestSignatureSave = 41002;
        public const int MaintenanceRequestSignatureSaveDone = 41003;
        public const int MedicalInquiryRequestSignature = 41004;
        public const int NewSectionDepartRequestSignature = 41005;
        public const int MedicalInsuranceCancelRequestSignature = 41006;
        public const int ManageTaskForceRequestsSignature = 41007;
        public const int AddTransferRequestFromDepartment = 41008;
        public const int DelTransferRequestFromDepartment = 41009;
    }

    /// <summary>Privilege codes of the reimbursement request screen.</summary>
    public static class ReimbursementRequestAuthorization
    {
        public const int List = 41010;
        public const int Create = 41011;
        public const int Delete = 41012;
    }
}

namespace Models.WorkFlow
{
    public static partial class ScreenCode
    {
        public const int CancelLetterRequest = 41016;
        public const int TargetRequestSignature = 41017;
    }
}
