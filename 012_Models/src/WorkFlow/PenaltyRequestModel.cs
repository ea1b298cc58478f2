namespace Models.WorkFlow
{
    public partial class PenaltyRequestModel
    {
    }
}
