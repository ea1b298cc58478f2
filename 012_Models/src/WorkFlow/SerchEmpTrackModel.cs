using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Serch Emp Track Model, as the workflow web API takes and returns it.</summary>
    public partial class SerchEmpTrackModel
    {
        public SSTArchitectureBase.Paging.PagingRequest PagingRequest { get; set; }
        public List<string> CurrentEmpSectionCode { get; set; }
        public int? CurrentEmployeeCode { get; set; }
        public List<int> CurrentEmpUserEmployees { get; set; }
    }
}
