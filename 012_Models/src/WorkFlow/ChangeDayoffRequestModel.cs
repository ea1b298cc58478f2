namespace Models.WorkFlow
{
    /// <summary>Change Dayoff Request Model, as the workflow web API takes and returns it.</summary>
    public partial class ChangeDayoffRequestModel
    {
        public long? ChangeDayoffRequestId { get; set; }
    }
}
