namespace Models.WorkFlow
{
    /// <summary>Promotion Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class PromotionRequestGridModel
    {
        public int? PromotionRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public System.DateTime? EffectDate { get; set; }
        public string EffectDateHijri { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public System.DateTime? CreationDate { get; set; }
    }
}
