using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>An outside or inside trainer, as the training service keeps it.</summary>
    public class TrainerModel
    {
        public int? TrainerCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public int? EmployeeCode { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }
    }
}
