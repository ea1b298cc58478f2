namespace BLL.Base
{
    /// <summary>Workflow privileges the request screens check across request types (the first commit writes no number: 3297).</summary>
    public enum WFGeneralPrivilege
    {
        /// <summary>May file a request dated before the days the request type asks for (resignation notice days).</summary>
        AddRetroactiveRequest = 3297
    }
}
