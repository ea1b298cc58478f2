namespace Models.WorkFlow
{
    public partial class LoanSendMailThread
    {
    }
}
