using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Base;

namespace Models.Training
{
    /// <summary>The employee to be made an internal trainer.</summary>
    public class SetInternalTrainerModel
    {
        public int EmployeeCode { get; set; }

        public int? TrainerCode { get; set; }
    }
}
