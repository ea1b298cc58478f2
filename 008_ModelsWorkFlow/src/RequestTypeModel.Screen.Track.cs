using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The request type screen's members: its use, its category, who is shown as the requester, its sub-contract groups
    /// and the mail sender of its notifications.</summary>
    public partial class RequestTypeModel
    {
        /// <summary>True when the request type is in use (listed on the screens).</summary>
        public bool IsUsed { get; set; }
        /// <summary>The request's shown name: above 0 the user's name, else the employee's.</summary>
        public int? DisplayUserName { get; set; }
        public bool FromUsers { get; set; }
        public bool FromEmployees { get; set; }
        /// <summary>The request type's category (2 for the academic requests).</summary>
        public int? CategoryCode { get; set; }
        public List<RequestTypeSubContractGroupModel> WF_RequestTypeSubContractGroups { get; set; } = new List<RequestTypeSubContractGroupModel>();
        public string SenderHostName { get; set; }
        public string SenderFrom { get; set; }
        public string SenderPassword { get; set; }
        public string SenderUserName { get; set; }
        public string SenderName { get; set; }
        public int SenderPort { get; set; }
        public bool IsEnableSSL { get; set; }
        /// <summary>The address a test mail of the sender settings goes to.</summary>
        public string TestSendEmailTo { get; set; }
    }

    /// <summary>A sub-contract group a request type is worked by (table WF_RequestTypeSubContractGroup).</summary>
    public partial class RequestTypeSubContractGroupModel
    {
        public int RequestTypeId { get; set; }
        public int SubContractGroupCode { get; set; }
    }
}
