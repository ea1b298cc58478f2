using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Track Max Days Model, as the workflow web API takes and returns it.</summary>
    public partial class TrackMaxDaysModel
    {
        public int? TrackMaxDaysId { get; set; }
        public int? MinDaysCount { get; set; }
        public int? MaxDaysCount { get; set; }
    }
}
