using System;

namespace Models.WorkFlow
{
    public partial class CombinedVacationsRequestModel
    {
        /// <summary>The hours of a vacation by time (read where an overtime depends on a vacation).</summary>
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
    }
}
