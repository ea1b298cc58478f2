namespace Models.Common
{
    /// <summary>An employee a circular is (or would be) sent to, as the ERP web API lists them.</summary>
    public class CircularsDecisionEmployeeModel
    {
    }
}
