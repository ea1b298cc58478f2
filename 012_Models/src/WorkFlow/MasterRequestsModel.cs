using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>A master request (table WF_MasterRequests). Partial: each screen adds the fields it uses in a file of its own.</summary>
    public partial class MasterRequestsModel
    {
        public int? MasterRequestCode { get; set; }
        public List<MasterRequestsFileModel> WF_MasterRequestsFiles { get; set; } = new List<MasterRequestsFileModel>();
    }

    /// <summary>A file attached to a master request (table WF_MasterRequestsFiles).</summary>
    public partial class MasterRequestsFileModel
    {
        public string FileName { get; set; }
    }

    /// <summary>One signature step of a master request (table WF_MasterRequestsSignature).</summary>
    public partial class MasterRequestsSignatureModel
    {
        public int MasterRequestCode { get; set; }
        public int StepNumber { get; set; }
        public List<MasterRequestsSignatureFileModel> WF_MasterRequestsSignatureFiles { get; set; } = new List<MasterRequestsSignatureFileModel>();
    }

    /// <summary>A file attached to a master request's signature step.</summary>
    public partial class MasterRequestsSignatureFileModel
    {
        public string FileName { get; set; }
    }

    /// <summary>A file attached to a signature step of a request of any type.</summary>
    public partial class RequestSignaturesFileModel
    {
        public string FileName { get; set; }
    }
}
