namespace Models.AdminComm.Tracks
{
    /// <summary>The track an employee's transactions of a transaction type take (table AC_EmployeeTrack); no track (null) sends them nowhere.</summary>
    public partial class EmployeeTrackModel
    {
        public int? EmployeeTrackCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string SectionName { get; set; }
        public int TransactionTypeCode { get; set; }
        public string TransactionTypeName { get; set; }
        public int? TrackCode { get; set; }
        public string TrackName { get; set; }
    }
}

namespace Models.AdminComm
{
    /// <summary>
    /// The user types of a transaction's parties that a track does not offer as a step. No list of the codes is in the tree.
    /// </summary>
    public enum UserType
    {
        Applicant = 42029,
        Recommendation = 42030,
        ThirdPartySecondary = 42031,
        ThirdPartyPartialPrimary = 42032
    }
}
