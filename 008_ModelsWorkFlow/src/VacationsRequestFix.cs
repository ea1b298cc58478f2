using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>
    /// Класс, описывающий изменения в табеле по заявке на отпуск
    /// </summary>
    public class VacationsRequestFix
    {
        public DateTime AddDate { get; set; }

        public int EmployeeId { get; set; }

        /// <summary>
        /// Entries are nullable and the list itself may be null until assigned.
        /// </summary>
        public List<long?> Idz { get; set; }

    }
}
