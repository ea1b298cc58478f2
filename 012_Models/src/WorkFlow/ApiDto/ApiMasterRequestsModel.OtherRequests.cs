using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The request parts of the new section/department, medical insurance and transfer-from-department screens.</summary>
    public partial class ApiMasterRequestsModel
    {
        public NewSectionDepartRequestModel NewSectionDepartRequest { get; set; }
        public MedicalInsuranceRegisterRequestModel MedicalInsuranceRequest { get; set; }
        public TransferRequestModel TransferRequestNavigations { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>A request for a new section (and, when DepartmentCode is empty, a new department under the division).</summary>
    public partial class NewSectionDepartRequestModel
    {
        public int MasterRequestCode { get; set; }
        public bool IsNewDepartment { get; set; }
        public string DivisionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string DepartmentAr { get; set; }
        public string DepartmentEn { get; set; }
        public string SectionNameAr { get; set; }
        public string SectionNameEn { get; set; }
    }

    /// <summary>A medical insurance register (or cancel) request: the status asked for and the family members it covers.</summary>
    public partial class MedicalInsuranceRegisterRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int? MedicalInsuranceRequestStatusCode { get; set; }
        public MedicalInsuranceRequestStatusModel MedicalInsuranceRequestStatusCodeNavigation { get; set; }
        public List<MedicalInsuranceRequestFamilyMemberModel> MedicalInsuranceRequestFamilyMembers { get; set; } = new List<MedicalInsuranceRequestFamilyMemberModel>();
    }

    /// <summary>A family member named on a medical insurance request.</summary>
    public partial class MedicalInsuranceRequestFamilyMemberModel
    {
        public int MedicalInsuranceRequestFamilyMemberCode { get; set; }
        public int MasterRequestCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string IdNumber { get; set; }
        public int? RelativeTypeCode { get; set; }
    }

    public partial class MedicalInsuranceRequestStatusModel
    {
        public int MedicalInsuranceRequestStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }

    /// <summary>The transfer part of a transfer-from-department request: the employee's current place and the one asked for.</summary>
    public partial class TransferRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string PositionCode { get; set; }
        public string NewPositionCode { get; set; }
        public int? TransferReasonCode { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public IntroductionLetterRequestModel IntroductionLetterRequest { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>The letter part of an introduction letter request: the kind of letter asked for.</summary>
    public partial class IntroductionLetterRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int LetterTypeCode { get; set; }
    }

    public partial class letterTypeModel
    {
        /// <summary>The letter shows the employee's financial data, so only a user with the employee's full option may print it.</summary>
        public bool IsShowAccordingFinancial { get; set; }
        /// <summary>The report that prints this kind of letter.</summary>
        public string ReportName { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public EmployeeDelegationRequestModel EmployeeDelegationRequestNavigations { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>The delegation an employee delegation request asks to approve (Emp_Delegation.DelegationId).</summary>
    public partial class EmployeeDelegationRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int DelegationId { get; set; }
    }
}
