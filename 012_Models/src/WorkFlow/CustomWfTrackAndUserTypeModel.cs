using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Custom Wf Track And User Type Model, as the workflow web API takes and returns it.</summary>
    public partial class CustomWfTrackAndUserTypeModel
    {
        public ApiCompleteTrackModel TrackNavigation { get; set; }
        public List<Models.Common.UserTypeModel> usertTypeNavigation { get; set; }
    }
}
