namespace Models.WorkFlow
{
    /// <summary>A group of request types (WF_RequestTypeGroup), as the track screens list them.</summary>
    public partial class RequestTypeGroupModel
    {
        public int RequestTypeGroupCode { get; set; }
        public string Name { get; set; }
    }
}
