namespace Models.Personal
{
    public partial class ContractModel
    {
        /// <summary>The contract's length (0: open-ended, the new hire's contract end date is not asked).</summary>
        public int Period { get; set; }
    }
}
