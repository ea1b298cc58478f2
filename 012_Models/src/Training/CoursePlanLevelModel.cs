using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A job level a course plan is open to, with its description.</summary>
    public class CoursePlanLevelModel
    {
        public byte LevelCode { get; set; }

        public int CoursePlanCode { get; set; }

        public string LevelName { get; set; }

        public bool IsSelected { get; set; }

        public string DescriptionAr { get; set; }

        public string DescriptionEn { get; set; }
    }
}
