using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The members the workflow screens read and set.</summary>
    public partial class MissionPlaceLevelModel
    {
        public int? BandCode { get; set; }
        public int? LevelCode { get; set; }
    }
}
