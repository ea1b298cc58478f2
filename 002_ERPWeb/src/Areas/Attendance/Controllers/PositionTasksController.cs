/*
 * Handles position tasks in the attendance area by passing grid reads, single saves, deletes,
 * position lookups and bulk Excel imports to the injected IApiWorkFlowService rather than a local
 * repository. Each service call returns a response carrying IsSucceded, Message, StatusCode and
 * Response. Failures become JSON through ResponseFailedMessage or a plain failure object. The
 * Excel import expects the file to be in the user's temporary archive folder already. The POST
 * action reads it by name, maps its rows with GetListDataFromUploadFile, sends the whole list in
 * one call and deletes the file once the service accepts it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using OfficeOpenXml;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Common;
using Models.WorkFlow;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Attendance.Controllers
{
    using Models = global::Models;

    public class PositionTasksController : BaseController
    {

        /// <summary>
        /// The workflow API client supplied through the constructor; every data action goes through
        /// it.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;

        public PositionTasksController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;

        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PositionTasks_Read([DataSourceRequest] DataSourceRequest request,
            PositionTaskSerch searchModel)
        {
            // The grid's Kendo request is turned into the service's paging request and attached to
            // the search model before the search is sent.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var searchResponse = await _apiWorkFlowService.GetPositionTasks(searchModel);
            var result = searchResponse.Response;
            if (searchResponse.Response == null)
            {
                searchResponse.Response = new SSTArchitectureBase.Paging.PagingResult<PositionTasksModel>();
            }
            // A failed call becomes an error response built from the service's message and status
            // code; a successful one is converted back into the Kendo data source shape.
            return !searchResponse.IsSucceded ? ResponseFailedMessage<Models.WorkFlow.Resources.VacationRequestRes>(searchResponse.Message, searchResponse.StatusCode) : Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }



        #region Editing
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            var model = new PositionTasksModel();
            if (id != null)
            {

                // The cast to object makes overload resolution pick the object-parameter
                // GetPositionTasks instead of the search-model overload used by the grid read. Its
                // Response then replaces the blank model.
                var response = await _apiWorkFlowService.GetPositionTasks((object)id);
                model = response.Response;
                
            }
            else
            {
                model = new PositionTasksModel();
            }
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PositionTasksModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, responseText = GetModelError() });

            try
            {
                // A present PositionTasksCode means an edit. This branch returns in both outcomes,
                // so the block after it runs only for new tasks.
                if (model.PositionTasksCode != null)
                {
                    var response = await _apiWorkFlowService.EditPositionTasks(model, model.PositionTasksCode);

                    // On failure, the service's message and status code go to
                    // ResponseFailedMessage instead of a generic text.
                    return response.IsSucceded ? Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<Models.Base.Resources.ValidationMessageRes>(response.Message, response.StatusCode);
                }
                {
                    var response = await _apiWorkFlowService.AddPositionTasks(model);

                    return response.IsSucceded ? Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<Models.Base.Resources.ValidationMessageRes>(response.Message, response.StatusCode);
                }

            }
            catch (Exception ex)
            {
                // Only exceptions reach this log; a failed service response has already been
                // returned above.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Position Tasks Error");
            }

            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Deleting
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWorkFlowService.RemovePositionTasks(id);
                return response.IsSucceded ? Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<Models.Base.Resources.ValidationMessageRes>(response.Message, response.StatusCode);

               
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete position Tasks Error");
            }

            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        #endregion

        public async Task<JsonResult> GetAllByPositionAsync(string positionCode)
        {

            var model = new List<PositionTasksModel>();
            // The service's list is returned as it came, without checking IsSucceded.
            var response = await _apiWorkFlowService.GetAllByPosition(positionCode);
            model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }


        #region Upload Data
        /// <summary>
		/// Upload Excel File
		/// </summary>
		/// <returns>PartialView</returns>
		public ActionResult PositionTaskTemplateUpload()
        {
            // Opening the upload dialog requires CheckAuthorization(13141) to pass; otherwise the
            // UnAuthorized view is returned.
            if (!CheckAuthorization(13141))
                return View(UnAuthorized);

            return PartialView();
        }


        /// <summary>
		/// Download Excel File Template
		/// </summary>
		/// <returns></returns>
		public ActionResult DownloadPositionTaskFile()
        {
            string file = Server.MapPath("~/Template/Attendance/PositionTaskTemplate.xlsx");
            // The server's local time is formatted as 14 digits, from year down to second, so each
            // download gets its own file name.
            string fileDateTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

            string fileName = "PositionTaskTemplate_" + fileDateTime + ".xlsx";
            // The attachment header makes the browser save the template under the timestamped name
            // rather than display it.
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            return File(file, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        /// <summary>
		/// Upload Excel File
		/// </summary>
		/// <returns>JsonResult</returns>
		[HttpPost]
        public async Task<ActionResult> PositionTaskTemplateUpload(string fileName)
        {
            try
            {
                // Only a non-empty name with an .xlsx extension, compared case-insensitively, is
                // processed; anything else falls through to the GeneralError response.
                if (!string.IsNullOrEmpty(fileName) && Path.GetExtension(fileName).Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    string baseFolder = Path.GetFullPath(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName));
                    string basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
                    string sourceFile = Path.GetFullPath(Path.Combine(baseFolder, fileName));
                    // After GetFullPath resolves any .. segments, the file must still lie inside
                    // the user's folder. A name such as ..\other.xlsx resolves outside it and gets
                    // GeneralError.
                    if (!sourceFile.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                        return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError });

                    // The bytes are read into memory, and ExcelPackage opens a MemoryStream over
                    // them rather than the file path.
                    byte[] bytes = System.IO.File.ReadAllBytes(sourceFile);
                    using (ExcelPackage package = new ExcelPackage(new MemoryStream(bytes)))
                    {
                        // Only the first worksheet is read; any other sheets in the workbook are
                        // ignored.
                        ExcelWorksheet worksheet = package.Workbook.Worksheets[0];
                        string errorMessage = string.Empty;
                        var excelDataList = GetListDataFromUploadFile(worksheet);

                        var response = await _apiWorkFlowService.SavePositionTasksListDataFromExcel(excelDataList);
                        if (response.IsSucceded)
                        {
                            // The uploaded file is removed only after the service accepts the
                            // data. After a failure it stays in the temporary folder.
                            if (System.IO.File.Exists(sourceFile))
                                System.IO.File.Delete(sourceFile);
                        }
                        // When a failed response has an empty message, the generic SaveFailed text
                        // is sent instead.
                        return response.IsSucceded ? Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : Json(new { success = false, responseText = string.IsNullOrEmpty(response.Message) ? Models.Base.Resources.ValidationMessageRes.SaveFailed : response.Message });

                    }
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Position Task Upload File Error");
            }
            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Maps each worksheet row, from row 2 to the sheet's last used row, to one
        /// PositionTasksModel, treating row 1 as the header. The columns are fixed: 1 Arabic name,
        /// 2 name, 3 task code, 4 department code, 5 position code, 6 description, each taken as
        /// displayed text. Rows are not validated here, so a blank row inside the used range yields
        /// a task of empty strings.
        /// </summary>
        private List<PositionTasksModel> GetListDataFromUploadFile(ExcelWorksheet worksheet)
        {
            List<PositionTasksModel> taskdList = new List<PositionTasksModel>();
            // A completely empty sheet has no Dimension, so this access throws and the caller's
            // catch returns GeneralError.
            for (int i = 2; i <= worksheet.Dimension.End.Row; i++)
            {
                string taskArabicName = worksheet.Cells[i, 1].Text;
                string taskName = worksheet.Cells[i, 2].Text;
                string taskCode = worksheet.Cells[i, 3].Text;
                string departmentCode = worksheet.Cells[i, 4].Text;
                string positionCode = worksheet.Cells[i, 5].Text;
                string description = worksheet.Cells[i, 6].Text;
                PositionTasksModel task = new PositionTasksModel
                {
                    TaskArabicName = taskArabicName,
                    TaskName = taskName,
                    TaskCode = taskCode,
                    DepartmentCode = departmentCode,
                    positionCode = positionCode,
                    Description = description
                };
                taskdList.Add(task);
            }
            return taskdList;
        }
        #endregion
    }

}
