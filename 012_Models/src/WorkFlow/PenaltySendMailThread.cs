namespace Models.WorkFlow
{
    public partial class PenaltySendMailThread
    {
    }
}
