namespace Models.WorkFlow.ApiDto
{
    /// <summary>The task force and new job parts of a request.</summary>
    public partial class ApiMasterRequestsModel
    {
        public TaskForceRequestModel TaskForceRequestNavigations { get; set; }
        public NewJobRequestModel NewJobRequestNavigations { get; set; }
        /// <summary>The request has an action on it already, so the form opens read-only.</summary>
        public bool CantEdit { get; set; }
        /// <summary>The residency fees that apply to a residence request.</summary>
        public System.Collections.Generic.List<TypeResidencyFeesModel> ResidencyFees { get; set; }
    }
}
