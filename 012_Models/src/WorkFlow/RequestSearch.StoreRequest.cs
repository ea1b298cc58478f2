using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class RequestSearch
    {
        /// <summary>The stores the signed-in user keeps (the store request list).</summary>
        public List<int> SrchStoreIdz { get; set; }
    }
}
