using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The finger area screen's members of an area (table FingerArea): its serial, codes, visibility, projects
    /// (table FingerAreaProjectDetail) and employees (table FingerAreaEmployee).</summary>
    public partial class FingerAreaModel
    {
        public int SerialNo { get; set; }
        public string AreaCode { get; set; }
        public string ShortName { get; set; }
        public string CostCenter { get; set; }
        public bool IsVisible { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public List<int> ListAreaEmployees { get; set; } = new List<int>();
        public List<FingerAreaProjectDetailModel> FingerAreaProjectDetails { get; set; } = new List<FingerAreaProjectDetailModel>();
    }

    /// <summary>The project's code as the finger areas' Excel template names it.</summary>
    public partial class FingerAreaProjectsModel
    {
        public string ProjectCode { get; set; }
    }

    /// <summary>A project of a finger area.</summary>
    public class FingerAreaProjectDetailModel
    {
        public int? FingerAreaCode { get; set; }
        public int? FingerAreaProjectsCode { get; set; }
    }

    /// <summary>An employee bound to a finger area.</summary>
    public class FingerAreaEmployeeModel
    {
        public int EmployeeCode { get; set; }
        public int FingerAreaCode { get; set; }
    }

    /// <summary>The employees to bind to each of the finger areas chosen.</summary>
    public class FingerAreaEmployeesModel
    {
        public List<int> FingerAreaCodes { get; set; } = new List<int>();
        public List<int> EmployeeCodes { get; set; } = new List<int>();
    }

    /// <summary>An employee of a finger area as the edit grid posts it: kept in the area or taken out of it.</summary>
    public class FingerAreaEmployeesPostModel
    {
        public int EmployeeCode { get; set; }
        public int FingerAreaCode { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>A row of the finger areas' Excel template.</summary>
    public class FingerAreasTemplateExcelDataUpload
    {
        public int SerialNo { get; set; }
        public string CostCenter { get; set; }
        public string FingerAreaNameEn { get; set; }
        public string FingerAreaNameAr { get; set; }
        public double Pointlongitude1 { get; set; }
        public double Pointlatitude1 { get; set; }
        public double Pointlongitude2 { get; set; }
        public double Pointlatitude2 { get; set; }
        public double Pointlongitude3 { get; set; }
        public double Pointlatitude3 { get; set; }
        public double? Pointlongitude4 { get; set; }
        public double? Pointlatitude4 { get; set; }
        public double? Pointlongitude5 { get; set; }
        public double? Pointlatitude5 { get; set; }
        public int? FingerAreaProjectsCode { get; set; }
        public string AreaCode { get; set; }
        public string ShortName { get; set; }
    }
}
