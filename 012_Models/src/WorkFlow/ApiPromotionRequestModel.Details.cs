using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class ApiPromotionRequestModel
    {
        public List<ApiPromotionRequestSignatureModel> PromotionRequestSignatureNavigation { get; set; } = new List<ApiPromotionRequestSignatureModel>();
        public ApiDto.ApiTrackModel TrackCodeNavgation { get; set; }
        public string PositionName { get; set; }
        public DateTime? HiringDate { get; set; }
        public string HiringDateHijri { get; set; }
    }
}
