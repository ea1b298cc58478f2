/*
 * Serves the recruitment question-template screen: an index view, a Kendo grid read endpoint, a
 * menu dropdown, a partial-view editor chosen by question type, and JSON endpoints that add, edit
 * or delete templates. Every data call goes through the injected recruitment API service, whose
 * WebApiResponse carries IsSucceded, Message and StatusCode, and a failed response is turned into
 * an error result by ResponseFailedMessage. Editing takes two steps: SaveQuestion picks the
 * partial view and model for a numeric question type, and the matching Save action receives the
 * posted model and decides between add and edit. Save and delete actions answer with an anonymous
 * object holding IsSucceded and Message, and fall back to a general error message when the service
 * call throws.
 */
using BLL.Common;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Recruitment;
using SST.Integration.Dto;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;


namespace ERPWeb.Areas.Recruitment.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// The paging converters, ResponseFailedMessage and GetModelError used by the actions are not
    /// declared in this class and come from BaseController.
    /// </summary>
    public class QuestionTemplateController : BaseController
    {

        #region Fields And Ctor

        /// <summary>
        /// The service is the only state the controller keeps, and every data-bearing action awaits
        /// it.
        /// </summary>
        private readonly IApiRecruitmentService _recruitmentService;

        /// <summary>
        /// The service arrives through constructor injection and is stored unchanged for all
        /// actions.
        /// </summary>
        public QuestionTemplateController(IApiRecruitmentService recruitmentService)
        {
            _recruitmentService = recruitmentService;
        }

        #endregion

        // GET: Recruitment/QuestionTemplate
        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // No data is fetched here, so list rows have to come from a separate request such as
            // QuestionTemplate_Read.
            return View();
        }


        #region Grid Operations

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> QuestionTemplate_Read([DataSourceRequest] DataSourceRequest request, QuestionTemplateSearchModel search)
        {
            // The Kendo grid's paging, sorting and filtering state arrives in request and is
            // converted to the service's paging format, replacing any PagingRequest the model
            // binder placed on search.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            // Search criteria and paging travel to the API together, so the service returns one
            // page plus its paging totals.
            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<QuestionTemplateModel>> response = await _recruitmentService.GetQuestionTemplates_Read(search);
            // On failure the API message and status code go to ResponseFailedMessage with
            // CommonRes as the resource type, so the grid receives an error result instead of
            // rows.
            if (!response.IsSucceded)
                return ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            // The API's PagingResult is converted back into the DataSourceResult shape Kendo
            // reads; AllowGet is needed because MVC's Json refuses GET requests by default.
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Dropdown Operations

        /// <summary>
        /// The dropdown is built from the current user's cached main menu list, not from the API,
        /// so it reflects only the menus already loaded for that user.
        /// </summary>
        public JsonResult GetSystemMenu()
        {
            // The entry whose SystemMenuCode is 1 is left out, and each remaining entry is reduced
            // to its code, Name and Arabic_Name, keeping the order of MainMenuList.
            var result = ERPWeb.Helper.CommonHelper.CurrentUser.MainMenuList.Where(p => p.SystemMenuCode != 1)
            .Select(p => new Models.Common.SystemMenuModel { SystemMenuCode = p.SystemMenuCode, Name = p.Name, Arabic_Name = p.Arabic_Name }).ToList();
            // AllowGet lets the dropdown load this list with a GET request.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Partial Views

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveQuestion(int? id, int questionType)
        {
            // The string "47" is the menu preselected for a new template; loading an existing
            // template replaces it with that template's own SystemMenuCode.
            ViewBag.DefaultMenue = Convert.ToString(47);

            // The integer is cast to QuestionTypes without a range check, so any value without a
            // matching case goes to the default branch.
            switch ((QuestionTypes)questionType)
            {
                case QuestionTypes.OpenQuestion:
                    // An id means an existing template is loaded for editing; without one a blank
                    // model is created with QuestionTypeCode preset to the requested type.
                    if (id.HasValue)
                    {
                        // Open questions are read with the general template getter rather than a
                        // type-specific one.
                        WebApiResponse<QuestionTemplateModel> result = await _recruitmentService.GetQuestionTemplates(id.Value);
                        // The menu code is converted to a string, the same form as the default
                        // value, so the view reads one type either way.
                        ViewBag.DefaultMenue = Convert.ToString(result.Response.SystemMenuCode.Value);

                        return PartialView("SaveOpenQuestion", result.Response);
                    }
                    return PartialView("SaveOpenQuestion", new ClosedQuestionTemplateModel { QuestionTypeCode = questionType });

                case QuestionTypes.ClosedQuestion:
                    if (id.HasValue)
                    {
                        // Closed questions have their own getter returning
                        // ClosedQuestionTemplateModel, which the SaveClosedQuestion view receives.
                        WebApiResponse<ClosedQuestionTemplateModel> result = await _recruitmentService.GetClosedQuestion(id.Value);
                        ViewBag.DefaultMenue = Convert.ToString(result.Response.SystemMenuCode.Value);

                        return PartialView("SaveClosedQuestion", result.Response);
                    }
                    return PartialView("SaveClosedQuestion", new ClosedQuestionTemplateModel { QuestionTypeCode = questionType });

                case QuestionTypes.NumRangeQuestion:
                    if (id.HasValue)
                    {
                        // Numeric-range questions are read through their own getter and shown in
                        // SaveNumRangeQuestion.
                        WebApiResponse<NumRangeQuestionTemplateModel> result = await _recruitmentService.GetNumRangeQuestion(id.Value);
                        ViewBag.DefaultMenue = Convert.ToString(result.Response.SystemMenuCode.Value);

                        return PartialView("SaveNumRangeQuestion", result.Response);
                    }
                    return PartialView("SaveNumRangeQuestion", new NumRangeQuestionTemplateModel { QuestionTypeCode = questionType });

                case QuestionTypes.DateRangeQuestion:
                    if (id.HasValue)
                    {
                        // Date-range questions follow the same pattern with GetDateRangeQuestion
                        // and the SaveDateRangeQuestion view.
                        WebApiResponse<DateRangeQuestionTemplateModel> result = await _recruitmentService.GetDateRangeQuestion(id.Value);
                        ViewBag.DefaultMenue = Convert.ToString(result.Response.SystemMenuCode.Value);

                        return PartialView("SaveDateRangeQuestion", result.Response);
                    }
                    return PartialView("SaveDateRangeQuestion", new DateRangeQuestionTemplateModel { QuestionTypeCode = questionType });

                case QuestionTypes.MultiChoiceQuestion:
                    if (id.HasValue)
                    {
                        // Multi-choice questions are read with GetMultiChoiceQuestion and edited
                        // in SaveMultiChoiceQuestion.
                        WebApiResponse<MultiChoiceQuestionTemplateModel> result = await _recruitmentService.GetMultiChoiceQuestion(id.Value);
                        ViewBag.DefaultMenue = Convert.ToString(result.Response.SystemMenuCode.Value);

                        return PartialView("SaveMultiChoiceQuestion", result.Response);
                    }
                    return PartialView("SaveMultiChoiceQuestion", new MultiChoiceQuestionTemplateModel { QuestionTypeCode = questionType });

                default:
                    // A null view name makes MVC fall back to the view named after the action,
                    // SaveQuestion.
                    return PartialView((string)null);
            }
        }

        #endregion

        #region Actions

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveOpenQuestion(QuestionTemplateModel model)
        {
            // Validation runs before any service call; the error text from GetModelError goes back
            // as plain Json, so the HTTP status stays 200 and the client must read IsSucceded.
            if (!ModelState.IsValid)
                return Json(new
                {
                    IsSucceded = false,
                    Message = GetModelError()
                });

            try
            {
                // QuestionTemplateCode decides the operation: a value means the template with that
                // code is edited, null means a new template is added.
                if (model.QuestionTemplateCode.HasValue)
                {
                    // The code is passed both inside the model and as a separate argument to the
                    // edit call.
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.EditQuestionTemplate(model, model.QuestionTemplateCode);

                    // On success the client gets only the fixed SaveSuccess message; the template
                    // returned by the service is not sent back.
                    return response.IsSucceded
                                       ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess })
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }

                else
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.AddQuestionTemplate(model);

                    return response.IsSucceded
                                        ? Json(new
                                        {
                                            IsSucceded = true,
                                            Message = ValidationMessageRes.SaveSuccess
                                        })
                                        : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }

            catch (Exception ex)
            {
                // A thrown exception is logged in full under the Error category with a per-action
                // title, then control falls through to the general-error reply; a response with
                // IsSucceded false has already returned above and never gets here.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Open Question Error");
            }

            // This reply is reached only after an exception was caught and logged.
            return Json(new
            {
                IsSucceded = false,
                Message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveClosedQuestion(ClosedQuestionTemplateModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new
                {
                    IsSucceded = false,
                    Message = GetModelError()
                });
            }

            try
            {
                // Closed questions use the same add-or-edit rule, calling EditClosedQuestion or
                // AddClosedQuestion; both responses are typed with the base QuestionTemplateModel.
                if (model.QuestionTemplateCode.HasValue)
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.EditClosedQuestion(model, model.QuestionTemplateCode);

                    return response.IsSucceded
                                       ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess })
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }

                else
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.AddClosedQuestion(model);

                    return response.IsSucceded
                                        ? Json(new
                                        {
                                            IsSucceded = true,
                                            Message = ValidationMessageRes.SaveSuccess
                                        })
                                        : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }

            catch (Exception ex)
            {
                // The log title identifies closed-question saves, so failures can be told apart
                // from other question types in the log.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Closed Question Error");
            }

            return Json(new
            {
                IsSucceded = false,
                Message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveNumRangeQuestion(NumRangeQuestionTemplateModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new
                {
                    IsSucceded = false,
                    Message = GetModelError()
                });
            }

            try
            {
                // Numeric-range saves choose between EditNumRangeQuestion and AddNumRangeQuestion
                // by the same QuestionTemplateCode test.
                if (model.QuestionTemplateCode.HasValue)
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.EditNumRangeQuestion(model, model.QuestionTemplateCode);

                    return response.IsSucceded
                                       ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess })
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }

                else
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.AddNumRangeQuestion(model);

                    return response.IsSucceded
                                        ? Json(new
                                        {
                                            IsSucceded = true,
                                            Message = ValidationMessageRes.SaveSuccess
                                        })
                                        : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }

            catch (Exception ex)
            {
                // The exception is logged here, and the general error below is what the client
                // sees.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Numeric Range Question Error");
            }

            return Json(new
            {
                IsSucceded = false,
                Message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveDateRangeQuestion(DateRangeQuestionTemplateModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new
                {
                    IsSucceded = false,
                    Message = GetModelError()
                });
            }

            try
            {
                // Date-range saves follow the same rule, with the edit call receiving the code
                // both in the model and as its own argument.
                if (model.QuestionTemplateCode.HasValue)
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.EditDateRangeQuestion(model, model.QuestionTemplateCode);

                    return response.IsSucceded
                                       ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess })
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }

                else
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.AddDateRangeQuestion(model);

                    return response.IsSucceded
                                        ? Json(new
                                        {
                                            IsSucceded = true,
                                            Message = ValidationMessageRes.SaveSuccess
                                        })
                                        : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }

            catch (Exception ex)
            {
                // The exception is logged under the date-range title before the general-error
                // reply.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Date Range Question Error");
            }

            return Json(new
            {
                IsSucceded = false,
                Message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveMultiChoiceQuestion(MultiChoiceQuestionTemplateModel model)
        {
            if (!ModelState.IsValid)
            {
                return Json(new
                {
                    IsSucceded = false,
                    Message = GetModelError()
                });
            }

            try
            {
                // Multi-choice saves use EditMultiChoiceQuestion when the code has a value and
                // AddMultiChoiceQuestion otherwise.
                if (model.QuestionTemplateCode.HasValue)
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.EditMultiChoiceQuestion(model, model.QuestionTemplateCode);

                    return response.IsSucceded
                                       ? Json(new { IsSucceded = true, Message = ValidationMessageRes.SaveSuccess })
                                       : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }

                else
                {
                    WebApiResponse<QuestionTemplateModel> response = await _recruitmentService.AddMultiChoiceQuestion(model);

                    return response.IsSucceded
                                        ? Json(new
                                        {
                                            IsSucceded = true,
                                            Message = ValidationMessageRes.SaveSuccess
                                        })
                                        : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
                }
            }

            catch (Exception ex)
            {
                // Once the exception is logged, control falls through to the general-error reply
                // below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Multi Choice Question Error");
            }

            return Json(new
            {
                IsSucceded = false,
                Message = ValidationMessageRes.GeneralError
            });
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // No ModelState check runs here; the bound id goes straight to the service.
            try
            {
                // Only IsSucceded decides the reply; the bool payload of the response is not read.
                WebApiResponse<bool> response = await _recruitmentService.RemoveQuestionTemplate(id);

                // Success returns DeleteSuccess rather than the SaveSuccess message the save
                // actions use.
                return response.IsSucceded
                                    ? Json(new
                                    {
                                        IsSucceded = true,
                                        Message = ValidationMessageRes.DeleteSuccess
                                    })
                                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is logged and the client then receives the general error message
                // instead of an exception page.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Question Template Error");
            }

            return Json(new
            {
                IsSucceded = false,
                Message = ValidationMessageRes.GeneralError
            });
        }

        #endregion
    }
}
