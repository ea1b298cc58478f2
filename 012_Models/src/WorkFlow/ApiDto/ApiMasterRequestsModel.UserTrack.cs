using System;

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        /// <summary>The request's number as shown to users.</summary>
        public int? MasterRequestNo { get; set; }
    }
}
