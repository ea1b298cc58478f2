using System;

namespace Models.WorkFlow
{
    /// <summary>The social care part of a master request (ApiMasterRequestsModel.SocialCareRequestNavigations), kept by the employee web API.</summary>
    public partial class SocialCareRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int? SocialCareTypeCode { get; set; }
        public DateTime? StartBookingDate { get; set; }
        public DateTime? EndBookingDate { get; set; }
        /// <summary>Set by the signer (ApiUpdateRequestExtraPropertyModel.SocialCareRequestCost).</summary>
        public double? Cost { get; set; }
    }
}
