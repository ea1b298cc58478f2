namespace Models.Common
{
    /// <summary>The search for the circulars sent to one employee (the signed-in user's).</summary>
    public class CircularsDecisionEmployee
    {
        public int EmployeeCode { get; set; }
    }
}
