using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>A node of a course's outline tree (ParentCode empty at the root); NameTree/Arabic_NameTree are the names the tree's form posts.</summary>
    public class CourseOutLineModel
    {
        public Guid? CourseOutLineCode { get; set; }

        public Guid? ParentCode { get; set; }

        public string Name { get; set; }

        public string Arabic_Name { get; set; }

        public string NameTree { get; set; }

        public string Arabic_NameTree { get; set; }
    }
}
