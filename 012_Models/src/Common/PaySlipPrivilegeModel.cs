using System;
using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>
    /// Which pay slips a user may see: the salary type (1 all, 2 cash only, 3 bank only) and the employee levels.
    /// </summary>
    public class PaySlipPrivilegeModel
    {
        public int PaySlipPrivilegeId { get; set; }

        public int SecurityUserCode { get; set; }

        public int SalaryTypeCode { get; set; }

        public List<PaySlipPrivilegeLevelsModel> PaySlipPrivilegeLevels { get; set; } = new List<PaySlipPrivilegeLevelsModel>();

        public DateTime CreationDate { get; set; }

        public int CreatedBy { get; set; }

        public DateTime? ModifyDate { get; set; }

        public int? ModifyBy { get; set; }
    }
}
