using System.Collections.Generic;
using System.Net.Mail;
using Models.Base;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public partial class StoreRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// The mail of a store request step, as the screen calls it with an image folder: the workflow mail takes its
        /// images from the branch's e-mail files folder, so imagePhysicalPath adds nothing.
        /// </summary>
        private void SendMailWithEmbeddedImagesAsync(RequestType requestType, int trackId, List<EmployeeModel> to, List<EmployeeModel> cc,
            List<Attachment> attachments, string subject, string mailBody, long transactionCode, string imagePhysicalPath)
        {
            base.SendMailWithEmbeddedImagesAsync(requestType, trackId, to, cc, attachments, subject, mailBody, transactionCode);
        }
    }
}
