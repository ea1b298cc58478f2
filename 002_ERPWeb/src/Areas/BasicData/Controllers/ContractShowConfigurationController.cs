/*
 * Backs the contract display configuration screen. A Kendo grid lists contracts fetched from the
 * workflow API service, and Save posts the edited contract list back. Two SaveProjectContracts
 * actions first render and then save the projects mapped to one contract; the GET and POST
 * overloads share the name and are told apart by their HTTP method attributes. Every action runs
 * SSTAuthorizationActionFilterBefore first. Both saves turn the service result into a status and
 * message JSON, and fall back to a general error after logging any exception.
 */
using SST.Integration.Dto;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using System.Threading.Tasks;
using ERPWeb.Areas.WorkFlow;

namespace ERPWeb.Areas.BasicData.Controllers
{
    public class ContractShowConfigurationController : BaseController
    {
        #region Fields

        private readonly IApiWorkFlowService _apiWFService;
        #endregion

        #region Ctor
        public ContractShowConfigurationController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns page
        /// </summary>
        /// <returns>Page</returns>
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Read data from backend and initialize Grid
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Json</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ContractShowConfiguration_Read([DataSourceRequest] DataSourceRequest request)
        {
            WebApiResponse<List<ContractModel>> response =
                await _apiWFService.GetContractConfiguration_Read();

            // ToDataSourceResult applies the grid's paging, sorting and filtering here on the web
            // side, to the full list the service returned.
            var result = response.Response;
           
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Save contract configurations
        /// </summary>
        /// <param name="contractCodeList"></param>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = nameof(contractCodeList), JsonDataType = typeof(List<ContractModel>))]
        public async Task<ActionResult> Save(List<ContractModel> contractCodeList)
        {
            try
            {
                WebApiResponse<ContractModel> response = await _apiWFService.EditContractConfiguration(contractCodeList);
                bool status;
                string message;
                // Any unsuccessful response maps to the generic SaveFailed message, and the
                // service's own message and status code are dropped.
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { status = status, message = message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Database, "Save Contract Configuration Error");
            }

            // Reached only when the try block threw, after the exception is logged.
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Returns page
        /// </summary>
        /// <returns>Page</returns>
        [HttpGet]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveProjectContracts(byte contractCode)
        {
            ContractModel model = new ContractModel();
            
            WebApiResponse<List<ProjectContractModel>> response =
                 await _apiWFService.GetProjectContractByContractCode(contractCode);
            var result = response.Response;
            

            // When the service returns no list, ProjectContracts keeps whatever value the new
            // ContractModel starts with.
            if (result != null)
                model.ProjectContracts = result;


            // The contract code is set even when no projects were found, so the ContractProjects
            // partial always receives it.
            model.ContractCode = contractCode;
            return PartialView("ContractProjects", model);
        }


        /// <summary>
        /// Save Mapped Projects with Contract
        /// </summary>
        /// <param name="projectsContract"></param>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveProjectContracts(ContractModel projectsContract)
        {
            try
            {
                // If the posted model has a null ProjectContracts, ToList throws. The catch below
                // logs it and answers with the general error.
                WebApiResponse<ProjectContractModel> response = await _apiWFService.SaveProjectContracts(projectsContract.ProjectContracts.ToList());
                bool status;
                string message;
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                // As in Save, failures report SaveFailed and drop the service's message and status
                // code.
                return Json(new { status = status, message = message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Database, "Save Project Contracts  Error");
            }

            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        
    }
}
