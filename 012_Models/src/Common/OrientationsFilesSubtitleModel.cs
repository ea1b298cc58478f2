namespace Models.Common
{
    /// <summary>
    /// A subtitle file of an orientation's video, in one language.
    /// </summary>
    public class OrientationsFilesSubtitleModel
    {
        public int OrientationsFilesSubtitleCode { get; set; }

        public int OrientationFileCode { get; set; }

        public string FileName { get; set; }

        public string LanguageCode { get; set; }
    }
}
