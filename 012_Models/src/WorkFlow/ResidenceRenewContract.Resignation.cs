using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The residence part of a master request (one employee's residence issue or renewal and its fees).</summary>
    public partial class ApiResidenceRequestViewModel
    {
        public int? MasterRequestCode { get; set; }
        public int ResidenceTypeCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public decimal? Fee1 { get; set; }
        public decimal? Fee2 { get; set; }
        public decimal? Fee3 { get; set; }
        public decimal? Fee4 { get; set; }
        public decimal? Fee5 { get; set; }
        public string PaymentNo { get; set; }
        public string GroupName { get; set; }
        public int? GroupNo { get; set; }
        public DateTime? ResidenceExpireDate { get; set; }
    }

    /// <summary>The residence request form: one residence type for one employee or a group, a row per employee.</summary>
    public partial class ResidenceRequestViewModel
    {
        public int ResidenceTypeCode { get; set; }
        public DateTime? ResidenceExpireDate { get; set; }
        public bool IsGroup { get; set; }
        public string GroupName { get; set; }
        public List<EmployeeResidenceRequestModel> EmployeeResidences { get; set; } = new List<EmployeeResidenceRequestModel>();
    }

    /// <summary>An employee's row of the residence request form.</summary>
    public partial class EmployeeResidenceRequestModel
    {
        public int EmployeeCode { get; set; }
        public string Notes { get; set; }
        public decimal? Fee1 { get; set; }
        public decimal? Fee2 { get; set; }
        public decimal? Fee3 { get; set; }
        public decimal? Fee4 { get; set; }
        public decimal? Fee5 { get; set; }
        public string PaymentNo { get; set; }
        public DateTime? ResidenceExpireDate { get; set; }
        public List<ApiMasterRequestsFileModel> RequestsFilesx { get; set; } = new List<ApiMasterRequestsFileModel>();
    }

    /// <summary>The contract part of a master request: the contract renewed and its new period.</summary>
    public partial class RenewContractRequestModel
    {
        public int? MasterRequestCode { get; set; }
        public int? ContractCode { get; set; }
        public DateTime? ContractFromDate { get; set; }
        public DateTime? ContractToDate { get; set; }
    }

    /// <summary>The renew-contract form: one contract for the chosen employees, a row per employee.</summary>
    public partial class RenewContractRequestViewModel
    {
        public int? ContractCode { get; set; }
        public List<ApiRenewContractRequestViewModel> EmployeesRenewContract { get; set; } = new List<ApiRenewContractRequestViewModel>();
    }

    /// <summary>An employee whose contract may be renewed, with the new period asked for.</summary>
    public partial class ApiRenewContractRequestViewModel
    {
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string Notes { get; set; }
        public DateTime? ContractFromDate { get; set; }
        public DateTime? ContractToDate { get; set; }
        public List<ApiMasterRequestsFileModel> RequestsFiles { get; set; } = new List<ApiMasterRequestsFileModel>();
    }

    /// <summary>Privileges of the workflow screens that the first commit names here and numbers nowhere.</summary>
    public enum SecurityPrivilegeDefineE
    {
        ChangeResidenceRequestPaymentNo = 39001
    }
}

namespace Models.WorkFlow
{
    /// <summary>The lists of the residence request form: fees of each residence type, nationalities and establishments.</summary>
    public partial class ApiResidencyFeesNationalitiesEstablishmentModel
    {
        public List<TypeResidencyFeesModel> ResidenceTypesNavigation { get; set; } = new List<TypeResidencyFeesModel>();
        public List<Personal.NationalityModel> NationalityNavigation { get; set; } = new List<Personal.NationalityModel>();
        public List<Base.LookupModel> EstablishmentNavigation { get; set; } = new List<Base.LookupModel>();
    }
}

namespace Models.WorkFlow
{
    /// <summary>The residence screen's start: its residence types and the request type's print form.</summary>
    public partial class ApiResidenceTypesAndRequestTypeModel
    {
        public List<ResidenceTypeModel> ResidenceTypesNavigation { get; set; } = new List<ResidenceTypeModel>();
        public int RequestPrint { get; set; }
    }
}
