namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A publication listed in a post-graduate supervision; PublicationCode is the publication request's code.</summary>
    public class AcademicPgsupervisionPublicationModel
    {
        public int? MasterRequestCode { get; set; }
        public int? PublicationCode { get; set; }
    }
}
