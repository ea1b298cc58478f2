namespace Models.WorkFlow
{
    /// <summary>What the mail thread of a saved new-hire signature needs: the request, the reply, the next signer and the link.</summary>
    public partial class NewHireSendMailThread
    {
        public NewHireRequestModel NewHireRequest { get; set; }
        public NewHireRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public string SignatureLink { get; set; }
    }
}
