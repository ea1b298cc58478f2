using System;

namespace Models.WorkFlow
{
    public partial class FingerPrintInProjectModel
    {
        /// <summary>Time of the check-in; a new record starts at the user's local time.</summary>
        public DateTime? CheckDateTime { get; set; }
    }
}
