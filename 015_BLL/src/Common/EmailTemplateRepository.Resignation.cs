using Models.Common;

namespace BLL.Common
{
    public partial class EmailTemplateRepository
    {
        /// <summary>The template of the type for a job: the job type's own one when there is one, else the type's default.</summary>
        public EmailTemplateModel GetEmailTemplateByJobType(int emailTemplateTypeCode, int? generalTypeCode, int? jobTypeCode)
        {
            return GetEmailTemplate(emailTemplateTypeCode, null, jobTypeCode);
        }
    }
}
