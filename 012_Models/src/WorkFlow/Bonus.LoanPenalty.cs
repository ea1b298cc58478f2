using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        /// <summary>Comma-separated employee codes: one request is saved for each (the bonus screen's several-employees form).</summary>
        public string EmployeeCodes { get; set; }
    }
}

namespace Models.WorkFlow
{
    public partial class BonusesRequestModel
    {
        public decimal? BonusAmount { get; set; }
        public int? BonusTypeCode { get; set; }
        /// <summary>Made from the annual appraisal's work incentive.</summary>
        public bool IsFromAppraisal { get; set; }
    }

    /// <summary>The bonuses the annual appraisal works out: one row an employee, sent in a list with the track to save them on.</summary>
    public partial class BonusCalculatedFromAppraisalModel
    {
        public int TrackCode { get; set; }
        public int EmployeeCode { get; set; }
        public decimal? NewIncentiveValue { get; set; }
        public List<BonusCalculatedFromAppraisalModel> ListCalcAnnualWorkIncentive { get; set; } = new List<BonusCalculatedFromAppraisalModel>();
    }

    /// <summary>A master request (table WF_MasterRequests) as the repositories save it.</summary>
    public partial class MasterRequestsModel
    {
        public int RequestTypeCode { get; set; }
        public int? EmployeeCode { get; set; }
        public int TrackCode { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        /// <summary>The user may start the workflow at any time of the month (no request window check).</summary>
        public bool ProvideWorkflowAtAnyTime { get; set; }
        public BonusesRequestModel WF_BonusesRequest { get; set; }
    }
}
