using System;

namespace Models.Common
{
    /// <summary>
    /// An orientation given to an employee: when it was read, and whether it is closed (answered).
    /// </summary>
    public class EmployeOrientationModel
    {
        public int OrientationCode { get; set; }

        public string OrientationName { get; set; }

        public int EmployeeCode { get; set; }

        public string Name { get; set; }

        public string Arabic_Name { get; set; }

        public bool IsRead { get; set; }

        public DateTime? ReadDate { get; set; }

        public bool Closed { get; set; }

        public decimal TotalGrade { get; set; }

        public string UserFullName { get; set; }

        public string UserImage { get; set; }
    }
}
