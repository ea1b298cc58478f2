using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class RecruitJobModel
    {
        public int? RecruitJobCode { get; set; }
        public int? FromExperience { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public string FilePath { get; set; }
        public byte[] Content { get; set; }
        public List<RecruitJobOfferParameterModel> RecruitJobOfferParameters { get; set; }
        public string UserCodeResponsibleEvaluation { get; set; }
        public List<int> UserCodeResponsibleEvaluationList { get; set; }
    }
}
