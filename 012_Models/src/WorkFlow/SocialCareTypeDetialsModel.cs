namespace Models.WorkFlow
{
    /// <summary>One level's row of a social care type.</summary>
    public partial class SocialCareTypeDetialsModel
    {
        public int LevelCode { get; set; }
        public string LevelName { get; set; }
    }
}
