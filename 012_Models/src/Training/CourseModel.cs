using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A training course with its outline tree, as the training service keeps it; the cover photo travels as bytes.</summary>
    public class CourseModel
    {
        public int? CourseCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public int? CourseCategoryCode { get; set; }

        public int? CourseLevel { get; set; }

        public string Description { get; set; }

        public string CoverPhotoFileName { get; set; }

        public byte[] CoverPhotoContent { get; set; }

        public int ClientCode { get; set; }

        public int BranchId { get; set; }

        public string BranchName { get; set; }

        public List<CourseOutLineModel> CourseOutLines { get; set; } = new List<CourseOutLineModel>();
    }
}
