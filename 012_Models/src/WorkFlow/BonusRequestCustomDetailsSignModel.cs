namespace Models.WorkFlow
{
    /// <summary>Bonus Request Custom Details Sign Model, as the workflow web API takes and returns it.</summary>
    public partial class BonusRequestCustomDetailsSignModel
    {
    }
}
