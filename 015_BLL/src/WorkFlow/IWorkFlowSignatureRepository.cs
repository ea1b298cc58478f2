namespace BLL.WorkFlow
{
    /// <summary>The signatures of one kind of workflow request: how many wait for a user.</summary>
    public interface IWorkFlowSignatureRepository
    {
        int GetCountByUser(int userCode, int requestTypeId);
    }
}
