/*
 * Handles the web side of new-hire workflow requests: grid and lookup data, creating or editing a
 * request, deleting it, and filing a cancellation that copies an existing request. A save checks
 * the posted model against many configuration switches. Then, inside one transaction, it writes
 * the request row, builds approval signature rows from the requester's track, and moves uploaded
 * files from the user's temp folder into the request's folder. Only after the transaction commits
 * does it send email, mobile notifications, the workflow hub call and background audit logging.
 * Configuration parameters are read through CommonHelper.GetConfigParameter on every call, and
 * every action builds its own repositories from the controller's connection string and current
 * language.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Web.Mvc;
using BLL.Personal;


using BLL.WorkFlow;
using Models.Base;
using Models.Base.Resources;

using BLL.Base;
using BLL.Common;
using SSTArchitectureBase.ExtensionMethods;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using DALTATO.Utilities;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Members used here but not declared, such as CheckAuthorization, CurrentUser, LogAsync and
    /// SendMailWithEmbeddedImagesAsync, come from the WorkFlowBaseController inheritance chain.
    /// </summary>
    public class NewHireRequestController : WorkFlowBaseController
    {
        #region Attributes
        /// <summary>
        /// The same request type kept in two forms: the enum goes to mail, hub and path helpers,
        /// and the int goes to repository lookups and signature links.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.NewHireRequest;
        private const int RequestTypeInt = (int)RequestType.NewHireRequest;
        #endregion

        #region Action Methods

        #region Index

        [Audit]
        public ActionResult Index()
        {
            // Without the view privilege the shared UnAuthorized view is rendered in place of the
            // grid page.
            if (!CheckAuthorization((int)WorkFlowPrivileges.ViewNewHireRequest))
                return View(UnAuthorized);

            return View();
        }

        public ActionResult NewHireRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
            // Search by Requests that requested by Current User Or Sent To him.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // Both search fields are overwritten from the session user, so any values the client
            // posted for them are ignored.
            searchModel.SrchEmployeeId = CurrentUser.EmployeeCode;

            var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            // The grid's paging is converted and handed to the repository, so only one page is
            // fetched, and Total comes from the repository's count rather than from the page size.
            var gridResult = repository.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));
            var gridActionResult = new DataSourceResult
            {
                Data = gridResult.Items,
                Total = gridResult.Count
            };

            return Json(gridActionResult, JsonRequestBehavior.AllowGet);
        }

        public ActionResult gridKeeping_Read([DataSourceRequest]DataSourceRequest request, int? newHireRequestCode)
        {
            var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            // Unlike NewHireRequest_Read, the whole list is loaded and ToDataSourceResult pages
            // and sorts it in memory.
            var models = repository.GetKeepingHireRequest(newHireRequestCode);
            return Json(models.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult gridDocumentsFiles_Read([DataSourceRequest]DataSourceRequest request, int? newHireRequestCode)
        {
            var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            // The request code is nullable here, so a form for an unsaved request can still ask
            // for its document list; the detail grid below makes the same call with the flag set
            // to true.
            var models = repository.GetDocumentsFiles(newHireRequestCode, false);
            return Json(models.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        
        public ActionResult gridDocumentsFilesDetail_Read([DataSourceRequest]DataSourceRequest request, int newHireRequestCode)
        {
            var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            var models = repository.GetDocumentsFiles(newHireRequestCode, true);
            return Json(models.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult gridPositionCondition_Read([DataSourceRequest]DataSourceRequest request, string positionCode, int? newHireRequestCode)
        {
            // With no position chosen there are no conditions to show, so JSON null is returned
            // without touching the repository.
            if (string.IsNullOrEmpty(positionCode))
                return Json(null, JsonRequestBehavior.AllowGet);

            var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            var models = repository.GetNewHirePositionCondition(positionCode, newHireRequestCode);
            return Json(models.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Create

        public ActionResult Save(int? id, string pageRef)
        {
            // A missing id means a new request, which needs the add privilege; an existing id
            // needs the edit privilege.
            var priv = id == null ? WorkFlowPrivileges.Add_NewHireRequest : WorkFlowPrivileges.Edit_NewHireRequest;
            if (!CheckAuthorization((int)priv))
                return View(UnAuthorized);

            var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            NewHireRequestModel model;
            // Client-local time, reused below for the modification or creation stamp and for its
            // Hijri conversion.
            var currentDateTime = GetClientDateTime(DateTime.UtcNow);
            // When no page reference is passed the view receives "R".
            ViewBag.PageRef = string.IsNullOrEmpty(pageRef) ? "R" : pageRef;

            if (id.HasValue)
            {
                // The loaded request is stamped with the current user and time as modifier; the
                // stamp only reaches the database if the form posts it back.
                model = repository.GetById(id.GetValueOrDefault());
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = currentDateTime;
                model.ModificationDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(currentDateTime, 0);

                var editOrgPriv = WorkFlowPrivileges.EditNewHireOrganizationalStructure;
                var addOrganizationStructureFrom = Convert.ToInt16(CommonHelper.GetConfigParameter("AddOrganizationStructureFrom").ConfigValue);
                // Any setting other than 68 derives Org5Code from the parent of the stored
                // Org4Code; exactly 68 instead fills an empty location with the current user's
                // location.
                if (addOrganizationStructureFrom != 68)
                {
                    var lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
                    model.Org5Code = lookupRepository.GetOrg4ById(model.Org4Code).FatherCode;
                }
                else if (model.LocationCode == null)
                {
                    model.LocationCode = CurrentUser.LocationCode;

                }
                // Users without the org-structure edit privilege get CantEdit when the request has
                // an approval, has a MainType other than 0, or was created by someone else. These
                // are the same three conditions the POST Save rejects.
                if (!CheckAuthorization((int)editOrgPriv))
                {
                    var requestModel = repository.GetDetailsById(id.GetValueOrDefault());
                    if (requestModel.HaveAnyApproval || requestModel.MainType != 0 || requestModel.CreatedBy != CurrentUser.UserCode)
                        model.CantEdit = true;
                }
            }
            else
            {
                // Defaults for a new request. MainType 0 and both approvals at 0 are the values
                // that the edit checks in both Save actions require.
                model = new NewHireRequestModel();
                model.MainType = 0;
                model.DepartmentApproval = 0;
                model.HRApproval = 0;
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = currentDateTime;
                model.CreationDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(currentDateTime, 0);
                model.GenderCode = 1;
                // Configuration decides whether the proposed employee code comes from the employee
                // records or from the new-hire request records.
                var WFGetNextEmployeeCodeFromEmployee = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFGetNextEmployeeCodeFromEmployee").ConfigValue);

                int employeeCode;

                if (WFGetNextEmployeeCodeFromEmployee)
                {
                    var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    employeeCode = employeeRepository.GetNextEmployeeCode();
                }
                else
                {
                    employeeCode = repository.GetNextEmployeeCode();
                }

                // The code is only proposed; the POST Save rejects it if another request already
                // uses it.
                model.EmployeeCode = employeeCode;
                // The track is only looked up for users linked to an employee; otherwise TrackCode
                // keeps its default and must come from the form.
                if (CurrentUser.EmployeeCode != null)
                {
                    var trackRepository = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                    // The requester's track for this request type becomes TrackCode, which
                    // SaveRequestSignatures later expands into approvers.
                    var track = trackRepository.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), (int)RequestType.NewHireRequest);
                    model.TrackName = track.TrackName;
                    model.TrackCode = track.TrackId.GetValueOrDefault();
                }
            }

            // Dropdown and grid lookup lists for the form, passed through ViewBag.
            var lookUpRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.Basis = lookUpRepository.GetSalaryBasis(true);
            ViewBag.CurriencesRates = lookUpRepository.GetCurriencesRates();
            ViewBag.Curriences = lookUpRepository.GetCurriences();

            var conditionCategoryRepository = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);
            ViewBag.ConditionCategory = conditionCategoryRepository.GetAll();

            var wf_lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.DocumentsTypes = wf_lookupRepository.GetDocumentsTypes();

            // The configured day number becomes the day of the minimum hiring date.
            var startPeriod = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            var fingerPrintRequestRepository = new FingerPrintRequestRepository(ConnectionString, CurrentLanguage);
            int year = fingerPrintRequestRepository.GetClosingYear();

            int month = fingerPrintRequestRepository.GetClosingMonth(year);
            // The closing year and month come from the repository and the day from configuration.
            // Example: closing month 5 and start period 21 give the 21st of month 5 of the closing
            // year. The day must exist in that month, or the DateTime constructor throws.
            ViewBag.MinHiringDate = new DateTime(year, month, startPeriod);

            return View(model);
        }

        [HttpPost]
        public ActionResult Save(NewHireRequestModel model)
        {
            // Add and edit both go through this one save privilege, separate from the add/edit
            // privileges checked when the form is opened.
            if (!CheckAuthorization((int)WorkFlowPrivileges.NewRequest_Save))
                return View(UnAuthorized);

            var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            if (model.NewHireRequestCode != null)
            {
                // The edit lock is checked again against the database: any approval, a MainType
                // other than 0, or another creator rejects the save before anything changes.
                var requestModel = repository.GetDetailsById(model.NewHireRequestCode.GetValueOrDefault());
                if (requestModel.HaveAnyApproval || requestModel.MainType != 0 || requestModel.CreatedBy != CurrentUser.UserCode)
                    return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
            }
            // This must run before IsValid so that fields made optional by configuration or
            // privileges no longer fail validation.
            RemoveUnRequiredData(model.GenderCode);
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            // Every request is loaded, minus the one being edited. Example: editing request 10
            // with employee code 500 passes if only request 10 holds 500, and fails if request 11
            // holds it too.
            var EmpCodes = repository.GetAll().Where(p => model.NewHireRequestCode == null || p.NewHireRequestCode != model.NewHireRequestCode).ToList();
            if (EmpCodes.Count(p => p.EmployeeCode == model.EmployeeCode) > 0)
            {
                return Json(new { success = false, message = NewHireRequestRes.CannotRepeatedEmpCode });
            }
            
            // With recruitment integration on and a foreigner user set, any other request for that
            // foreigner user blocks the save.
            if (Convert.ToBoolean(CommonHelper.GetConfigParameter("IntegrateWFWithRecruitment").ConfigValue) && model.ForeignerUserCode > 0)
            {
                var cnt = repository.CheckForeignerUserCount(model);
                if (cnt > 0)
                {
                    return Json(new { success = false, message = NewHireRequestRes.ForeignerUserDuplicateRequest });
                }
            }

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The request type's settings decide later whether email is sent
            // (SendEmailNotification) and whether a mobile push is sent (IsMobile).
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            var mailingList = new List<int>();
            var repo = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            var contracts = repo.GetContracts();
            // FirstOrDefault leaves selectedContract null when no contract matches the posted
            // code.
            var selectedContract = contracts.Where(p => p.ContractCode == model.ContractCode).FirstOrDefault();
            var WFNewHireContractDataRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireContractDataRequired").ConfigValue);
            // Contract dates are checked only when the selected contract has a positive Period;
            // while contract data is optional, an unmatched contract skips the check.
            if ((WFNewHireContractDataRequired == false && selectedContract != null && selectedContract.Period > 0) ||
                (WFNewHireContractDataRequired == true && selectedContract.Period > 0))
            {
                // A null end date makes the nullable >= comparison false, so the explicit null
                // test is what rejects it. Equal start and end dates are rejected too, because the
                // end must be strictly later.
                if (model.ContractDate >= model.ContractEndDate || model.ContractEndDate == null)
                {
                    return Json(new { success = false, message = NewHireRequestRes.contractDateValidate });
                }
            }

            // Send Email Notification
            var errorMessage = string.Empty;
            var lstMailAddresses = new List<EmployeeModel>();
            // Captured before saving, because SaveNewHireRequest assigns NewHireRequestCode on
            // add, after which the model would no longer look new.
            bool isAdd = model.NewHireRequestCode == null;

            // for auditing data
            NewHireRequestModel oldEntity = null;
            // The previous state must be read before the edit overwrites it, so the audit log can
            // pair old and new values.
            if (!isAdd && AppSettings.AuditingDataEnabled)
                oldEntity = repository.GetByIdForLog(model.NewHireRequestCode.GetValueOrDefault());

            var WFNewHireDisplayDocumentsTab = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireDisplayDocumentsTab").ConfigValue);
            if (WFNewHireDisplayDocumentsTab)
            {
                // Every mandatory document type must appear at least once among the attached
                // files. Example: mandatory {3, 5} with attached types {3, 3, 7} is rejected
                // because 5 is missing; extra types are allowed. With no mandatory types there is
                // no check.
                var documentsTypeMandatoryCods = repository.GetDocumentsTypeMandatoryCods();
                if (documentsTypeMandatoryCods.Any())
                {
                    if (model.WF_NewHireRequestFiles == null || model.WF_NewHireRequestFiles.Count == 0)
                    {
                        return Json(new { success = false, message = NewHireRequestRes.MsgMustSelecteDocumentsTypeMandatory });
                    }
                    var selectedDocomentTypeCods = model.WF_NewHireRequestFiles.Select(p => p.DocumentsTypeCode).ToList();

                    var exist = documentsTypeMandatoryCods.All(element => selectedDocomentTypeCods.Contains(element));
                    if (!exist)
                    {
                        return Json(new { success = false, message = NewHireRequestRes.MsgMustSelecteDocumentsTypeMandatory });
                    }
                }
            }

            bool result;
            // The request row, its signatures and the file move share one ambient transaction.
            // Complete is reached only when both database steps succeed; otherwise the scope is
            // disposed uncompleted.
            using (var transaction = new TransactionScope(TransactionScopeOption.Required))
            {
                result = SaveNewHireRequest(model, ref errorMessage);
                if (result)
                {
                    // Signatures need the NewHireRequestCode that SaveNewHireRequest has just set.
                    // The call also fills the mail and push recipient lists passed by ref.
                    result = SaveRequestSignatures(model, isAdd, ref errorMessage, ref lstMailAddresses, ref mailingList);
                }

                if (result)
                {
                    // Files are moved only after both database steps succeed and before the
                    // transaction is completed.
                    SaveRequestFile(model);
                    transaction.Complete();
                }
            }
            if (result)
            {
                // Email goes out only after commit, to the recipients SaveRequestSignatures
                // collected, and only when the request type enables it.
                if (requestType.SendEmailNotification)
                {
                    // Send Confirmation Email
                    var emailTemplate = GetEmailTemplateForRequest(model, EmailTemplateCodes.NewHireRequest_Save, lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestTypeEnum, model.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, model.NewHireRequestCode.GetValueOrDefault());
                }
                // The success text is set even when the request type has email notification turned
                // off.
                errorMessage = ValidationMessageRes.SaveSuccessWithSendingEmail;

                if (AppSettings.AuditingDataEnabled)
                    LogDataSave(model.NewHireRequestCode.GetValueOrDefault(), oldEntity);
            }

            // The mobile push and the hub call happen only for new requests; a successful edit
            // just returns its message.
            if (result && isAdd)
            {
                if (requestType.IsMobile)
                {
                    // UserIdz carries the user codes that SaveRequestSignatures selected, and
                    // MailingList carries the employees collected for email.
                    var fireBaseArgs = new FirebaseNotificationCommenModel
                    {
                        UserIdz = mailingList,
                        RequestType = (int)RequestType.NewHireRequest,
                        TrackCode = model.TrackCode,
                        MailingList = lstMailAddresses,
                        SignatureLink = GetSignatureLink((int)RequestType.NewHireRequest, model.NewHireRequestCode.GetValueOrDefault()),
                        NotificationTemplateCode=(byte)MobileNotificationTemplateCodes.SubmittedRequest,
                    };
                    SendFirebaseNotification(model, fireBaseArgs);
                }
               // The workflow hub is started only for a successful new request.
               StartWorkFlowHub(RequestType.NewHireRequest);
            }

            // On failure the message is whichever check or step set it last.
            return Json(new { success = result, message = errorMessage });
        }

        /// <summary>
        /// Removes ModelState entries for fields that configuration or the user's privileges make
        /// optional, so their validation errors no longer count in IsValid. Each switch is read
        /// fresh on every call.
        /// </summary>
        private void RemoveUnRequiredData(byte genderCode)
        {
            var WfNewHireCanViewLocalAmount = Convert.ToBoolean(CommonHelper.GetConfigParameter("WfNewHireCanViewLocalAmount").ConfigValue);
            // The local-currency total is validated only when users may see local amounts.
            if (!WfNewHireCanViewLocalAmount)
            {
                ModelState.Remove("TotalSalaryLocal");
            }
            var WFNewHireAdministrativeDataRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireAdministrativeDataRequired").ConfigValue);
            // When administrative data is not required, all organisational and position fields
            // become optional.
            if (!WFNewHireAdministrativeDataRequired)
            {
                ModelState.Remove("LocationCode");
                ModelState.Remove("DivisionCode");
                ModelState.Remove("DepartmentCode");
                ModelState.Remove("SectionCode");
                ModelState.Remove("PositionCode");
                ModelState.Remove("LevelCode");
                ModelState.Remove("GeneralTypeCode");
            }
            var WFNewHireContractDataRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireContractDataRequired").ConfigValue);
            // When contract data is not required, currency, vacation calculation, contract, hiring
            // dates and salary totals become optional.
            if (!WFNewHireContractDataRequired)
            {
                ModelState.Remove("CurrencyCode");
                ModelState.Remove("VacationCalcCode");
                ModelState.Remove("ContractCode");
                ModelState.Remove("HiringDate");
                ModelState.Remove("HiringDateHijri");
                ModelState.Remove("ContractDateHijri");
                ModelState.Remove("ContractDate");
                ModelState.Remove("TotalSalary");
                ModelState.Remove("TotalSalaryLocal");
            }
            // Privileges are read straight from the session's LoggedUser. Without
            // AddDeleteSalaryDetails the salary totals are never validated, even when contract
            // data is required.
            var currentUser = (LoggedUser)Session["LoggedUser"];
            var userPrivs = currentUser.UserPrivileges.Any(p => p == (int)WorkFlowPrivileges.AddDeleteSalaryDetails);
            if (!userPrivs)
            {
                ModelState.Remove("TotalSalary");
                ModelState.Remove("TotalSalaryLocal");
            }
            var WFNewHirePassportDataRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHirePassportDataRequired").ConfigValue);
            var WFNewHireDisplayPassportDetailsTab= Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireDisplayPassportDetailsTab").ConfigValue);
            
            var WFIDDataRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireIDDataRequired").ConfigValue);
            // Passport fields are validated only when the passport tab is displayed and its data
            // is required; turning either off drops them.
            if (!WFNewHireDisplayPassportDetailsTab || !WFNewHirePassportDataRequired)
            {
                ModelState.Remove("PassportNumber");
                ModelState.Remove("CurrentAddress");
                ModelState.Remove("ReligionCode");
                ModelState.Remove("PassportIssueDate");
                ModelState.Remove("PassportExpireDate");
            }

            var WFNewHireDisplayIDDetailsTab = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireDisplayIDDetailsTab").ConfigValue);

            // ID fields follow the same rule: the tab must be displayed and the data required for
            // them to be validated.
            if (!WFNewHireDisplayIDDetailsTab || !WFIDDataRequired)
            {
                ModelState.Remove("IdNumber");
                ModelState.Remove("IdIssueDate");
                ModelState.Remove("IdExpireDate");
                ModelState.Remove("IDAddress");
            }

            var WFNewHireArmyDataRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireArmyDataRequired").ConfigValue);
            var WFGetDisplayMilitaryInfo = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireDisplayMilitaryInfoTab").ConfigValue);
            // Military fields are also dropped whenever the gender code is 2, whatever the
            // settings say.
            if (!WFGetDisplayMilitaryInfo || !WFNewHireArmyDataRequired || genderCode == 2)
            {
                ModelState.Remove("CertificationNumber");
                ModelState.Remove("MilitaryCode");
            }

            var WFNewHireWorkHeelDataRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireWorkHeelDataRequired").ConfigValue);
            var WFGetDisplayWorkHeelInfo = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireDisplayWorkHeelInfoTab").ConfigValue);
            // Work-heel card fields are validated only when their tab is displayed and the data is
            // required.
            if (!WFGetDisplayWorkHeelInfo || !WFNewHireWorkHeelDataRequired)
            {
                ModelState.Remove("CubeCardNo");
                ModelState.Remove("CubeIssuePlace");
                ModelState.Remove("CubeIssueDate");
                ModelState.Remove("CubeSavedDate");
            }
            var WFNewHireInsuranceDataRequired = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFNewHireInsuranceDataRequired").ConfigValue);
            var WFNewHireInsuranceInfoTab = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_NewHireDisplayInsuranceInfo").ConfigValue);
            // Insurance fields are validated only when the insurance info setting and the
            // insurance data requirement are both on.
            if (!WFNewHireInsuranceInfoTab || !WFNewHireInsuranceDataRequired)
            {
                ModelState.Remove("InsuranceCode");
                ModelState.Remove("InsuranceDate");
                ModelState.Remove("InsuranceNumber");
            }
        }

        private void LogDataSave(int newHireRequestCode, NewHireRequestModel oldEntity)
        {
            // The request, user code and connection strings are copied into locals on the request
            // thread, and the delegate reads those locals.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(delegate (object t)
            {
                var repository = new NewHireRequestRepository(connectionString, CurrentLanguage);
                // The new state is read back from the database, so the log shows what was actually
                // stored.
                var newEntity = repository.GetByIdForLog(newHireRequestCode);

                var loggingList = new List<LoggingModel>();
                // With no previous entity, the save was an insert, and a single Insert entry is
                // logged.
                if (oldEntity == null)
                {
                    loggingList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        Remarks = string.Format("Inserting New Hire request for Employee {0}", newEntity.EmployeeCode),
                        RemarksAr = string.Format("إضافة طلب توظيف جديد للموظف {0}", newEntity.EmployeeCode),
                        AuditType = AuditTypes.Insert
                    });
                }
                else
                {
                    // The salary detail lists are copied before the properties are nulled, so the
                    // header's Update entry leaves them out while they stay available for their
                    // own entries.
                    var oldSalaryDetails = new List<SalaryDetailModel>(oldEntity.SalaryDetails);
                    var newSalaryDetails = new List<SalaryDetailModel>(newEntity.SalaryDetails);
                    oldEntity.SalaryDetails = null;
                    newEntity.SalaryDetails = null;

                    var remarks = string.Format("Updating New Hire request for Employee {0}", newEntity.EmployeeCode);
                    var remarksAr = string.Format("تعديل طلب توظيف جديد للموظف {0}", newEntity.EmployeeCode);

                    loggingList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update
                    });

                    // Salary details are not diffed. Example: two old and three new details
                    // produce one header Update plus two Delete and three Insert entries, even
                    // when some details did not change.
                    foreach (var detail in oldSalaryDetails)
                    {
                        loggingList.Add(new LoggingModel
                        {
                            OldEntity = detail,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Delete
                        });
                    }

                    foreach (var detail in newSalaryDetails)
                    {
                        loggingList.Add(new LoggingModel
                        {
                            NewEntity = detail,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insert
                        });
                    }
                }

                LogAsync(request, userCode, SystemMenus.NewHireRequest, loggingList, connectionString, loggingConnectionString);
            });

            // As a background thread it does not keep the process alive, and the action returns
            // without waiting for it.
            thread.IsBackground = true;
            thread.Start();
        }

        private bool SaveNewHireRequest(NewHireRequestModel model, ref string errorMessage)
        {
            var currency = CurrentCountry;
            // Each local amount is written out in words in Arabic and English for the
            // CurrentCountry currency; a null amount is converted as 0.
            foreach (var detail in model.SalaryDetails)
            {
                detail.LocalAmountNumberingAr =
                    CurrencyNumbering.Convert(detail.LocalAmount.GetValueOrDefault(), (byte)DALTATO.Utilities.CurrencyNumbering.Language.Ar, currency);
                detail.LocalAmountNumberingEn =
                    CurrencyNumbering.Convert(detail.LocalAmount.GetValueOrDefault(), (byte)DALTATO.Utilities.CurrencyNumbering.Language.En, currency);
            }

            try
            {
                using (var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage))
                {
                    if (model.NewHireRequestCode != null)
                    {
                        repository.Edit(model);
                    }
                    else
                    {
                        // Add returns the new key, which is stored on the model; signatures, file
                        // paths, email, push and audit logging all read it afterwards.
                        model.NewHireRequestCode = repository.Add(model);
                    }
                    
                    
                    // A non-positive OperationResult counts as failure, so the caller does not
                    // complete its transaction.
                    if (repository.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and turned into the general error message plus false, so
                // Save's transaction is left uncompleted.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save New Hire Request Error", false);

                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        private string GetUserName(int userId)
        {
            var userRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // Supplies the login name that the inactive-user error messages show.
            return userRepository.GetById(userId).UserName;
        }

        /// <summary>
        /// Resolves an approver for every track step, rejects missing or inactive ones unless the
        /// step is skippable, and collects mail recipients and push user codes by ref. Signature
        /// rows are built only for a new request or when WFDeleteSignatureAndAddInRequestModified
        /// is on; otherwise approvers are still checked and mailed, no rows are written, and the
        /// method returns true.
        /// </summary>
        private bool SaveRequestSignatures(NewHireRequestModel model, bool isAdd, ref string errorMessage,
            ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                var DeleteSignatureAndAddInRequestModified = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);
                // Configuration chooses between resolving approvers against the request's own
                // organisational structure and resolving them from the requester alone.
                var WFTrackAdministrativeStructureRequest = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFTrackAdministrativeStructureRequest").ConfigValue);
                var trackRepository = new TrackRepository(ConnectionString, CurrentLanguage);
                var track = trackRepository.GetById(model.TrackCode);
                var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var employeeDelegationRepositry = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);
                var signatures = new List<NewHireRequestSignatureModel>();
                var skippedUsers = 0;

                // The request's organisational placement, used only by the hierarchy-based
                // lookups.
                var requestOrganizationStructure = new HierarchyRequestTrackModel
                {
                    Org4Code = model.Org4Code,
                    Org5Code = model.Org5Code,
                    SectionCode = model.SectionCode,
                    DivisionCode = model.DivisionCode,
                    DepartmentCode = model.DepartmentCode,
                    LocationCode = model.LocationCode,
                    ProjectCode = model.ProjectCode.GetValueOrDefault()
                };
                // Ordered track: only the lowest step is resolved in full, including delegation,
                // and only its approver goes onto the mail list.
                if (track.IsOrdered)
                {
                    var trackDetail = track.WF_TrackDetail.OrderBy(p => p.StepNumber).First();
                    var user = new EmployeeModel();
                    if (WFTrackAdministrativeStructureRequest)
                    {
                        user = employeeRepository.GetEmployeeByUserTypeByHirirarcyTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), trackDetail.UserTypeId, trackDetail.UserId, requestOrganizationStructure);
                    }
                    else
                    {
                        user = employeeRepository.GetEmployeeByUserType(CurrentUser.EmployeeCode.GetValueOrDefault(), trackDetail.UserTypeId, trackDetail.UserId);
                    }
                    
                    // The first step of an ordered track cannot be skipped; a missing approver
                    // fails with the user type's name.
                    if (user == null || user.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }

                    // Delegation is looked up for the approver as of the request's creation date;
                    // a non-null result takes the approver's place for both mail and signature.
                    var delegatedUser = employeeDelegationRepositry.GetDelegatorId(model.CreationDate, user.EmployeeCode, RequestType.NewHireRequest);
                    if (delegatedUser != null && delegatedUser.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }
                    if (delegatedUser != null && delegatedUser.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserDelegatorNotActive, GetUserName(delegatedUser.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }
                    if (user.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(user.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }
                    // Mail goes to the delegate when one was found, otherwise to the resolved
                    // approver.
                    lstMailAddresses.Add(delegatedUser ?? user);

                    if (isAdd || DeleteSignatureAndAddInRequestModified)
                    {
                        // If the delegate's UserId is null, ?? falls back to the original
                        // approver's UserId.
                        var approvalUserId = delegatedUser?.UserId ?? user.UserId;
                        // The first row keeps the track's step number and Turn 0.
                        signatures.Add(new NewHireRequestSignatureModel
                        {
                            UserCode = approvalUserId,
                            StepNumber = trackDetail.StepNumber,
                            Turn = 0,
                            NewHireRequestCode = model.NewHireRequestCode.GetValueOrDefault(),
                            UserTypeCode = trackDetail.UserTypeId,
                            Approved = (byte)NewHireHiringApproval.UnDone,
                        });

                        var otherUser = new EmployeeModel();

                        // Later steps are resolved without a delegation lookup and are not added
                        // to the mail list.
                        foreach (var detail in track.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            if (WFTrackAdministrativeStructureRequest)
                            {
                                otherUser = employeeRepository.GetEmployeeByUserTypeByHirirarcyTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), detail.UserTypeId, detail.UserId, requestOrganizationStructure);
                            }
                            else
                            {
                                otherUser = employeeRepository.GetEmployeeByUserType(CurrentUser.EmployeeCode.GetValueOrDefault(), detail.UserTypeId, detail.UserId);
                            }
                            if (otherUser == null || otherUser.UserId == 0)
                            {
                                // A skippable step with no approver is passed over and counted, so
                                // later step numbers move down; a non-skippable one fails the
                                // whole save.
                                if (detail.Skippable)
                                {
                                    skippedUsers++;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, detail.UserTypeName);
                                return false;
                            }

                            if (otherUser != null && otherUser.Active == false)
                            {
                                // An inactive approver on a skippable step is treated like a
                                // missing one; on a required step it fails with the user's name.
                                if (detail.Skippable)
                                {
                                    skippedUsers++;
                                    continue;
                                }
                                errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(otherUser.UserId.GetValueOrDefault()), detail.UserTypeName);
                                return false;
                            }

                            // When the track ignores duplicate users, someone who already holds a
                            // row is not added again; the omission does not change the skip count.
                            if (otherUser != null && (!track.IgnoreDuplicateUser ||
                                                      !signatures.Any(x => x.UserCode == otherUser.UserId)))
                            {
                                signatures.Add(new NewHireRequestSignatureModel
                                {
                                    UserCode = otherUser.UserId,
                                    StepNumber = detail.StepNumber - skippedUsers,
                                    NewHireRequestCode = model.NewHireRequestCode.GetValueOrDefault(),
                                    UserTypeCode = detail.UserTypeId,
                                    Approved = (byte)NewHireHiringApproval.UnDone,
                                    Turn = 2,
                                });
                            }
                        }
                    }
                }
                else
                {
                    // Unordered track: every step is resolved, and each approver or delegate goes
                    // onto the mail list.
                    var user = new EmployeeModel();
                    foreach (var detail in track.WF_TrackDetail)
                    {
                        if (WFTrackAdministrativeStructureRequest)
                        {
                            user = employeeRepository.GetEmployeeByUserTypeByHirirarcyTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), detail.UserTypeId, detail.UserId, requestOrganizationStructure);
                        }
                        else
                        {
                            user = employeeRepository.GetEmployeeByUserType(CurrentUser.EmployeeCode.GetValueOrDefault(), detail.UserTypeId, detail.UserId);
                        }
                            
                        if (user == null || user.UserId == 0)
                        {
                            if (detail.Skippable)
                            {
                                skippedUsers++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, detail.UserTypeName);
                            return false;
                        }

                        var delegatedUser = employeeDelegationRepositry.GetDelegatorId(model.CreationDate, user.EmployeeCode, RequestType.NewHireRequest);
                        // A delegation record with UserId 0 either skips a skippable step or fails
                        // the save.
                        if (delegatedUser != null && delegatedUser.UserId == 0)
                        {
                            if (detail.Skippable)
                            {
                                skippedUsers++;
                                continue;
                            }
                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, detail.UserTypeName);
                            return false;
                        }
                        lstMailAddresses.Add(delegatedUser ?? user);

                        if (isAdd || DeleteSignatureAndAddInRequestModified)
                        {
                            var approvalUserId = delegatedUser?.UserId ?? user.UserId;
                            // Every row here gets Turn 0, with the same step-number shift for
                            // skipped steps.
                            signatures.Add(new NewHireRequestSignatureModel
                            {
                                UserCode = approvalUserId,
                                StepNumber = detail.StepNumber - skippedUsers,
                                Approved = (byte)NewHireHiringApproval.UnDone,
                                NewHireRequestCode = model.NewHireRequestCode.GetValueOrDefault(),
                                UserTypeCode = detail.UserTypeId,
                                Turn = 0,
                            });
                        }
                    }
                }

                if (signatures.Any())
                {
                    var repository = new NewHireRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    // All rows are written in one AddRange inside the caller's transaction.
                    repository.AddRange(signatures);
                    // The caller's push list is replaced with distinct user codes. For ordered
                    // tracks WhereIf is given the step-number-1 predicate, so the push recipients
                    // come from the rows stored as step 1.
                    userIdz = signatures.WhereIf(track.IsOrdered, p => p.StepNumber == 1).Select(x => x.UserCode.GetValueOrDefault())
                        .Distinct().ToList();
                    return repository.OperationResult > 0;
                }

                // When no rows were built, for example on an edit with the rebuild setting off,
                // nothing is written and the result is true.
                return true;
            }
            catch (Exception ex)
            {

                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Request Signatures Error", false);
                if (isAdd)
                    DeleteRequestFile(model.NewHireRequestCode);

                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }

        private EmailTemplateModel GetEmailTemplateForRequest(NewHireRequestModel model,
            EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            string signatureLink = GetSignatureLink(RequestTypeInt, model.NewHireRequestCode.GetValueOrDefault());
            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // The current employee's name and level code; levelCode stays null when no employee is
            // returned, and the template is then chosen with a null level.
            var currentEmployee = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());
            var repository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var levelCode = currentEmployee?.LevelCode;
            var emailTemplate = repository.GetEmailTemplate((int)emailTemplateCodes, levelCode);

            var templateFields = GetTemplateFields(signatureLink, model, lstMailAddresses, currentEmployee);
            // The template body is a Razor template filled from NewHireRequestFields.
            emailTemplate.Body = emailTemplate.Body.RazorParse(templateFields);

            if (emailTemplate.SubjectAppendCode.HasValue)
            {
                var subjectAppend = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        subjectAppend = model.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        subjectAppend = model.Name;
                        break;
                }
                // Only the two name codes append text; any other code leaves subjectAppend empty,
                // so only a trailing space is added.
                emailTemplate.Subject = emailTemplate.Subject + " " + subjectAppend;
            }

            return emailTemplate;
        }

        private void SaveRequestFile(NewHireRequestModel model)
        {
            string fileNam;
            if (!String.IsNullOrEmpty(model.EmployeeImage))
            {
                // Only the bare file name is kept, so any directory part of the posted value is
                // dropped from both the source and the target paths.
                var employeeImage = Path.GetFileName(model.EmployeeImage);
                // The target is the request's EmployeeImage subfolder, and the source is the same
                // name in the current user's temp archive folder.
                var fileImage = GetEmployeeImagePathAttachment(employeeImage, model.NewHireRequestCode.GetValueOrDefault(), RequestType.NewHireRequest, out fileNam);
                ERPWeb.Helper.AttachmentHelper.SaveRequestFile(fileImage, fileNam, employeeImage, true);
            }

            if (model.WF_NewHireRequestFiles != null)
            {
                string fileName;
                string sourceFile;
                string fileImage;
                foreach (var item in model.WF_NewHireRequestFiles)
                {
                    item.FileName = Path.GetFileName(item.FileName);

                    // The temp upload is expected under "name_type.ext". Example: "cv.pdf" with
                    // document type 4 is looked up as "cv_4.pdf".
                    var extension = Path.GetFileNameWithoutExtension(item.FileName) + "_" + item.DocumentsTypeCode + Path.GetExtension(item.FileName);
                    fileImage = GetEmployeeOtherFilesPathAttachment(extension, model.NewHireRequestCode.GetValueOrDefault(), RequestType.NewHireRequest, out fileName);

                    // The stored name puts the type first: "4_cv.pdf". A type of 0 or less keeps
                    // "cv.pdf".
                    var nameFile = item.DocumentsTypeCode > 0 ? item.DocumentsTypeCode + "_" + Path.GetFileNameWithoutExtension(item.FileName) + Path.GetExtension(item.FileName) : item.FileName;
                    sourceFile = nameFile;
                    ERPWeb.Helper.AttachmentHelper.SaveRequestFile(fileImage, fileName, sourceFile);
                    // The model now holds the stored name, which the folder cleanup below compares
                    // against.
                    item.FileName = sourceFile;
                }
                //if not Exist delete From Server
                string pathSource = Path.Combine(Server.MapPath(string.Format("{0}/{1:000}",
                    CommonHelper.SelectedBranch.WorkFlowFolder, (int)RequestTypeEnum)), model.NewHireRequestCode.GetValueOrDefault().ToString("0000000"));
                DirectoryInfo info = new DirectoryInfo(pathSource);
                // A missing folder yields an empty array, so cleanup does nothing.
                FileInfo[] files = info.Exists ? info.GetFiles() : new FileInfo[0];
                foreach (FileInfo file in files)
                {
                    // Any file in the folder that is not in the posted list is deleted. GetFiles
                    // lists only the folder's own files, so the EmployeeImage subfolder is
                    // untouched. A null file list skips cleanup entirely.
                    var fileExist = model.WF_NewHireRequestFiles.Where(p => p.FileName == file.Name).Any();
                    if (!fileExist)
                    {
                        file.Delete();
                    }
                }

            }
        }

        /// <summary>
        /// Generate the path for the uploaded file from temp. OtherFiles directory and file name
        /// </summary>
        protected string GetEmployeeOtherFilesPathAttachment(string fileName, double requestCode,
            RequestType requestType, out string sourceFile)
        {
            // The target is the request folder itself, with the double request code formatted to
            // seven digits.
            var pathTarget = Path.Combine(Server.MapPath(
                string.Format("{0}/{1:000}",
                    CommonHelper.SelectedBranch.WorkFlowFolder, (int)requestType)),
                requestCode.ToString("0000000"));

            // The source is the bare file name inside the current user's temp archive folder.
            sourceFile = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName),
                Path.GetFileName(fileName));

            return pathTarget;
        }

        /// <summary>
        /// Generate the path for the uploaded file from temp. EmployeeImage directory and file name
        /// </summary>
        protected string GetEmployeeImagePathAttachment(string fileName, double requestCode,
            RequestType requestType, out string sourceFile)
        {
            // Same request folder as above, with an EmployeeImage subfolder beneath it.
            var pathTarget = Path.Combine(Server.MapPath(
                string.Format("{0}/{1:000}/{2}",
                    CommonHelper.SelectedBranch.WorkFlowFolder, (int)requestType, requestCode.ToString("0000000"))),
                "EmployeeImage");

            sourceFile = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName),
                Path.GetFileName(fileName));

            return pathTarget;
        }
        #endregion

        #region Delete
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.Delete_NewHireRequest))
                return View(UnAuthorized);

            bool result = false;
            string message;
            try
            {
                var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
                var detailsModel = repository.GetDetailsById(id);
                // Deletion is refused once any approval exists or when the caller is not the
                // creator; MainType is not checked here.
                if (detailsModel.HaveAnyApproval || detailsModel.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new { success = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });
                }
                NewHireRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                    oldEntity = repository.GetByIdForLog(id);
                using (var transaction = new TransactionScope(TransactionScopeOption.Required))
                {
                    repository.Delete(id);
                    
                    // The request's folder is deleted only after the row delete reports affected
                    // rows, and only then is the transaction completed.
                    if (repository.OperationResult > 0)
                    {
                        DeleteRequestFile(id);
                        result = true;
                    }
                    if (result)
                    {
                        transaction.Complete();
                    }
                }
                message = result
                    ? ValidationMessageRes.DeleteSuccess
                    : ValidationMessageRes.DeleteFailed;

                if (result && AppSettings.AuditingDataEnabled)
                    LogDataDelete(oldEntity);
            }
            catch (Exception ex)
            {
                // Any exception leaves the transaction uncompleted and returns the general error
                // message.
                result = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete New Hire Request Error", false);
            }

            if (result) StartWorkFlowHub(RequestType.NewHireRequest);

            return Json(new { success = result, message = message });
        }

        private void DeleteRequestFile(int? requestCode)
        {
            // A null code formats as 0000000; a folder that does not exist is left alone.
            string pathSource = Path.Combine(Server.MapPath(string.Format("{0}/{1:000}/",
                    CommonHelper.SelectedBranch.WorkFlowFolder, (int)RequestTypeEnum)), requestCode.GetValueOrDefault().ToString("0000000"));
            if (Directory.Exists(pathSource))
            {
                // A recursive delete, so the EmployeeImage subfolder and every attachment go too.
                Directory.Delete(pathSource, true);
            }
        }

        private void LogDataDelete(NewHireRequestModel oldEntity)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(delegate (object t)
            {
                var remarks = string.Format("Removing New Hire request for Employee {0}", oldEntity.EmployeeCode);
                var remarksAr = string.Format("حذف طلب توظيف جديد للموظف {0}", oldEntity.EmployeeCode);
                var loggingList = new List<LoggingModel>();

                loggingList.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                // When the deleted request was a cancellation, an extra Update entry records the
                // cancelled request's Closed flag going from true to false.
                if(oldEntity.CancelRequestNumber != null)
                {
                    loggingList.Add(new LoggingModel
                    {
                        OldEntity = new NewHireRequestModel { NewHireRequestCode = oldEntity.CancelRequestNumber, Closed = true },
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update,
                        NewEntity= new NewHireRequestModel { NewHireRequestCode = oldEntity.CancelRequestNumber, Closed = false }
                    });
                }

                LogAsync(request, userCode, SystemMenus.NewHireRequest, loggingList, connectionString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        #region cancel

        [HttpPost]
        public ActionResult Cancel(int id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.Cancel_NewHireRequest))
                return View(UnAuthorized);

            var result = false;
            var message = string.Empty;
            var currentDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);

                // The cancellation is a new request copied from the original: its code is cleared
                // so a new row is created, and it points back through CancelRequestNumber.
                var newModel = repository.GetById(id);
                newModel.NewHireRequestCode = null;
                // MainType 1 marks it as a cancellation; since both Save actions only allow edits
                // at MainType 0, it cannot be edited through Save.
                newModel.MainType = 1;
                newModel.Closed = false;
                newModel.CancelRequestNumber = id;
                newModel.CreatedBy = CurrentUser.UserCode;
                newModel.CreationDate = currentDateTime;
                newModel.CreationDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(currentDateTime, 0);
                // Approvals restart from 0, and file names are cleared so no attachments carry
                // over to the new request.
                newModel.DepartmentApproval = 0;
                newModel.HRApproval = 0;
                newModel.FileName = null;
                newModel.EmployeeImage = null;

                var mailingList = new List<int>();
                // Send Email Notification
                var lstMailAddresses = new List<EmployeeModel>(); 
                using (var transaction = new TransactionScope(TransactionScopeOption.Required))
                {
                    // Returns the new request's key, which the signatures and the email link need.
                    newModel.NewHireRequestCode = repository.CancelNewHireRequest(newModel);
                    if (repository.OperationResult > 0)
                    {
                        // isAdd is true, so signature rows are always built for the new request on
                        // the track copied from the original.
                        result = SaveRequestSignatures(newModel, true, ref message, ref lstMailAddresses, ref mailingList);
                    }
                    else
                    {
                        result = false;
                        message = NewHireRequestRes.CancelNewHireRequestFailed;
                    }
                    
                    if (result)
                    {
                        transaction.Complete();
                    }
                }

                if (result)
                {
                    // Send Confirmation Email
                    var emailTemplate = GetEmailTemplateForRequest(newModel, EmailTemplateCodes.NewHireRequest_Cancel, lstMailAddresses);
                    SendMailWithEmbeddedImagesAsync(RequestTypeEnum, newModel.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, newModel.NewHireRequestCode.GetValueOrDefault());
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;

                    if (AppSettings.AuditingDataEnabled)
                        LogDataCancel(id, newModel.NewHireRequestCode.GetValueOrDefault());
                }

               
            }
            catch (Exception ex)
            {
                result = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error,
                    "Cancel New Hire Request Error", false);
            }

            if (result) StartWorkFlowHub(RequestType.NewHireRequest);

            return Json(new { success = result, message = message });
        }

        /// <summary>
        /// As Cancel passes them, the first argument is the original request's id and the second is
        /// the new cancellation request's code.
        /// </summary>
        private void LogDataCancel(int newHireRequestId, int newHireRequestIdCancelled)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(delegate (object t)
            {
                var repository = new NewHireRequestRepository(connectionString, CurrentLanguage);
                // Reads the newly created cancellation request for logging.
                var oldEntity = repository.GetByIdForLog(newHireRequestIdCancelled);

                var remarks = string.Format("Cancelling New Hire request for Employee {0}", oldEntity.EmployeeCode);
                var remarksAr = string.Format("إلغاء طلب توظيف جديد للموظف {0}", oldEntity.EmployeeCode);
                var loggingList = new List<LoggingModel>();

                // Records the original request's Closed flag going from false to true.
                loggingList.Add(new LoggingModel
                {
                    OldEntity = new NewHireRequestModel { NewHireRequestCode = newHireRequestId, Closed=false },
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Update,
                    NewEntity = new NewHireRequestModel { NewHireRequestCode = newHireRequestId, Closed =true }
                });
                // Records the cancellation request itself as an insert.
                loggingList.Add(new LoggingModel
                {
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Insert,
                    NewEntity = oldEntity
                });

                LogAsync(request, userCode, SystemMenus.NewHireRequest, loggingList, connectionString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        #region signature
        public ActionResult NewHireRequestSignatures(int id)
        {
            var repository = new NewHireRequestSignatureRepository(ConnectionString, CurrentLanguage);
            var signatures = repository.GetNewHireRequestSignatures(id);

            // AJAX calls get a partial view for embedding; other calls get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(signatures);

            return View(signatures);
        }
        #endregion

        #region Detail
        public ActionResult Details(int id, string pageRef)
        {
            var repository = new NewHireRequestRepository(ConnectionString, CurrentLanguage);
            var model = repository.GetById(id);
            var lookUpRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.Basis = lookUpRepository.GetSalaryBasis(true);
            ViewBag.PageRef = string.IsNullOrEmpty(pageRef) ? "R" : pageRef;

            var conditionCategoryRepository = new ConditionCategoryRepository(ConnectionString, CurrentLanguage);
            ViewBag.ConditionCategory = conditionCategoryRepository.GetAll();
            ViewBag.CurriencesRates = lookUpRepository.GetCurriencesRates();
            ViewBag.Curriences = lookUpRepository.GetCurriences();

            var secUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // Details loads the same lookups as the edit form, plus the security users found for
            // the current user's location and user code.
            ViewBag.SecurityUsers = secUserRepository.FindUsersByGroup(CurrentUser.LocationCode, CurrentUser.UserCode);
            return View(model);
        }

        public ActionResult NewHireRequestDetails(long id)
        {
            // Configuration picks which report form renders the request.
            var reportType = Convert.ToInt32(CommonHelper.GetConfigParameter("WFNewHirePrintReportForm").ConfigValue);
            if (Request.IsAjaxRequest())
            {

                if (reportType == (int)WFPrintReportForm.WFNewHirePrintReportForm1)
                {
                    // Form 1 receives the bare request code.
                    ViewBag.NewHireRequestRequestCode = id;
                    return PartialView("Report");

                }
                else
                {
                    // Any other form receives a query-string filter on the request code; id is a
                    // long, so only digits are appended.
                    ViewBag.NewHireRequestRequestCode = "?where [WF_NewHireRequest].NewHireRequestCode=" + id.ToString();
                    return PartialView("ReportTwo");
                }
            }
            // Non-AJAX calls always get the Report view, whatever the configured form, and no
            // request code is put into ViewBag.
            return View("Report");
        }

        #endregion

        /// <summary>
        /// Output caching serves repeated calls from cache for 60 seconds, so lookup changes can
        /// take up to a minute to show; the lookup actions below use the same setting.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetCities()
        {
            var repository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var ticketTypes = repository.GetCities();
            return Json(ticketTypes, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetTicketTypes()
        {
            var repository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var ticketTypes = repository.GetTicketTypes();
            return Json(ticketTypes, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetClassTypes()
        {
            var repository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var classTypes = repository.GetClassTypes();
            return Json(classTypes, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetEmploymentStatus()
        {
            var repository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var classTypes = repository.GetEmploymentStatus();
            return Json(classTypes, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetAirTicketForEveryYear()
        {
            var repository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var classTypes = repository.GetAirTicketForEveryYear();
            return Json(classTypes, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetTicketReservationTypes()
        {
            var repository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var ticketTypes = repository.GetTicketReservationTypes();
            return Json(ticketTypes, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeeTrackOverLoadBudget()
        {
            var repository = new OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
            // Looks up the track used for the over-budget case for this request type and returns
            // its id and name as code and name.
            var track = repository.GetEmployeeTrackOverLoadBudget(CurrentUser.EmployeeCode.GetValueOrDefault(),
                (int)RequestType.NewHireRequest);
            return Json(new { code = track.TrackId, name = track.TrackName }, JsonRequestBehavior.AllowGet);
        }

        private void SendFirebaseNotification(NewHireRequestModel newHire,
           FirebaseNotificationCommenModel firebaseNotification)
        {

            // Connection string, language and employee code are copied into the argument object on
            // the request thread; the background work reads only that object.
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            var thread = new Thread(delegate (object t)
            {
                // The notification template is built and sent on the background thread, so the
                // action does not wait for it.
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(newHire, firebaseNotification);
                SendFirebaseNotification(firebaseNotification);

            });

            thread.IsBackground = true;
            thread.Start();
        }

        private MobileNotificationTemplateModel GetNotificationFieldForRequest(NewHireRequestModel newHire, FirebaseNotificationCommenModel firebaseNotification)
        {
            var employeeRepository = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var templateRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            // The template is chosen by notification template code and request type.
            var requestEmailTemplate = templateRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var currentEmployee = employeeRepository.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());
            var templateFields = GetTemplateFields(firebaseNotification.SignatureLink, newHire, firebaseNotification.MailingList, currentEmployee);
            requestEmailTemplate.Body = requestEmailTemplate.Body.RazorParse(templateFields);
            // The English and Arabic bodies are both filled from the same template fields.
            requestEmailTemplate.Arabic_Body = requestEmailTemplate.Arabic_Body.RazorParse(templateFields);
            return requestEmailTemplate;
        }
        private NewHireRequestFields GetTemplateFields(string signatureLink, NewHireRequestModel model, List<EmployeeModel> lstMailAddresses, EmployeeModel currentEmployee)
        {
            string arabicReceiverName;
            string englishReceiverName;

            // Several recipients are addressed as "All" with its Arabic counterpart, one recipient
            // by their own names, and none by empty strings.
            if (lstMailAddresses.Count > 1)
            {
                arabicReceiverName = "جميعاً";
                englishReceiverName = "All";
            }
            else if (lstMailAddresses.Count == 1)
            {
                arabicReceiverName = lstMailAddresses[0].Arabic_Name;
                englishReceiverName = lstMailAddresses[0].English_Name;
            }
            else
            {
                arabicReceiverName = String.Empty;
                englishReceiverName = String.Empty;
            }

            var templateFields = new NewHireRequestFields
            {
                EmployeeCode =model.EmployeeCode.ToString(),
                Name=model.Name,
                Arabic_Name=model.Arabic_Name,
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = arabicReceiverName,
                ReceiverUserNameEn = englishReceiverName,
                SignatureLink = signatureLink,
            };
            return templateFields;
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetContracts(int? projectCode)
        {
            var repository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // A null projectCode is passed to the repository unchanged.
            var contracts = repository.GetNewHireContracts(projectCode);
            return Json(contracts, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
