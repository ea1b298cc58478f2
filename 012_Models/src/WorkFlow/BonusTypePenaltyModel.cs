namespace Models.WorkFlow
{
    /// <summary>A penalty tied to a bonus type, as the ERP web API returns it.</summary>
    public class BonusTypePenaltyModel
    {
    }
}
