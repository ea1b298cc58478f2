namespace Models.Common
{
    /// <summary>A file attached to a circular: FilePath names the upload in the user's temporary folder, FileContent carries its bytes to the API.</summary>
    public class CircularsDecisionFileModel
    {
        public string FilePath { get; set; }
        public byte[] FileContent { get; set; }
    }
}
