namespace Models.SSTWebClients
{
    /// <summary>One of the client's web APIs: ApiId is the API's <see cref="ClientApi"/> number.</summary>
    public class ClientAPIModel
    {
        public int ApiId { get; set; }
        public string Name { get; set; }
        public string ApiUrl { get; set; }
        public bool IsActive { get; set; }
        public string FileName { get; set; }
        public int PortNo { get; set; }
        public int? AppModuleCode { get; set; }
    }
}
