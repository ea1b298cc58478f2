namespace Models.WorkFlow
{
    /// <summary>A place employees are sent on missions to, kept by the ERP web API.</summary>
    public partial class MissionPlaceModel
    {
        public int? MissionPlaceCode { get; set; }
    }
}
