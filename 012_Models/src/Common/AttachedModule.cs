namespace Models.Common
{
    /// <summary>The modules whose attachments are filed under a folder of their own code ("{branch folder}/001/...").</summary>
    public enum AttachedModule
    {
        WorkFlow = 1
    }
}
