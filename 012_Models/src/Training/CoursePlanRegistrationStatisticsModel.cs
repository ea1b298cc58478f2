using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>The numbers of a course plan's registrations.</summary>
    public class CoursePlanRegistrationStatisticsModel
    {
        public int CoursePlanCode { get; set; }

        public int RegisteredCount { get; set; }

        public int AcceptedCount { get; set; }

        public int RejectedCount { get; set; }
    }
}
