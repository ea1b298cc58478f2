namespace Models.Personal
{
    public partial class ContractModel
    {
        /// <summary>The serial the personnel API proposes for a new contract.</summary>
        public byte Serial { get; set; }
    }
}
