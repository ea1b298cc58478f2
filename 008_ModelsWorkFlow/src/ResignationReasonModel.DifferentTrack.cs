using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The members the workflow screens read and set.</summary>
    public partial class ResignationReasonModel
    {
        public bool? HaveDifferentTrack { get; set; }
    }
}
