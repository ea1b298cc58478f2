using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A node of a course plan's outline tree.</summary>
    public class CoursePlanOutLineModel
    {
        public Guid? CoursePlanOutLineCode { get; set; }

        public Guid? ParentCode { get; set; }

        public string Name { get; set; }

        public string Arabic_Name { get; set; }
    }
}
