using System;
using System.Collections.Generic;
using Models.Personal;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The employee track screens' search (the grid's filter and the signed-in user's scope).</summary>
    public partial class SerchEmpTrackModel
    {
        public List<int> CurrentUserEmployeesFullOption { get; set; }
        public int? LocationCode { get; set; }
        /// <summary>True when the grid was read from the search button (the criteria are then kept for the next visit).</summary>
        public bool IsFromSearchButton { get; set; }
    }

    /// <summary>An employee's track of a request type with the employee's organisation, cost center and level.</summary>
    public partial class WfEmpTrackGetCustomModel
    {
        public int? TrackId { get; set; }
        public string TrackName { get; set; }
        public bool IsOverloadBudget { get; set; }
        /// <summary>True when a track of the request type exists.</summary>
        public bool IsExist { get; set; }
        public string PositionName { get; set; }
        public int? PositionCode { get; set; }
        public string CostCenter { get; set; }
        public string CostCenterName { get; set; }
        public int? LevelCode { get; set; }
        public string LevelName { get; set; }
        public string DivisionCode { get; set; }
        public string DivisionName { get; set; }
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public int? GeneralTypeCode { get; set; }
        public string GeneralTypeName { get; set; }
        public int? LocationCode { get; set; }
        public string LocationName { get; set; }
        public DateTime? HiringDate { get; set; }
        public string HiringDateHijri { get; set; }
    }

    /// <summary>An employee's tracks for the save screen: the track, the employee's organisation and the request type groups.</summary>
    public partial class CustomWfTrackEmpWithEmpDataModel
    {
        public ApiEmployeeTrackModel EmployeeTrack { get; set; }
        public string EmployeeName { get; set; }
        public string DivisionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public List<ApiEmployeeTrackModel> EmployeeTrackDetails { get; set; } = new List<ApiEmployeeTrackModel>();
        public List<RequestTypeGroupModel> RequestTypesGroups { get; set; } = new List<RequestTypeGroupModel>();
    }

    /// <summary>Tracks to give every employee an employee search finds.</summary>
    public partial class EmpSearchAndemployeeTracksLst
    {
        public EmployeeSearch EmpSearch { get; set; }
        public List<ApiEmployeeTrackModel> employeeTracks { get; set; }
        public int statusId { get; set; }
    }

    /// <summary>An employee search and the request types whose tracks are asked about.</summary>
    public partial class EmpSearchWithReqCodeLst
    {
        public EmployeeSearch EmpSearch { get; set; }
        public List<int> RequestTypes { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiEmployeeTrackModel
    {
        public bool IsOverloadBudget { get; set; }
        /// <summary>True when the row is added, false when it replaces the employee's track.</summary>
        public bool isAdd { get; set; }
    }

    public partial class ApiEmployeeTrackWithExtraDetailModel
    {
        public EmployeeModel EmployeeInfo { get; set; }
    }
}
