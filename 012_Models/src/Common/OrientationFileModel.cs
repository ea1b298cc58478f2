namespace Models.Common
{
    /// <summary>
    /// A file (document or video) of an orientation, kept under the orientation's folder.
    /// </summary>
    public class OrientationFileModel
    {
        public int OrientationFileCode { get; set; }

        public int OrientationCode { get; set; }

        public string FileName { get; set; }

        public string FileDescriptionAr { get; set; }

        public string FileDescriptionEn { get; set; }
    }
}
