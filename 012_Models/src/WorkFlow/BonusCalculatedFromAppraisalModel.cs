namespace Models.WorkFlow
{
    public partial class BonusCalculatedFromAppraisalModel
    {
    }
}
