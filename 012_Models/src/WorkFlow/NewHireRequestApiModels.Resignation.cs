using System;
using System.Collections.Generic;
using Models.Common;

namespace Models.WorkFlow
{
    public partial class ApiNewHireRequestModel
    {
        public DateTime? BirthDate { get; set; }
        /// <summary>The employee's photo file name, and the photo itself (base 64) sent to the API.</summary>
        public string EmployeeImage { get; set; }
        public string EmployeeImageFilebase64 { get; set; }
        public List<NewHireRequestFilesModel> WF_NewHireRequestFiles { get; set; }
    }

    public partial class NewHireRequestFilesModel
    {
        public string FileName { get; set; }
        public int? DocumentsTypeCode { get; set; }
        public string Filebase64 { get; set; }
    }

    /// <summary>What the new-hire request form needs: the request and the lists of its choices.</summary>
    public partial class NewHireRequestPrepareSaveModel
    {
        public ApiNewHireRequestModel NewHireRequest { get; set; }
        public List<BasisModel> BasisList { get; set; }
        public List<CurrencyModel> CurrenciesRateList { get; set; }
        public List<CurrencyModel> CurrencyList { get; set; }
        public List<ConditionCategoryModel> ConditionCategoryList { get; set; }
        public List<Personal.DocumentsTypesModel> DocumentsTypesList { get; set; }
        public DateTime? MinHiringDate { get; set; }
        public List<ResidenceTypeModel> ResidenceTypeList { get; set; }
    }

    /// <summary>A new-hire request's details page: the request and the lists to show its choices by name.</summary>
    public partial class NewHireRequestCustomDetailsModel
    {
        public ApiNewHireRequestModel NewHireRequest { get; set; }
        public List<BasisModel> Basis { get; set; }
        public List<ConditionCategoryModel> ConditionCategory { get; set; }
        public List<CurrencyModel> CurrenciesRate { get; set; }
        public List<CurrencyModel> Currency { get; set; }
        public List<SecurityUserModel> SecurityUser { get; set; }
    }
}
