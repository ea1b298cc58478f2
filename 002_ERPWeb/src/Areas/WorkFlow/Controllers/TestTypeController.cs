/*
 * Manages test types by handing every read, load, add, edit and delete to the injected
 * IApiWorkFlowService. The controller keeps no state of its own beyond that service. Each action
 * awaits a service call and checks IsSucceded. On success it returns JSON or a view. On failure it
 * passes the service's Message and StatusCode to ResponseFailedMessage. The grid reads through
 * TestType_Read, the form loads through the GET Save, and the POST Save picks edit or add from the
 * model's TestTypeCode.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Models;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.AcademicResources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using LogInterface = BLL.Base.LogInterface;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class TestTypeController : BaseController
    {
        /// <summary>
        /// Set once in the constructor; it is the only path to test type data in this controller.
        /// </summary>
        private readonly IApiWorkFlowService apiWorkFlowService;

        public TestTypeController(IApiWorkFlowService apiWorkFlowService)
        {
            this.apiWorkFlowService = apiWorkFlowService;
        }

        // GET: WorkFlow/TestType
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        public async Task<ActionResult> TestType_Read([DataSourceRequest] DataSourceRequest request)
        {

            var response = await apiWorkFlowService.GetAllTestType();
            // A null Response is swapped for an empty list before the success check, so a
            // successful call that returned no data still yields an empty grid result.
            IList<TestTypeModel> result = response.Response;
            if (response.Response == null)
            {
                result = new List<TestTypeModel>();
            }

            if (response.IsSucceded)
            {
                // ToDataSourceResult applies the grid request's paging, sorting and filtering to
                // the in-memory list, so the service returns every row and trimming happens here.
                return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else
            {
                return ResponseFailedMessage<AcademicCommonRes>(response?.Message, response.StatusCode);
            }
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            TestTypeModel model;
            // A null id means a new record, so the form gets a blank model. Otherwise the existing
            // record is fetched, and a failed fetch short-circuits with the service error.
            if (id != null)
            {
                var response =  await apiWorkFlowService.GEtTestType(id);
                if (!response.IsSucceded)
                {
                    return ResponseFailedMessage<AcademicCommonRes>(response?.Message, response.StatusCode);
                }
                model = response.Response;
            }
            else
            {
                model = new TestTypeModel();
            }

            // Ajax callers receive the partial view without the layout; direct navigation gets the
            // full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(TestTypeModel model)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // The presence of TestTypeCode decides the operation. For example, a code of 5
                    // sends EditTestType(model, 5), while a null code sends AddTestType(model).
                    if (model.TestTypeCode.HasValue)
                    {
                        
                        var response =  await apiWorkFlowService.EditTestType(model, model.TestTypeCode);
                        if (!response.IsSucceded)
                        {
                            return ResponseFailedMessage<AcademicCommonRes>(response?.Message, response.StatusCode);
                        }

                        return Json(new
                        {
                            IsSuccess = true,
                            Message = ValidationMessageRes.SaveSuccess
                        });
                    }
                    else
                    {
                        var response = await apiWorkFlowService.AddTestType(model);
                        if (!response.IsSucceded)
                        {
                            return ResponseFailedMessage<AcademicCommonRes>(response?.Message, response.StatusCode);
                        }

                        return Json(new
                        {
                            IsSuccess = true,
                            Message = ValidationMessageRes.SaveSuccess
                        });
                    }

                }
                catch (Exception e)
                {
                    // Exceptions are only logged here, so control falls through to the
                    // GeneralError JSON at the end of the method.
                    LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Agency Type Error");
                }

            }
            else
            {
                // Validation failures return the collected model errors with IsSuccess false and
                // never reach the service.
                return Json(new
                {
                    IsSuccess = false,
                    Message = GetModelError()
                });
            }

            // Reached only after a caught exception, because every other path inside the
            // valid-model branch has already returned.
            return Json(new
            {
                IsSuccess = false,
                Message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await apiWorkFlowService.RemoveTestType(id);
                if (!response.IsSucceded)
                {
                    return ResponseFailedMessage<AcademicCommonRes>(response?.Message, response.StatusCode);
                }
                return Json(new
                {
                    IsSuccess = true,
                    Message = ValidationMessageRes.DeleteSuccess
                });
            }
            catch (Exception e)
            {
                // As in the POST Save, a thrown exception is logged and then turned into the
                // GeneralError response below.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete test Type Error");
            }

            return Json(new
            {
                IsSuccess = false,
                Message = ValidationMessageRes.GeneralError
            });
        }


        /// <summary>
        /// Results are cached for 60 seconds, so additions or deletions made through Save or Delete
        /// may not appear here until the cache expires. The full unpaged list is returned as plain
        /// JSON.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAcademicAgencyType()
        {
            var response = await apiWorkFlowService.GetAllTestType();
            if (response.IsSucceded)
            {
                return Json(response.Response, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return ResponseFailedMessage<AcademicCommonRes>(response?.Message, response.StatusCode);
            }
        }
    }
}
