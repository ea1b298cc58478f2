namespace SharedKernel
{
    /// <summary>A file sent to a web API: its content and extension.</summary>
    public partial class PostedFileDataModel
    {
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public byte[] FileContent { get; set; }
    }
}
