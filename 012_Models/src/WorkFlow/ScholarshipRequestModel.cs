namespace Models.WorkFlow
{
    /// <summary>The scholarship part of a master request (ApiMasterRequestsModel.ScholarshipRequest), kept by the employee web API.</summary>
    public partial class ScholarshipRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int? ScholarshipTypeCode { get; set; }
        public int? Year { get; set; }
        public ScholarshipTypeModel ScholarshipTypeCodeNavigation { get; set; }
    }
}
