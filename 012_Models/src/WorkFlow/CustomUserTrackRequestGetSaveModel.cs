using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Custom User Track Request Get Save Model, as the workflow web API takes and returns it.</summary>
    public partial class CustomUserTrackRequestGetSaveModel
    {
        public List<Models.Common.SecurityGroupModel> Groups { get; set; }
        public List<ApiEmployeeTrackModel> StoreTrackRequest { get; set; }
        public ApiEmployeeTrackModel UserTrack { get; set; }
    }
}
