using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>
    /// The orientation file an employee is shown, with its place among the orientation's files.
    /// </summary>
    public class EmployeeOrientationFileModel
    {
        public int EmployeeCode { get; set; }

        public int OrientationCode { get; set; }

        public string OrientationName { get; set; }

        public int OrientationFileCode { get; set; }

        public string FileName { get; set; }

        public string FileDescriptionAr { get; set; }

        public string FileDescriptionEn { get; set; }

        public bool IsFirstFile { get; set; }

        public bool IsLastFile { get; set; }

        public List<OrientationsFilesSubtitleModel> OrientationsFilesSubtitles { get; set; } = new List<OrientationsFilesSubtitleModel>();
    }
}
