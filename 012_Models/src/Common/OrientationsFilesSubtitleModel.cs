namespace Models.Common
{
    /// <summary>
    /// A subtitle file of an orientation's video, in one language (IsSelected in the screen's language
    /// list when the language has a file).
    /// </summary>
    public class OrientationsFilesSubtitleModel
    {
        public int? FileTranslationCode { get; set; }

        public int OrientationFileCode { get; set; }

        public string FileName { get; set; }

        public int LanguageId { get; set; }

        public string LanguageName { get; set; }

        public bool IsSelected { get; set; }
    }
}
