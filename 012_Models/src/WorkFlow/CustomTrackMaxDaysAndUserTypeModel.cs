using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Custom Track Max Days And User Type Model, as the workflow web API takes and returns it.</summary>
    public partial class CustomTrackMaxDaysAndUserTypeModel
    {
        public TrackMaxDaysModel WfTrackMaxDayNavigation { get; set; }
        public List<Models.Common.UserTypeModel> WfTrackMaxDaysDetailNavigation { get; set; }
    }
}
