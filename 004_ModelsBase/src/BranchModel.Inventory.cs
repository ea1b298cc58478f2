namespace Models.Base
{
    public partial class BranchModel
    {
        /// <summary>The stores the branch's inventory holds now (read with the licence, to hold new stores to InventoryBranchCountLicense).</summary>
        public int InvStoreCount { get; set; }
    }
}
