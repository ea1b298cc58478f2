namespace Models.Base
{
    /// <summary>
    /// Privilege codes of the employee's own screens (home page, profile tabs, user settings), checked as plain numbers
    /// (CheckAuthorization(int), SSTPermissionAction). The save privilege of a
    /// screen may be the screen's code + 1 (UserSettings).
    /// </summary>
    public static partial class SecurityPrivilege
    {
        public const int MyProfile = 24001;
        public const int SaveMyProfile = 24002;
        public const int ChangePassword = 24003;
        public const int SaveChangePassword = 24004;
        public const int UserSettings = 24005;
        // 24006: UserSettings + 1, saving the user settings
        public const int Contract = 24007;
        public const int EmployeeHealthCard = 24008;
        public const int EmployeeComprehensiveInsurance = 24009;
        public const int EmployeePromotions = 24010;
        public const int EmployeeQualification = 24011;
        public const int EmployeePermissions = 24012;
        public const int SalaryInfo = 24013;
        public const int SalarySheet = 24014;
        public const int EmployeeSocialInsurance = 24015;
        public const int EmployeeHealthInsurance = 24016;
        public const int BalanceCheck = 24017;
        public const int EmployeeTasks = 24018;
        public const int MyAttendance = 24019;
        public const int MedicalCare = 24020;
        public const int AbsenceAndVacation = 24021;
        public const int Request_BranchTransferRequestSignature = 24022;
        public const int Request_BranchTransferRequestFromDepartmentsSignature = 24023;
        public const int Request_BranchTransferRequestFromDepartmentsSignature_Save = 24024;
        public const int WorkflowClientPromotionsRequestsSignatures = 24025;
        public const int WorkflowClientPromotionsRequestsSignaturesApproval = 24026;
        public const int WorkflowClientPromotionsRequestsSignaturesApprovalSave = 24027;
    }
}
