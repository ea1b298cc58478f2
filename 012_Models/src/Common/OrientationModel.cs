using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Common
{
    /// <summary>
    /// An orientation programme for new employees: its files to read or watch, shown to the employees
    /// hired from DisplayFromHiringDate on.
    /// </summary>
    public class OrientationModel
    {
        public int? OrientationCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public DateTime? DisplayFromHiringDate { get; set; }

        public string DisplayFromHiringDateHijri { get; set; }

        public bool IsClosed { get; set; }

        public int CreatedBy { get; set; }

        public DateTime CreationDate { get; set; }

        public int? ModifiedBy { get; set; }

        public DateTime? ModificationDate { get; set; }

        public List<OrientationFileModel> OrientationFiles { get; set; } = new List<OrientationFileModel>();
    }
}
