namespace Models.WorkFlow
{
    /// <summary>A kind of residence, kept by the ERP web API.</summary>
    public partial class ResidenceTypeModel
    {
    }
}
