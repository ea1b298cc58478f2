using System.Collections.Generic;
using Models.Personal;

namespace Models.WorkFlow
{
    /// <summary>The mail of one employee's saved request: its id and track, the addresses and the users told of it.</summary>
    public partial class EmployeeSendEmailModel
    {
        public int EmployeeCode { get; set; }

        public long RequestId { get; set; }

        public int TrackCode { get; set; }

        public List<EmployeeModel> ToMailingList { get; set; }

        public List<int> UserIdz { get; set; }
    }
}
