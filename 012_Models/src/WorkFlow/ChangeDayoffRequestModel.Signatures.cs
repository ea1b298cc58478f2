using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class ChangeDayoffRequestModel
    {
        public int EmployeeId { get; set; }
        public List<ChangeDayoffRequestSignatureModel> ChangeDayoffRequestSignatureCodeNavigation { get; set; } = new List<ChangeDayoffRequestSignatureModel>();
        public ApiDto.ApiTrackModel WF_Track { get; set; }
    }
}
