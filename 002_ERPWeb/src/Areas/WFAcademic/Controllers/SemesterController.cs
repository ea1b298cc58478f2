/*
 * Manages academic semester records through the academic workflow API: a grid list, a create and
 * edit form, save, delete, and a short-cached JSON list. API failures are turned into responses by
 * ResponseFailedMessage with the AcademicCommonRes resources and the API's status code. Exceptions
 * in save and delete are logged as warnings and reported to the client as a general error.
 */
#region

using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow.AcademicDto;
using Models.WorkFlow.AcademicResources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

#endregion

namespace ERPWeb.Areas.WFAcademic.Controllers
{
    using Models = global::Models;
  public class SemesterController : BaseController
  {
    #region Private Fields


    private readonly IApiWFAcademicService _apiWorkFlowAcademicService;
    #endregion Private Fields

    #region Ctor

    public SemesterController
      (
      IApiWFAcademicService apiWorkFlowAcademicService
      )
    {
      _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
    }

    #endregion Ctor

    #region Public Methods

    [Audit(), SSTAuthorizationActionFilterBefore]
    public ActionResult Index()
    {
      return View();
    }

    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> AcademicSemester_Read([DataSourceRequest] DataSourceRequest request)
    {
      var response = await _apiWorkFlowAcademicService.GetAcademicSemester();
      if (!response.IsSucceded)
        return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
      // The API returns the full semester list, and ToDataSourceResult then pages, sorts and
      // filters it in memory according to the grid request.
      return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

    }

    [SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> Save(int? id)
    {
      AcademicSemesterModel model;
      // With an id the stored semester is loaded; without one a blank model is used, so the same
      // form serves both create and edit.
      if (id != null)
      {
        var response = await _apiWorkFlowAcademicService.GetAcademicSemester(id);
        if (!response.IsSucceded)
          return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
        model = response.Response;
      }
      else model = new AcademicSemesterModel();
      // Ajax calls receive only the partial view, while direct navigation gets the full page.
      if (Request.IsAjaxRequest())
        return PartialView(model);
      return View(model);
    }



    [HttpPost, SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> Save(AcademicSemesterModel model)
    {
      if (!ModelState.IsValid)
        return Json(new { status = false, message = GetModelError() });
      try
      {
        // A non-null SemesterCode means the semester already exists and is edited; otherwise it is
        // added.
        if (model.SemesterCode != null)
        {
          var response = await _apiWorkFlowAcademicService.EditAcademicSemester(model, model.SemesterCode);
          return response.IsSucceded ? Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
        }
        else
        {
          var response = await _apiWorkFlowAcademicService.AddAcademicSemester(model);
          return response.IsSucceded ? Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);

        }

      }
      catch (Exception ex)
      {
        LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Warning, "Save  Semester Error");
      }

      // Reached only after an exception was caught, since both branches above return.
      return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });


    }

    [HttpPost, SSTAuthorizationActionFilterBefore]
    public async Task<ActionResult> Delete(int id)
    {
      try
      {
        var response = await _apiWorkFlowAcademicService.RemoveAcademicSemester(id);

        return response.IsSucceded ? Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);
      }
      catch (Exception ex)
      {
        LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Warning, "Delete  Semester Error");
      }

      return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });

    }
    #endregion Public Methods

    #region Json
    /// <summary>
    /// The output is cached for 60 seconds, so repeated calls in that window skip the API, and a
    /// saved or deleted semester may take up to a minute to appear here.
    /// </summary>
    [OutputCache(Duration = 60)]
    public async Task<ActionResult> GetAcademicSemester()
    {
      var response = await _apiWorkFlowAcademicService.GetAcademicSemester();
      if (!response.IsSucceded)
        return ResponseFailedMessage<AcademicCommonRes>(response.Message, response.StatusCode);     
      return Json(response.Response, JsonRequestBehavior.AllowGet);

    }
    #endregion Json
  }
}
