using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Custom Save Other Employee Track Model, as the workflow web API takes and returns it.</summary>
    public partial class CustomSaveOtherEmployeeTrackModel
    {
        public int? employeeCode { get; set; }
        public bool isAdd { get; set; }
        public string sectionCodes { get; set; }
        public int statusId { get; set; }
        public List<ApiOtherEmployeeTrackModel> OtherEmployeeTrackList { get; set; }
    }
}
