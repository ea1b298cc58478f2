namespace BLL.Common
{
    /// <summary>Why a repository refused a delete (its OperationResult, below 0): the row is used by rows that must have it,
    /// or by other rows.</summary>
    public enum OperationResult
    {
        HasMandatoryRelated = -40007,
        HasRelated = -40008,
        /// <summary>The write failed as a whole (nothing saved).</summary>
        Failed = -43007
    }
}
