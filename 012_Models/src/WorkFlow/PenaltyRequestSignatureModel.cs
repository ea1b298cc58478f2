namespace Models.WorkFlow
{
    public partial class PenaltyRequestSignatureModel
    {
    }
}
