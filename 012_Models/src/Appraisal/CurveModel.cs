using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class CurveModel
    {
        public int? CurveCode { get; set; }
        public List<CurveDetailModel> Curvedlevels { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string DisplayName { get; set; }
        public int? EmployeeDepartmentCount { get; set; }
    }
}
