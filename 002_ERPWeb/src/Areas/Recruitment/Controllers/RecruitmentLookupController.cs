/*
 * Exposes a lookup endpoint that returns the list of question types as JSON, fetched through the
 * recruitment API service.
 */
namespace ERPWeb.Areas.Recruitment.Controllers
{
    using System;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Mvc;
    using BLL.Base;
    using ERPWeb.Areas.Recruitment.IServices;
    using ERPWeb.Controllers;
    using global::Models.Base;
    using global::Models.Recruitment;
    using SST.Integration.Dto;

    public class RecruitmentLookupController : BaseController
    {
        private readonly IApiRecruitmentService _recruitmentService;

        public RecruitmentLookupController(IApiRecruitmentService recruitmentService)
        {
            _recruitmentService = recruitmentService;
        }


        #region Question Type
        /// <summary>
        /// The reply is cached for 60 seconds, so repeated calls within that window are served
        /// without reaching the service.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetQuestionTypes()
        {
            var response = await _recruitmentService.GetAllQuestionTypesList();
            // On failure the message string is returned in place of the list, so the caller can
            // receive either shape.
            return response.IsSucceded ? Json(response.Response, JsonRequestBehavior.AllowGet) :
                Json(response.Message, JsonRequestBehavior.AllowGet);
        }


        #endregion

    }
}
