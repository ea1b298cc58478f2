namespace Models.WorkFlow
{
    /// <summary>Finger Area Logs Model, as the workflow web API takes and returns it.</summary>
    public partial class FingerAreaLogsModel
    {
        public int? Id { get; set; }
        public int? EmployeeCode { get; set; }
        /// <summary>The project (finger area) and position the fingerprint is put under.</summary>
        public int? FingerAreaCode { get; set; }
        public string PositionCode { get; set; }
    }
}
