using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>ReportNewHireRequestModel, as the workflow screens and reports use it.</summary>
    public partial class ReportNewHireRequestModel
    {
        public int? LocationCode { get; set; }
        public byte[] ImageLogo { get; set; }
        public byte[] ImageState { get; set; }
        public bool? Closed { get; set; }
        public string EmployeeImage { get; set; }
        public int NewHireRequestCode { get; set; }
        public byte[] EmployeeImageReport { get; set; }
    }
}
