namespace Models.WorkFlow
{
    public partial class MasterRequestsSignatureModel
    {
        public int MasterRequestSignatureCode { get; set; }
        public int UserCode { get; set; }
        /// <summary>The signer's reply (Models.Base.RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        /// <summary>Whose turn the row is (Turn): 1 while it waits for its signer.</summary>
        public byte? Turn { get; set; }
    }

    /// <summary>WF_MasterRequestsSignature.Turn: the row waits for a signer before it (Pending), waits for its own signer (Current, the
    /// value the signature repositories count), or has been signed and passed on (Pass). Pending and Pass are not written by the
    /// first commit: assumed 0 and 2.</summary>
    public enum Turn : byte
    {
        Pending = 0,
        Current = 1,
        Pass = 2
    }
}
