using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobApplyingStageFilesModel
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }
}
