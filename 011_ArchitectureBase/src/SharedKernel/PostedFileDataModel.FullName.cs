namespace SharedKernel
{
    public partial class PostedFileDataModel
    {
        /// <summary>The file's name with its extension (FileExtension as Path.GetExtension gives it, with the dot).</summary>
        public string FileFullName => FileName + FileExtension;
    }
}
