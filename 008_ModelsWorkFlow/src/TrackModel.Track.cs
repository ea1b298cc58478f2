using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>What the track screen adds to a track and its steps.</summary>
    public partial class TrackModel
    {
        /// <summary>The user types told when the track ends (SendEmailAfterTrackToUserTypes, split).</summary>
        public List<int> SendEmailToUserTypes { get; set; } = new List<int>();
        /// <summary>A request on the track is still waiting for its signatures.</summary>
        public bool IsUsedInPendingRequest { get; set; }
        public string RequestTypeName { get; set; }
    }

    public partial class TrackDetailModel
    {
        /// <summary>The step's choice in the form: "userType_userId".</summary>
        public string UniqueId { get; set; }
    }

    /// <summary>Request type ids as the track screen names them (the values of Models.Base.RequestType).</summary>
    public enum PermissionRequestType
    {
        Permission = 2,
        OverTime = 3,
        AirTicket = 4,
        NewHireRequest = 5,
        FingerPrint = 6,
        Resignation = 7,
        Loan = 9,
        Promotion = 10,
        CombinedVacationsRequest = 11,
        Penalty = 13,
        AnticipatePromotionRequest = 14,
        Casual = 17,
        ChangeDayoffRequest = 18,
        OverTimeRequestFinalApprovalAfterHRBudget = 20,
        CompensationRequest = 21,
        CompensationRequestFinalApprovalAfterHRBudget = 22,
        DisclaimerRequestSignature = 32,
        HireCandidate = 42,
        NewEmployeesRequest = 52
    }

    /// <summary>Track steps' user types as the track screen names them (the values of Models.Base.UserTypes).</summary>
    public enum Usertype
    {
        DirectMgr = 2
    }
}
