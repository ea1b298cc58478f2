namespace Models.WorkFlow.ApiDto
{
    /// <summary>A time sheet request's detail row as its signer changes it (sent with the signature).</summary>
    public partial class ApiUpdateTimeSheetRequestDetailReqPropertyModel
    {
    }
}
