namespace Models.Common
{
    /// <summary>A kind of signer of a workflow step (table WF_UserType): a place in the organisation or a role.</summary>
    public partial class UserTypeModel
    {
        public int? UserTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
