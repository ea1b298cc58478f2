namespace Models.WorkFlow
{
    public partial class MasterRequestsSignatureModel
    {
        public int MasterRequestSignatureCode { get; set; }
        public int UserCode { get; set; }
        /// <summary>The signer's reply (Models.Base.RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        /// <summary>Whose turn the row is (Turn): 0 while it waits for its signer.</summary>
        public byte? Turn { get; set; }
    }

    /// <summary>A signature row's Turn, as the request screens write it: the first step's row starts at 0 (Current, waiting for its
    /// signer, the value the signature repositories count), the later steps' at 2 (Pending), and a signed row is set to 1 (Pass).</summary>
    public enum Turn : byte
    {
        Current = 0,
        Pass = 1,
        // The resignation signature screen's name for a signed row.
        Done = 1,
        Pending = 2
    }
}
