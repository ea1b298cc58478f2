using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>Api Complete Track Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiCompleteTrackModel
    {
        public int? TrackId { get; set; }
        public bool SkippSendEmailAfterTrack { get; set; }
        public bool IsDefault { get; set; }
        public bool IsBridge { get; set; }
        public int RequestTypeId { get; set; }
        public int? GeneralRequestTypeCode { get; set; }
        public byte? VacationCode { get; set; }
        public byte? TimePermissionCode { get; set; }
        public int? LetterAuthenticationCode { get; set; }
    }
}
