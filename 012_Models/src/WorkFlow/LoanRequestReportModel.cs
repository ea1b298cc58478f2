using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>LoanRequestReportModel, as the workflow screens and reports use it.</summary>
    public partial class LoanRequestReportModel
    {
        public int? LocationCode { get; set; }
        public byte[] ImageLogo { get; set; }
        public byte[] ImageState { get; set; }
        public bool? Closed { get; set; }
    }
}
