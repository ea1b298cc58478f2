namespace Models.WorkFlow.AcademicDto
{
    public partial class AcademicCommitteeTypeModel
    {
        /// <summary>The committee category the type belongs to (CommitteeTypeController filters the types by it).</summary>
        public int? CommitteeCategoryCode { get; set; }
    }
}
