namespace Models.WorkFlow
{
    public partial class RequestTypeModel
    {
        /// <summary>True when the request type's requests are kept by the workflow web API (WF_RequestType.IsApi).</summary>
        public bool IsApi { get; set; }
    }
}
