namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A beneficiary type of a scientific activity as the academic workflow web API returns it.</summary>
    public partial class AcademicBeneficiaryTypeModel
    {
        public int? BeneficiaryTypeCode { get; set; }
    }
}
