/*
 * Serves the workflow screens for combined vacation requests. One request is grouped by a unit
 * number and holds several detail rows, each with its own vacation type and dates, for one
 * employee or for a posted list of employees. The POST Save validates every employee first, then
 * writes rows and signatures in one transaction. Only after commit does it save files, send emails
 * and notifications, and start audit logging on background threads. Validation and saving copy one
 * detail at a time onto the shared header model, so later steps read whatever the last copy left.
 * Delete removes a whole unit; Cancel writes a new unit that points back at the original rows.
 */
using ERPWeb.Helper;
using BLL.Base;
using BLL.Common;
using Models.Base;
using Models.Common;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Kendo.Mvc.UI;
using Models.Personal;
using Models.WorkFlow;
using SSTArchitectureBase;
using SSTArchitectureBase.ExtensionMethods;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Transactions;
using System.Web.Mvc;
using BLL.Personal;
using Logging = BLL.Base.LogInterface;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class CombinedVacationsRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The same request type in enum form and int form. The int is what repositories, signature
        /// links, notification models and the three-digit attachment folder name (formatted with
        /// "000") receive. The enum goes to SendRequestNotification and StartWorkFlowHub.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.CombinedVacationsRequest;
        private const int RequestTypeInt = (int)RequestType.CombinedVacationsRequest;

        #region Actions

        /// <summary>
        /// Main Vacations action.
        /// </summary>
        [Audit()]
        public ActionResult Index()
        {
            // اختبار هل المستخدم الحالي له صلاحية على الطلبات أو التوقيعات.
            if (!CheckAuthorization((int)WorkFlowPrivileges.VacationRequestSearching))
                return View(UnAuthorized);
            else
            {
                // Reads the print setting stored for this request type and the permission types
                // flagged for display inside vacation requests. Both are handed to the view
                // through ViewBag; nothing else in this action depends on them.
                BLL.WorkFlow.RequestTypeRepository requestTypeRepo = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                int originalRequestPrint = requestTypeRepo.GetRequestTypeRepoPrint(RequestTypeInt);
                ViewBag.RequestTypeRepoPrint = originalRequestPrint;
                BLL.WorkFlow.PermissionsTypeConfigRepository permissionsTypeConfigRepository = new BLL.WorkFlow.PermissionsTypeConfigRepository(ConnectionString, CurrentLanguage);
                List<TimePermissionsTypeModel> PermissionsTypes = permissionsTypeConfigRepository.GetPermissionsTypesIsShowInVacationsReq();
                ViewBag.PermissionsTypes = PermissionsTypes;
                return View();
            }
        }

        public ActionResult CombinedVacationsRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Overwrites whatever user id the client posted with the signed-in user's code, so the
            // repository search always receives the caller's code and never a value chosen in the
            // browser.
            searchModel.SrchUserId = CurrentUser.UserCode;

            BLL.WorkFlow.CombinedVacationsRequestRepository repository =
                    new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            // The grid's paging and sorting request is converted to the repository's paging
            // request. The page of items and the total count are wrapped in a DataSourceResult for
            // the Kendo grid. AllowGet is required because MVC refuses JSON responses to GET
            // requests by default.
            PagingResult<CombinedVacationsRequestModel> result = repository.GetAll(searchModel, ConvertDataSourceRequestToPagingRequest(request));
            DataSourceResult dataSourceResult = new DataSourceResult { Data = result.Items, Total = result.Count };
            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Details(long id, int? signatureApprove)
        {
            BLL.WorkFlow.CombinedVacationsRequestRepository repository =
                    new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            // Loads the request header with its detail rows. The employee info and the vacation
            // type list are then fetched separately for the view.
            CombinedVacationsRequestModel entity = repository.GetDetailsById(id);

            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            ViewBag.EmployeeModel = employeeRepository.GetEmployeeInfo(entity.EmployeeId);

            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);

            ViewBag.VacationTypes = lookupRepository.GetAllVacationTypes();
            // Adds each detail's DaysCount onto whatever DaysCount the header already holds, so
            // the view shows a total. For example, a header returned with 0 and details of 2 and 3
            // days ends with 5.
            foreach (var item in entity.CombinedVacationsRequestDetails)
            {
                entity.DaysCount += item.DaysCount;
            }

            // لو الاجازة سبق فيه واحد وقع عليها هيتحط الرقم في المتغير اللي جاي من كونتروللر له مدخل من قائمة هل تسبق توقيع الموظف
            ViewBag.SignatureApprove = signatureApprove;
            // The same model is rendered as a partial view for AJAX calls, such as a popup, and as
            // a full page otherwise. The signature and report actions below follow the same
            // pattern.
            if (Request.IsAjaxRequest())
                return PartialView(entity);
            return View(entity);
        }

        public ActionResult CombinedVacationsRequestSignatures(long id)
        {
            // Lists the signature rows of one combined vacation request, looked up by the request
            // id passed in.
            BLL.WorkFlow.CombinedVacationsRequestSignatureRepository repository = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
            List<CombinedVacationsRequestSignatureModel> signatureModels = repository.GetAllByVacationRequest(id);
            if (Request.IsAjaxRequest())
                return PartialView(signatureModels);
            return View(signatureModels);
        }

        public ActionResult DisclaimerRequestSignatures(int id)
        {
            // Lists the disclaimer signatures for the given id. Unlike the other lookups here,
            // this one takes an int id.
            BLL.WorkFlow.DisclaimerRequestSignatureRepository repository = new BLL.WorkFlow.DisclaimerRequestSignatureRepository(
                ConnectionString, CurrentLanguage);
            List<DisclaimerRequestSignatureModel> SignatureModels = repository.GetDisclaimerRequestSignatures(id);
            if (Request.IsAjaxRequest())
                return PartialView(SignatureModels);
            return View(SignatureModels);
        }

        public ActionResult Save(long? id, bool showVacationTime, bool addEmployees = false, bool fromSig = false)
        {
            // Check authorization.
            WorkFlowPrivileges editOrSetSignatureEmployee = id == null ? WorkFlowPrivileges.VacationsRequestAdding : WorkFlowPrivileges.VacationRequestEditing;

            // The privilege checked depends on the id. A null id means a new request and needs the
            // adding privilege; any id means an existing request and needs the editing privilege.
            // Without it, the shared UnAuthorized view is returned.
            if (!CheckAuthorization((int)editOrSetSignatureEmployee))
                return View(UnAuthorized);

            else
            {
                BLL.WorkFlow.CombinedVacationsRequestRepository repository =
                new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
                CombinedVacationsRequestModel vacationRequest;

                // A new request gets defaults for tomorrow and the current employee. An existing
                // one is loaded and its details are folded into header totals; see the two Prepare
                // methods below.
                if (id == null)
                {
                    vacationRequest = PrepareVacationsRequestModel();
                }
                else
                    vacationRequest = PrepareVacationsRequestById(id, repository);

                // In time mode the request also gets the year and month lists, limited by the
                // latest payroll closing; see PrepareShowVacationTime.
                if (showVacationTime)
                    PrepareShowVacationTime(vacationRequest);

                BLL.WorkFlow.MissionPlaceRepository missionPlaceRepository = new BLL.WorkFlow.MissionPlaceRepository(ConnectionString, CurrentLanguage);
                ViewBag.MissionPlaces = missionPlaceRepository.GetMissionPlaces();
                BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
                // The vacation type list depends on the mode. Time mode passes (false, false,
                // true) to GetVacationTypeSearch; otherwise the first flag follows addEmployees
                // and the second is true. The view therefore offers different types for
                // time-based, multi-employee and normal requests.
                if (showVacationTime)
                    ViewBag.VacationTypes = lookupRepository.GetVacationTypeSearch(false, false, true);
                else
                    ViewBag.VacationTypes = lookupRepository.GetVacationTypeSearch(addEmployees, true, false);
                ViewBag.IsMobile = false;
                // Browser detection from the request decides the IsMobile flag the view uses to
                // pick its layout.
                if (Request.Browser.IsMobileDevice)
                    ViewBag.IsMobile = true;

                // Each of the four balance-calculation config parameters stores a lookup code. The
                // code is converted to int (a non-numeric value throws), resolved to a config
                // lookup, and its Arabic or English name is shown depending on the current
                // language. The view uses these labels to state which period each balance is based
                // on.
                BLL.Common.ConfigParameterRepository configParameterRepository = new BLL.Common.ConfigParameterRepository(ConnectionString, CurrentLanguage);
                int vacDaybaseIndex = Convert.ToInt32(configParameterRepository.GetById("VacDayoffBalanceCalcPeriod").ConfigValue);
                ConfigLookupModel Vac_Day_Off = configParameterRepository.GetConfigLookupsNameByConfigLookupCode(vacDaybaseIndex);
                ViewBag.WFDayOffDependOn = CurrentLanguage == Languages.Arabic ? Vac_Day_Off.Arabic_Name : Vac_Day_Off.Name;

                int vacOtherbaseIndex = Convert.ToInt32(configParameterRepository.GetById("VacOtherBalanceCalcPeriod").ConfigValue);
                ConfigLookupModel Vac_Other = configParameterRepository.GetConfigLookupsNameByConfigLookupCode(vacOtherbaseIndex);
                ViewBag.WFOtherVacDependOn = CurrentLanguage == Languages.Arabic ? Vac_Other.Arabic_Name : Vac_Other.Name;

                int vacHolidaybaseIndex = Convert.ToInt32(configParameterRepository.GetById("VacHolidayBalanceCalcPeriod").ConfigValue);
                ConfigLookupModel Vac_Holiday = configParameterRepository.GetConfigLookupsNameByConfigLookupCode(vacHolidaybaseIndex);
                ViewBag.WfHolidayBalanceVacDependOn = CurrentLanguage == Languages.Arabic ? Vac_Holiday.Arabic_Name : Vac_Holiday.Name;

                // Same pattern as the three blocks above, for the general vacation balance.
                // GetConfigLookupsNameByConfigLookupCode must return a model, or reading its name
                // fails.
                int vacBalancebaseIndex = Convert.ToInt32(configParameterRepository.GetById("VacBalanceCalcPeriod").ConfigValue);
                ConfigLookupModel Vac_Balance = configParameterRepository.GetConfigLookupsNameByConfigLookupCode(vacBalancebaseIndex);
                ViewBag.WfVacBalanceCalcDependOn = CurrentLanguage == Languages.Arabic ? Vac_Balance.Arabic_Name : Vac_Balance.Name;

                // Adding employees uses the separate AddVacationEmployees view and leaves
                // DisplayFromSig untouched. Only the normal view gets the fromSig flag, which
                // later tells the POST Save to skip the edit guard, signatures and emails.
                if (addEmployees)
                    return View("AddVacationEmployees", vacationRequest);
                else
                {
                    vacationRequest.DisplayFromSig = fromSig;
                    return View(vacationRequest);
                }

            }
        }

        private void FillVactionsInfo()
        {
        }

        private CombinedVacationsRequestModel PrepareVacationsRequestById(long? id, BLL.WorkFlow.CombinedVacationsRequestRepository repository)
        {
            // A null id is read as 0 by GetValueOrDefault. The repository must return a model,
            // because every following line dereferences it.
            CombinedVacationsRequestModel vacationRequest = repository.GetBylongId(id.GetValueOrDefault());

            // A header-level FileName is appended to RequestsFiles as one more entry, with this
            // request type, so the view lists it together with the other attachments. The list is
            // created first if the repository left it null.
            if (!string.IsNullOrEmpty(vacationRequest.FileName))
            {
                if (vacationRequest.RequestsFiles == null)
                    vacationRequest.RequestsFiles = new List<RequestsFileModel>();
                vacationRequest.RequestsFiles.Add(new RequestsFileModel
                {
                    RequestId = id.GetValueOrDefault(),
                    RequestTypeCode = RequestTypeInt,
                    FileName = vacationRequest.FileName
                });
            }

            // The modifier and the modification time (client-local via GetClientDateTime) are
            // stamped when the form is opened. They reach the database only if the form posts them
            // back.
            vacationRequest.ModifiedBy = CurrentUser.UserCode;
            vacationRequest.ModificationDate = GetClientDateTime(DateTime.UtcNow);
            // For every detail, mission place and period are turned into strings for drop-down
            // binding, with null becoming "0". The header's DaysCount and EffectDaysCount become
            // running sums, with a null effect count treated as 0. For example, details with
            // effect counts 2 and null add 2.
            vacationRequest.CombinedVacationsRequestDetails.ForEach(x =>
            {
                x.MissionPlaceCodeStr = x.MissionPlaceCode.GetValueOrDefault().ToString();
                x.Periodstr = x.Period.GetValueOrDefault().ToString();
                vacationRequest.DaysCount += x.DaysCount;
                vacationRequest.EffectDaysCount = vacationRequest.EffectDaysCount.GetValueOrDefault() + x.EffectDaysCount.GetValueOrDefault();
                vacationRequest.VacationTypeId += x.VacationTypeId;
            });

            // Editing is allowed only when three conditions all hold: no signature has approved
            // the request, MainType is 0 (cancellation requests are written with 1), and the
            // current user added it. Any failing condition sets CantEdit. The POST Save enforces
            // the same rule again on the server.
            if (!(!vacationRequest.HaveAnyApproval && vacationRequest.MainType == 0) || !(vacationRequest.AddBy == CurrentUser.UserCode))
                vacationRequest.CantEdit = true;

            return vacationRequest;
        }

        private void PrepareShowVacationTime(CombinedVacationsRequestModel vacationRequest)
        {
            // Sets the time-mode flag and reads the latest closing year and period from the common
            // repository (GetMaxClosingYearMonthByConfig with false). The closing period is
            // narrowed to a byte for the month comparisons below.
            vacationRequest.ShowVacationTime = true;
            BLL.WorkFlow.CommonRepository repo = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            ClosingModel closingModel = repo.GetMaxClosingYearMonthByConfig(false);

            int pYear = closingModel.PYear;
            byte closingMonth = (byte)closingModel.Period;

            // لو في تعديل
            if (vacationRequest.VacationRequestId.HasValue)
            {
                // أصغر الشهور في قائمة التسويات
                int? minMonth = vacationRequest.CombinedVacationsRequestDetails.Select(p => p.Period).FirstOrDefault();

                // هبين اي شهر بسبب ان في شهور ممكن تكون سابقه لأصغر الشهور اللي في التسويات
                if (minMonth.HasValue)
                    ViewBag.Months = ERPWeb.Helper.CommonHelper.GetMonths().Where(p => p.LookupCode >= minMonth);
                else
                    ViewBag.Months = closingMonth == 12 ? CommonHelper.GetMonths() : CommonHelper.GetMonths().Where(p => p.LookupCode > closingMonth);
            }
            else
            {
                // تاريخ اليوم
                DateTime systemDate = DateTime.UtcNow;
                // Today's month and day are placed into the closing year pYear, and that date is
                // converted to Hijri.
                DateTime dateNow = new DateTime(pYear, systemDate.Month, systemDate.Day);

                // تحويل تاريخ اليوم الى هجري
                string dateHijri = DateUtilities.ConvertDateToHijri(dateNow, 0);
                // The first four characters of the converted Hijri string are taken as the Hijri
                // year. The branch's IsHijri setting decides whether the view gets this year or
                // the Gregorian pYear.
                int hijiriYear = Convert.ToInt32(dateHijri.Substring(0, 4));

                // في حالة كان شهر التسويات اللي هيول السنة
                if (closingMonth == 12)
                {
                    // A closing at month 12 means the closed year is finished, so the next year
                    // (Gregorian or Hijri) is offered with all twelve months. Otherwise the same
                    // year is offered with only the months after the closing month. For example,
                    // closed through period 5 gives months 6 to 12.
                    ViewBag.Year = !ERPWeb.Helper.AppBranchProperties.IsHijri ? pYear + 1 : hijiriYear + 1;
                    ViewBag.Months = CommonHelper.GetMonths();
                }
                else
                {
                    ViewBag.Year = !ERPWeb.Helper.AppBranchProperties.IsHijri ? pYear : hijiriYear;
                    ViewBag.Months = CommonHelper.GetMonths().Where(p => p.LookupCode > closingMonth);
                }
            }
        }

        private CombinedVacationsRequestModel PrepareVacationsRequestModel()
        {
            // The base date is the client's local time derived from UtcNow, not the server clock.
            DateTime effectiveDate = GetClientDateTime(DateTime.UtcNow);
            CombinedVacationsRequestModel vacationRequest = new CombinedVacationsRequestModel();
            // A new request defaults to a one-day vacation tomorrow. For example, a client date of
            // the 10th gives From and To on the 11th with DaysCount 1, plus Hijri strings from the
            // same converter. MainType 0 and approval flags 0 mark an ordinary request with no
            // actions yet.
            DateTime dtTomorrow = effectiveDate.AddDays(1);
            vacationRequest.FromDate = dtTomorrow;
            vacationRequest.FromDateHijri = DateUtilities.ConvertDateToHijri(dtTomorrow, 0);
            vacationRequest.ToDate = dtTomorrow;
            vacationRequest.ToDateHijri = DateUtilities.ConvertDateToHijri(dtTomorrow, 0);
            vacationRequest.DaysCount = 1;
            vacationRequest.MainType = 0;
            vacationRequest.DepartmentApproval = 0;
            vacationRequest.HRApproval = 0;
            vacationRequest.AddBy = CurrentUser.UserCode;
            vacationRequest.AddDate = effectiveDate;
            vacationRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(effectiveDate, 0);
            // Only a user linked to an employee gets the employee and that employee's track for
            // this request type filled in. A missing track yields TrackCode 0, which the POST Save
            // later rejects. Users without an employee link leave EmployeeId at its default for
            // the form to fill.
            if (CurrentUser.EmployeeCode != null)
            {
                BLL.WorkFlow.EmployeeTrackRepository employeeTrackRepository = new BLL.WorkFlow.EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                EmployeeTrackModel emplTrackModel = employeeTrackRepository.GetEmployeeTrack((int)CurrentUser.EmployeeCode, RequestTypeInt);
                vacationRequest.EmployeeId = (int)CurrentUser.EmployeeCode;
                vacationRequest.TrackName = emplTrackModel.TrackName;
                vacationRequest.TrackCode = emplTrackModel.TrackId.GetValueOrDefault();
            }
            return vacationRequest;
        }

        /// <summary>
        /// Handles create and edit. The order is: authorize, check model state, load config, expand
        /// the employee list, guard edits, validate every employee, then write everything in one
        /// transaction and stop at the first failure. Files, emails, auditing, the hub and mobile
        /// pushes run only after the transaction completes. Every failure returns JSON with result
        /// false and a message.
        /// </summary>
        [HttpPost]
        public ActionResult Save(CombinedVacationsRequestModel vacationRequest)
        {

            if (!CheckAuthorization((int)WorkFlowPrivileges.VacationRequestSaving))
            {
                return View(UnAuthorized);
            }
            if (!ModelState.IsValid)
            {
                return Json(new { result = false, message = GetModelError() });
            }

            BLL.WorkFlow.EmployeeTrackRepository employeeTrackRepo = new BLL.WorkFlow.EmployeeTrackRepository(ConnectionString, CurrentLanguage);

            BLL.WorkFlow.RequestTypeRepository requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.OtherEmployeeTrackRepository OtherEmployeeRepo = new BLL.WorkFlow.OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.VacationDueRepository VacationDueRepo = new BLL.WorkFlow.VacationDueRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.CombinedVacationsRequestRepository repository = new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.CombinedVacationsRequestSignatureRepository signatureRepository = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);

            RequestTypeModel requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
            BLL.Common.VacationTypeRepository vacRepository = new BLL.Common.VacationTypeRepository(ConnectionString, CurrentLanguage);
            string message = string.Empty;
            List<EmployeeSendEmailModel> toMailingListEmployee = new List<EmployeeSendEmailModel>();
            List<int> userIdz = new List<int>();
            bool result = false;
            // UnitNumber groups all detail rows of one request. A posted value of 0 means nothing
            // is stored yet, so the whole flow runs as an add; any other value edits that unit.
            bool isadd = vacationRequest.UnitNumber == 0;

            List<CombinedVacationsRequestModel> oldEntities = null;
            List<CombinedVacationsRequestModel> vacationList = new List<CombinedVacationsRequestModel>();
            // The config flags are read as booleans. They control three things: splitting a single
            // employee's request around day-offs and holidays, whether a replacement employee must
            // approve, and whether a PDF of the request is attached to the notification email.
            bool AllowMultipleRequestForEmpFinished = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFAllowMultipleVacationRequest").ConfigValue);
            bool replacementNeedApprove = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFReplacementApprove").ConfigValue);
            bool needAttachment = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFVacationRequestAttachment").ConfigValue);

            // Balances are loaded once for the posted EmployeeId before the employee list is
            // expanded, and stored on the model that the validation calls receive.
            vacationRequest.EmpVacationBalances = VacationDueRepo.GetEmployeeVacationBalances(vacationRequest.EmployeeId);

            // EmployeeCodes, when present, is a comma-separated list. For example, "12,15" becomes
            // [12, 15]. Every entry must parse as an integer or int.Parse throws. Without the
            // list, the single posted EmployeeId is the only entry.
            bool filledWithEmployee = !string.IsNullOrEmpty(vacationRequest.EmployeeCodes);
            List<int> empCodes = new List<int>();

            if (filledWithEmployee)
                empCodes = vacationRequest.EmployeeCodes.Split(',').Select(int.Parse).ToList();
            else
                empCodes.Add(vacationRequest.EmployeeId);

            // Each uploaded file is tagged with this request type, so SaveRequestsAttachments
            // later stores it under the matching type folder.
            if (vacationRequest.RequestsFiles != null && vacationRequest.RequestsFiles.Count > 0)
            {
                vacationRequest.RequestsFiles.ForEach(p => p.RequestTypeCode = RequestTypeInt);
            }
            
            // This is the server-side copy of the CantEdit rule. An existing unit can be changed
            // only when it has no approval, MainType is 0 and the current user added it. Saves
            // coming from the signature screen (DisplayFromSig) skip this guard.
            if (vacationRequest.UnitNumber > 0 && !vacationRequest.DisplayFromSig)
            {
                var req = repository.GetDetailsById(Convert.ToInt64(vacationRequest.UnitNumber));
                if (!(!req.HaveAnyApproval && req.MainType == 0) || !(req.AddBy == CurrentUser.UserCode))
                    return Json(new { result = false, message = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction });
            }
            
            // These checks run only for a single-employee request. For a posted employee list,
            // neither the replacement requirement nor the compensation-date rule is applied.
            if (!filledWithEmployee)
            {
                foreach (CombinedVacationsRequestDetailModel item in vacationRequest.CombinedVacationsRequestDetails)
                {
                    // If any detail's vacation type demands a replacement employee and none was
                    // chosen, the save stops with the first such detail. The vacation type is
                    // looked up by id, and the repository must return a model.
                    if (vacRepository.GetById(item.VacationTypeId).ReplacementEmployeeRequired && !vacationRequest.ReplacementEmployeeCode.HasValue)
                    {
                        return Json(new
                        {
                            result = false,
                            message = Models.WorkFlow.Resources.CombinedVacationsRequestRes.ReplacementEmployeeRequired
                        });
                    }
                }

                // When the VacCompensationDateRequired config is on, a request that is not in time
                // mode and has more than one detail is rejected if CheckAnyVacationTypeIsFourth
                // flags any of its vacation types.
                bool needSetCompensationDate = Convert.ToBoolean(CommonHelper.GetConfigParameter("VacCompensationDateRequired").ConfigValue);

                if (needSetCompensationDate && !vacationRequest.ShowVacationTime && vacationRequest.CombinedVacationsRequestDetails.Count > 1)
                {
                    if (repository.CheckAnyVacationTypeIsFourth(vacationRequest.CombinedVacationsRequestDetails.Select(p => p.VacationTypeId).ToList()))
                    {
                        return Json(new
                        {
                            result = false,
                            message = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgCantAddMoreThanOneVacationhaveCompensationDate
                        });
                    }

                }
            }

            // Every employee is validated before anything is written. EmployeeId is overwritten on
            // each pass, so the validators see one employee at a time. The first failure returns
            // its message followed by the employee-code label and the code in parentheses, so the
            // user knows which employee failed.
            foreach (var emp in empCodes)
            {
                vacationRequest.EmployeeId = emp;

                result = PreSaveVacationRequestValidations(vacationRequest, ref message, isadd);
                if (!result)
                {
                    return Json(new
                    {
                        result = false,
                        message = message + "(" + Models.WorkFlow.Resources.WFCommonRes.EmployeeCodeLabel + ":" + emp.ToString() + ")"
                    });
                }
            }

            // On edit with data auditing enabled, the unit's current rows are read before any
            // change, so LogDataSave can compare old and new rows after the commit.
            if (!isadd && AppSettings.AuditingDataEnabled)
            {
                // getting original entities for logging
                oldEntities = repository.GetVacationsByUnitNumber(vacationRequest.UnitNumber);
            }

            List<long> vacationRequestIdz = new List<long>();

            // Client users are loaded through a repository fixed to English. The email template
            // uses them to build a signature link for the first recipient.
            BLL.Common.SecurityUserRepository repo = new BLL.Common.SecurityUserRepository(ConnectionString, Languages.English);
            List<SecurityUserModel> clientUserLst = repo.GetClientUser(CommonHelper.AppConnectionString);

            // All writes for all employees share one ReadCommitted transaction with the maximum
            // timeout. Async flow is enabled so the ambient transaction follows any awaited work.
            // Every early return inside the using block disposes the scope without Complete, which
            // rolls back everything written so far, including the rows of earlier employees.
            using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required,
                new TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted, Timeout = TransactionManager.MaximumTimeout },
                TransactionScopeAsyncFlowOption.Enabled))
            {
                try
                {
                    foreach (var item in empCodes)
                    {
                        vacationRequest.EmployeeId = item;

                        // On add, each employee gets a fresh unit number from GetMaxUnitNumber
                        // inside the transaction. On edit, the posted unit number is kept.
                        if (isadd)
                            vacationRequest.UnitNumber = repository.GetMaxUnitNumber();

                        // Splitting applies only to a single-employee request when multiple
                        // requests are allowed. SplitVacation returns the same model with its
                        // details replaced by typed day runs; a failure returns its message and
                        // rolls back.
                        if (AllowMultipleRequestForEmpFinished && !filledWithEmployee)
                        {
                            bool isSuccess = true;
                            CombinedVacationsRequestModel model = SplitVacation(vacationRequest, ref isSuccess, ref message);
                            if (!isSuccess)
                            {
                                return Json(new
                                {
                                    result = false,
                                    message = message
                                });
                            }

                            vacationRequest = model;
                        }
                        // The English and Arabic type-name lists are reset for each employee and
                        // then filled with one entry per saved detail.
                        vacationRequest.VacationTypeNameList = new List<string>();
                        vacationRequest.VacationTypeNameArList = new List<string>();

                        foreach (CombinedVacationsRequestDetailModel item2 in vacationRequest.CombinedVacationsRequestDetails)
                        {
                            // Each detail is copied onto the header and saved as its own row. This
                            // means the header's dates, type, days and ids always describe the
                            // detail being saved at that moment.
                            VacationTypeModel vacationType = vacRepository.GetById(item2.VacationTypeId);
                            PrepareVacationModelForSave(vacationRequest, employeeTrackRepo, vacationType, item2);

                            // For an employee list, the employee and track are set for each
                            // detail. A single-vacation-type track can replace the default one;
                            // see PrepareVacationFromEmpLst.
                            if (filledWithEmployee)
                                PrepareVacationFromEmpLst(vacationRequest, employeeTrackRepo, OtherEmployeeRepo, item);

                            // TrackCode 0 means no track was found for the employee. The save
                            // stops and rolls back, and the message names the employee code.
                            if (vacationRequest.TrackCode == 0) // if there is no track for employee
                            {
                                return Json(new
                                {
                                    result = false,
                                    message = String.Format(Models.WorkFlow.Resources.WFCommonRes.MsgEmployeeDontHavetrack, item)
                                });
                            }
                            // SaveVacationRequest adds a row, or edits it when the detail already
                            // carries an id. The row id written back to the header is collected in
                            // vacationRequestIdz.
                            result = SaveVacationRequest(vacationRequest, ref message, isadd, vacationRequestIdz);
                            if (!result)
                            {
                                return Json(new { result = false, message = message + "(" + Models.WorkFlow.Resources.WFCommonRes.EmployeeCodeLabel + ":" + item.ToString() + ")" });
                            }
                            // vacationRequestIdz keeps every id saved in this call, across all
                            // details and all employees. DeleteVacationAndSigNotFound receives
                            // this list on edit.
                            vacationRequestIdz.Add(vacationRequest.VacationRequestId.GetValueOrDefault());

                            vacationRequest.VacationTypeNameList.Add(vacationType.Name);
                            vacationRequest.VacationTypeNameArList.Add(vacationType.Arabic_Name);
                        }

                        // Saves from the signature screen stop after writing rows. Otherwise, on
                        // edit, rows of the unit that are missing from the saved id list are
                        // deleted first, and the returned flag is passed on to the signature step.
                        if (result && !vacationRequest.DisplayFromSig)
                        {
                            bool signatureNotFound = false;
                            List<Models.Personal.EmployeeModel> toMailingList = new List<Models.Personal.EmployeeModel>();

                            if (!isadd)
                                signatureNotFound = repository.DeleteVacationAndSigNotFound(vacationRequest.UnitNumber, vacationRequestIdz);

                            // When replacement approval is configured and a replacement was
                            // chosen, the replacement's approval step is created; otherwise the
                            // normal signature chain is created. Both calls fill the recipient
                            // list and user ids by ref and can fail with a message.
                            if (replacementNeedApprove && vacationRequest.ReplacementEmployeeCode.HasValue)
                                result = signatureRepository.SaveReplacementEmployee(vacationRequest, isadd, signatureNotFound, ref message, ref toMailingList, ref userIdz);
                            else
                                result = signatureRepository.SaveRequestSignatures(vacationRequest, isadd, signatureNotFound, ref message, ref toMailingList, ref userIdz);

                            // A per-employee record is kept with unit number, track, recipients
                            // and user ids. The header model is reused for the next employee, and
                            // the record is the only copy the post-commit email, push and audit
                            // steps can read.
                            toMailingListEmployee.Add(PrepareSendEmailModel(vacationRequest, userIdz, toMailingList));

                            vacationList.Add(vacationRequest);
                        }

                        if (!result)
                        {
                            return Json(new { result = false, message = message + "(" + Models.WorkFlow.Resources.WFCommonRes.EmployeeCodeLabel + ":" + item.ToString() + ")" });
                        }
                    }

                    // The transaction is completed only after every employee succeeded. A failure
                    // for any employee rolls back the whole batch.
                    trans.Complete();
                }
                catch (Exception ex)
                {
                    // Any exception inside the transaction is logged with all inner messages and
                    // reported as a general error. The scope is disposed without Complete, so
                    // nothing is kept.
                    Logging.WriteLog(ex.GetAllMessages(), BLL.Base.LogInterface.LogCategory.Exception);
                    return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
                }
            }

            bool attachmentnNotExist = false;

            // Work here runs only after commit. The header model now holds the values of the last
            // employee processed; the loop below restores each employee's values from the saved
            // records.
            if (result && !vacationRequest.DisplayFromSig)
            {
                List<Attachment> attachments = new List<Attachment>();
                try
                {
                    // The PDF attachment is generated once, for the unit number currently on the
                    // header, and shared by every employee's email. If the report fails, the save
                    // still succeeds and only the final message changes.
                    if (needAttachment)
                        attachments.Add(GetVacationRequestAttachment(vacationRequest.UnitNumber));
                }
                catch (Exception)
                {
                    attachmentnNotExist = true;
                }

                int employeeSent = 0;

                foreach (var employeeCode in empCodes)
                {
                    // Each employee's unit number, track and recipients are restored from the
                    // record saved inside the transaction before files and emails are handled.
                    EmployeeSendEmailModel mailingListEmployee = toMailingListEmployee.FirstOrDefault(x => x.EmployeeCode == employeeCode);

                    var mailList = mailingListEmployee.ToMailingList;

                    vacationRequest.UnitNumber = mailingListEmployee.RequestId;
                    vacationRequest.TrackCode = mailingListEmployee.TrackCode;
                    vacationRequest.EmployeeId = employeeCode;

                    employeeSent++;

                    // copyFile is false only for the last employee in the list. For example, three
                    // employees give true, true, false, and a single employee gives false.
                    bool copyFile = employeeSent == empCodes.Count ? false : true;

                    // The uploaded files are stored under each employee's unit number. A storage
                    // failure returns the FileNotSaved message.
                    bool isFileSaved = SaveListAttachment(vacationRequest, copyFile);

                    if (!isFileSaved)
                        return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.FileNotSaved });

                    // Email is sent only when the request type enables notifications. The template
                    // is built for each employee with that employee's recipients and signature
                    // link.
                    if (requestTypeModel.SendEmailNotification)
                    {
                        EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(vacationRequest, EmailTemplateCodes.CombinedVacationsRequest, mailList, clientUserLst);
                        SendRequestNotification(requestTypeModel, RequestTypeEnum, vacationRequest.TrackCode, mailList, null, attachments, emailTemplate, (long)vacationRequest.UnitNumber, null);
                    }
                }

                // The success message states whether the PDF attachment could be produced.
                if (attachmentnNotExist)
                    message = Models.WorkFlow.Resources.CombinedVacationsRequestRes.SaveSuccessWithAttachementNotExist;
                else
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;
            }

            // A save from the signature screen sends no email, so it gets the plain success
            // message instead of the one that mentions sending.
            if (vacationRequest.DisplayFromSig)
                message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

            // One background audit job starts per saved unit. Every job receives the same old rows
            // captured before the edit, or null on add.
            if (AppSettings.AuditingDataEnabled)
                toMailingListEmployee.ForEach(x => LogDataSave(x.RequestId, oldEntities));

            // The single & is a non-short-circuit boolean AND; with two bools it gives the same
            // result as &&. Only new requests notify the workflow hub.
            if (result & isadd)
                StartWorkFlowHub(RequestTypeEnum);


            // Mobile push notifications go out only for new requests of a request type flagged for
            // mobile, one per employee.
            if (result & isadd && requestTypeModel.IsMobile)
                SendFirebaseNotification(vacationRequest, toMailingListEmployee, empCodes);


            return Json(new { result, message });
        }
        private EmployeeSendEmailModel PrepareSendEmailModel(CombinedVacationsRequestModel vacationRequest, List<int> userIdz, List<Models.Personal.EmployeeModel> toMailingList)
        {
            // Copies the per-employee values out of the reused header model. The user id list is
            // stored by reference, not copied.
            EmployeeSendEmailModel employeeSendEmailModel = new EmployeeSendEmailModel();
            employeeSendEmailModel.EmployeeCode = vacationRequest.EmployeeId;
            employeeSendEmailModel.ToMailingList = toMailingList;
            employeeSendEmailModel.RequestId = (long)vacationRequest.UnitNumber;
            employeeSendEmailModel.TrackCode = vacationRequest.TrackCode;
            employeeSendEmailModel.UserIdz = userIdz;
            return employeeSendEmailModel;
        }
        private static void PrepareVacationFromEmpLst(CombinedVacationsRequestModel vacationRequest
                                                      , BLL.WorkFlow.EmployeeTrackRepository employeeTrackRepo,
                                                      BLL.WorkFlow.OtherEmployeeTrackRepository otherEmployeeRepo
                                                      , int employeeCode)
        {
            // The default track comes from the employee's track for this request type; TrackCode
            // is 0 when the track id is null.
            vacationRequest.EmployeeId = employeeCode;
            EmployeeTrackModel emplTrackModel = employeeTrackRepo.GetEmployeeTrack(employeeCode, RequestTypeInt);
            vacationRequest.TrackCode = emplTrackModel.TrackId.GetValueOrDefault();
            vacationRequest.TrackName = emplTrackModel.TrackName;
            ConfigParameterModel configOthertrack = CommonHelper.GetConfigParameter("WFWorkByVacationTracks");
            // With vacation-type tracks enabled and exactly one detail, a track defined for that
            // vacation type replaces the default. A non-null TrackName marks that such a track was
            // found. The validation step rejects these types when the request has more than one
            // detail.
            if (Convert.ToBoolean(configOthertrack.ConfigValue) && vacationRequest.CombinedVacationsRequestDetails.Count == 1)
            {
                OtherEmployeeTrackModel otherEmpTrackModel = otherEmployeeRepo.GetVacationEmployeeTrack
                        (
                                vacationRequest.EmployeeId,
                                RequestTypeInt
                                , vacationRequest.CombinedVacationsRequestDetails[0].VacationTypeId
                        );
                if (otherEmpTrackModel.TrackName != null)
                {
                    vacationRequest.TrackCode = otherEmpTrackModel.TrackId.GetValueOrDefault();
                    vacationRequest.TrackName = otherEmpTrackModel.TrackName;
                }
            }
        }

        private static void PrepareVacationModelForSave(CombinedVacationsRequestModel vacationRequest, BLL.WorkFlow.EmployeeTrackRepository employeeTrackRepo, VacationTypeModel vacationType, CombinedVacationsRequestDetailModel item)
        {
            // Copies one detail onto the header before saving. Dates are cut to midnight, and a
            // mission place code of 0 is stored as null.
            vacationRequest.VacationTypeId = item.VacationTypeId;
            vacationRequest.FromDate = item.FromDate.Date;
            vacationRequest.ToDate = item.ToDate.Date;
            vacationRequest.FromDateHijri = item.FromDateHijri;
            vacationRequest.ToDateHijri = item.ToDateHijri;
            vacationRequest.DaysCount = item.DaysCount;
            vacationRequest.VacationRequestId = item.VacationRequestId;
            vacationRequest.MissionPlaceCode = item.MissionPlaceCode == 0 ? null : item.MissionPlaceCode;
            vacationRequest.Period = item.Period;
            vacationRequest.PYear = item.PYear;
            // In time mode the full date-times are kept, and their time of day is also split into
            // TimeFrom and TimeTo. For example, a From value at 08:30 gives TimeFrom 08:30:00.
            if (vacationRequest.ShowVacationTime)
            {
                vacationRequest.FromDate = item.FromDate;
                vacationRequest.ToDate = item.ToDate;
                vacationRequest.TimeFrom = new TimeSpan(0, item.FromDate.Hour, item.FromDate.Minute, item.FromDate.Second, item.FromDate.Millisecond);
                vacationRequest.TimeTo = new TimeSpan(0, item.ToDate.Hour, item.ToDate.Minute, item.ToDate.Second, item.ToDate.Millisecond);
            }
            // With a disclaimer, the employee's track for the disclaimer request type is attached
            // with department approval 0. Without one, both fields are null, so an edit that
            // removes the disclaimer also clears them.
            if (vacationRequest.IsHaveDisclaimer)
            {
                EmployeeTrackModel emplTrackModel = employeeTrackRepo.GetEmployeeTrack(vacationRequest.EmployeeId, (int)RequestType.DisclaimerRequest);
                vacationRequest.DisclaimerTrackCode = emplTrackModel.TrackId.GetValueOrDefault();
                vacationRequest.DisclaimerDepartmentApproval = 0;
            }
            else
            {
                vacationRequest.DisclaimerTrackCode = null;
                vacationRequest.DisclaimerDepartmentApproval = null;
            }

            // EffectDaysCount equals DaysCount unless the vacation type has FixedNumberOfDays, in
            // which case it is the product. For example, 3 days with a fixed number of 2 gives 6.
            vacationRequest.EffectDaysCount = vacationRequest.DaysCount;
            if (vacationType.FixedNumberOfDays != null)
                vacationRequest.EffectDaysCount = vacationRequest.DaysCount * vacationType.FixedNumberOfDays;
        }


        private bool SaveAttachment(CombinedVacationsRequestModel model, bool copyFile)
        {
            // The single header file is saved under the module folder, the request type as three
            // digits and the unit number as seven digits. For example, unit 42 becomes "0000042".
            if (!String.IsNullOrEmpty(model.FileName))
            {
                string extension;
                string filePath = GetWorkFlowPathAttachment(model.FileName, model.UnitNumber, (RequestType)RequestTypeInt, out extension);
                return SaveRequestFile(CommonHelper.WorkFlowModuel, RequestTypeInt.ToString("000"), model.UnitNumber.ToString("0000000"), model.FileName, extension, filePath, copyFile, true);
            }
            else
                return String.IsNullOrEmpty(model.FileName);
        }


        private bool SaveListAttachment(CombinedVacationsRequestModel model, bool copyFile)
        {
            try
            {
                // Saves every uploaded file for the unit. Any exception is turned into false, so
                // the caller can report FileNotSaved instead of failing the request.
                SaveRequestsAttachments(model.RequestsFiles, model.UnitNumber, (RequestType)RequestTypeInt, copyFile);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        private void LogDataSave(double unitNumber, List<CombinedVacationsRequestModel> oldEntities)
        {
            // The request, user code and connection strings are captured on the request thread.
            // The background thread then works only from these captured values and its own
            // repositories.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var conStr = ConnectionString;
            var logginConStr = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                var repository = new BLL.WorkFlow.CombinedVacationsRequestRepository(conStr, CurrentLanguage);
                var signatureRepository = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(conStr, CurrentLanguage);

                // The rows and signatures of the unit are read again after the commit. The log
                // therefore records what was actually stored, not the posted model.
                var newEntities = repository.GetVacationsByUnitNumber(unitNumber);
                var newSignatures = signatureRepository.GetAll(unitNumber);

                List<LoggingModel> loggingList = new List<LoggingModel>();

                // With no old rows (an add), every row and every signature is logged as an
                // insertion. The remarks take the employee of the first row, so the unit must have
                // at least one row.
                if (oldEntities == null)
                {
                    var empCode = newEntities[0].EmployeeId;
                    string remarks = string.Format("Inserting Vacation request for Employee {0}", empCode);
                    string remarksAr = string.Format("إضافة طلب أجازة للموظف {0}", empCode);

                    foreach (var item in newEntities)
                    {
                        loggingList.Add(new LoggingModel()
                        {
                            NewEntity = item,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insertion
                        });
                    }

                    foreach (var item in newSignatures)
                    {
                        loggingList.Add(new LoggingModel()
                        {
                            NewEntity = item,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Insertion
                        });
                    }
                }
                else
                {
                    var empCode = newEntities[0].EmployeeId;
                    string remarks = string.Format("Updating Vacation request for Employee {0}", empCode);
                    string remarksAr = string.Format("تعديل طلب الأجازة للموظف {0}", empCode);

                    // On edit, the ids of the old and new rows are combined and each id is paired
                    // with its old and new row. For example, old {1, 2} and new {2, 3} give 1 as a
                    // deletion, 2 as an update and 3 as an insertion.
                    List<long?> vacationRequestIds = oldEntities.Select(i => i.VacationRequestId).ToList();

                    foreach (var item in newEntities)
                    {
                        if (vacationRequestIds.All(a => a != item.VacationRequestId))
                        {
                            vacationRequestIds.Add(item.VacationRequestId);
                        }
                    }
                    foreach (var vacationRequestId in vacationRequestIds)
                    {
                        var oldEntity = oldEntities.SingleOrDefault(i => i.VacationRequestId == vacationRequestId);
                        var newEntity = newEntities.SingleOrDefault(i => i.VacationRequestId == vacationRequestId);

                        AuditTypes auditType;
                        if (oldEntity == null && newEntity != null)
                        { // inserted new record
                            auditType = AuditTypes.Insertion;
                        }
                        else if (oldEntity != null && newEntity == null)
                        { // Deleted
                            auditType = AuditTypes.Deletion;
                        }
                        else
                        { // Normal editing
                            auditType = AuditTypes.Update;
                        }

                        loggingList.Add(new LoggingModel()
                        {
                            OldEntity = oldEntity,
                            NewEntity = newEntity,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = auditType
                        });
                    }
                }

                // Non generic
                LogAsync(request, userCode, SystemMenus.MyRequests, loggingList, conStr, logginConStr, null);
            });

            // A background thread does not keep the process alive when it shuts down. The logging
            // is fire-and-forget, and the action does not wait for it.
            thread.IsBackground = true;
            thread.Start();
        }

        private void LogDataSaveGeneration(double unitNumber)
        {
            // Logs a unit as a fresh insertion. The acting user is the security user linked to the
            // request's employee, not the current user, and the log date comes from the first
            // row's AddDate.
            var request = HttpContext.Request;
            var conStr = ConnectionString;
            var logginConStr = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                var repository = new BLL.WorkFlow.CombinedVacationsRequestRepository(conStr, CurrentLanguage);
                var employeeRepository = new BLL.Common.SecurityUserRepository(conStr, CurrentLanguage);
                var newEntities = repository.GetVacationsByUnitNumber(unitNumber);

                List<LoggingModel> loggingList = new List<LoggingModel>();

                var empCode = newEntities[0].EmployeeId;
                // A missing user link gives a null user code, which is written to the log as 0.
                var userCode = employeeRepository.GetUserCodeByEmployeeCode(empCode);
                string remarks = string.Format("Inserting Vacation request for Employee {0}", empCode);
                string remarksAr = string.Format("إضافة طلب أجازة للموظف {0}", empCode);

                foreach (var item in newEntities)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        NewEntity = item,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Insertion
                    });
                }

                BLL.WorkFlow.CombinedVacationsRequestSignatureRepository signatureRepository = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(conStr, CurrentLanguage);
                var newSignatures = signatureRepository.GetAll(unitNumber);

                foreach (var item in newSignatures)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        NewEntity = item,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Insertion
                    });
                }

                // Non generic
                LogAsync(request, userCode.GetValueOrDefault(), SystemMenus.MyRequests, loggingList, conStr, logginConStr, newEntities[0].AddDate);
            });

            thread.IsBackground = true;
            thread.Start();
        }

        private bool PreSaveVacationRequestValidations(CombinedVacationsRequestModel vacationRequest, ref string errorMessage, bool isadd)
        {
            // Checks every detail in order and stops at the first failure with errorMessage set.
            // Each detail is copied onto the header first, because most checks read the header's
            // dates, type and days. Any exception is logged and reported as a general error.
            try
            {

                ConfigParameterModel configOthertrack = CommonHelper.GetConfigParameter("WFWorkByVacationTracks");
                bool isCheckCalculationWays = Convert.ToBoolean(CommonHelper.GetConfigParameter("VacCheckCalculationWays").ConfigValue);
                // The calculation-ways check further down runs only when VacCheckCalculationWays
                // is on, the detail's collect code is 1 and this VacBalanceCalcPeriod value equals
                // 10.
                int calculationPeriod = Convert.ToInt32(CommonHelper.GetConfigParameter("VacBalanceCalcPeriod").ConfigValue);
                bool replacementEmployeeHaveRequest = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFReplacementApprove").ConfigValue);
                bool isAllowOverlappingVacation = Convert.ToBoolean(CommonHelper.GetConfigParameter("VacOverlappingVacation").ConfigValue);

                BLL.WorkFlow.OtherEmployeeTrackRepository OtherEmployeeRepo = new BLL.WorkFlow.OtherEmployeeTrackRepository(ConnectionString, CurrentLanguage);
                BLL.WorkFlow.CombinedVacationsRequestRepository repository = new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
                BLL.Common.VacationTypeRepository vacTypeRepository = new BLL.Common.VacationTypeRepository(ConnectionString, CurrentLanguage);
                BLL.WorkFlow.LookupRepository lookUpRepo = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
                BLL.WorkFlow.VacationDueRepository vacDueRepository = new BLL.WorkFlow.VacationDueRepository(ConnectionString, CurrentLanguage);

                foreach (CombinedVacationsRequestDetailModel item in vacationRequest.CombinedVacationsRequestDetails)
                {
                    // Copies this detail onto the header. From here on, header-based checks see
                    // only this detail.
                    PreparevacationRequest(vacationRequest, item);

                    // Other employee track
                    if (Convert.ToBoolean(configOthertrack.ConfigValue) && vacationRequest.CombinedVacationsRequestDetails.Count > 1)
                    {
                        // With vacation-type tracks enabled and several details, a detail whose
                        // vacation type has its own track is rejected with the vacation name. A
                        // request with a single detail is not rejected here, and
                        // PrepareVacationFromEmpLst routes it to that track.
                        OtherEmployeeTrackModel otherEmpTrackModel = OtherEmployeeRepo.GetVacationEmployeeTrack(vacationRequest.EmployeeId, RequestTypeInt, item.VacationTypeId);
                        if (otherEmpTrackModel.TrackName != null)
                        {
                            errorMessage = Models.Base.Resources.ValidationMessageRes.VactionNotValid + "(" + otherEmpTrackModel.VacationName + ")";
                            return false;
                        }
                    }

                    // check if the employee has any conflicting requests
                    bool isFound = repository.CheckEmpHaveConflictRequestInDate(item.FromDate, item.ToDate, vacationRequest.EmployeeId, ref errorMessage);
                    // The conflict check compares the detail's dates with the employee's other
                    // requests. It fills errorMessage by ref itself.
                    if (isFound)
                        return false;

                    // validate submitting request before or after vacation request date
                    if (isadd && !CheckAuthorization((int)ActionAuthorization.CreateRequestOutOfAcceptableRequestDate))
                    {
                        // Only new requests from users without the out-of-range privilege have
                        // their submission date checked against the vacation dates.
                        var validSubmit = repository.ValidateSubmitRequestBeforeAfterRequestDate(item, ref errorMessage);
                        if (!validSubmit)
                            return false;
                    }

                    // The vacation type drives the required, minimum and maximum field checks and,
                    // further down, the fingerprint rule.
                    VacationTypeModel vacationType = vacTypeRepository.GetById(item.VacationTypeId);


                    // validate required and max and min fields
                    if (!repository.VacationTypeValidation(vacationType, item, vacationRequest, ref errorMessage))
                        return false;


                    // Check Max Days Per Month Validation
                    if (!CheckMaxDaysPerMonthValidation(vacationRequest, repository, vacTypeRepository, ref errorMessage))
                        return false;

                    // The collect code of the vacation type is used by the balance,
                    // compensation-date and calculation-ways checks below.
                    byte vacationCollectCode = lookUpRepo.GetVacationCollectCode(item.VacationTypeId);

                    // Check Balance Validation
                    bool balanceValid = repository.BalanceValidation(item, vacationRequest, vacationCollectCode, vacDueRepository, ref errorMessage);
                    // BalanceValidation receives the detail, the header with the balances loaded
                    // earlier, the collect code and the balance repository, and sets errorMessage
                    // when the balance is not enough.
                    if (!balanceValid)
                        return false;


                    // validate compensation date is not less than request from date, compensation date can't be before from date
                    bool isCompensationDate = repository.CheckCompensationDateValidation(item, vacationRequest, vacationCollectCode, ref errorMessage);
                    if (!isCompensationDate)
                        return false;

                    // Check calculation ways
                    if (isCheckCalculationWays && vacationCollectCode == 1 && calculationPeriod == 10)
                        if (!VacationCalculationWaysforFirstMonthsAfterHiring(vacationRequest, vacDueRepository, vacationCollectCode, ref errorMessage))
                            return false;

                    // Replacement employee validations
                    if (replacementEmployeeHaveRequest && vacationRequest.ReplacementEmployeeCode.HasValue)
                        if (!ReplacementEmployeeValid(vacationRequest, repository, ref errorMessage))
                            return false;

                    // Overlapping vacation
                    if (!isAllowOverlappingVacation)
                        if (!CheckOverlappingVacationValidation(vacationRequest, repository, ref errorMessage))
                            return false;

                    // check Duplicate Leave Transaction validation
                    if (repository.CheckDuplicateLeaveTransaction(vacationRequest))
                    {
                        // An employee who already has an overlapping leave transaction cannot get
                        // this request.
                        errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgEmployeeHaveOverlappedLeaveTransaction;
                        return false;
                    }

                    // Can't add many vacations in vacation request has time
                    if (vacationRequest.ShowVacationTime && vacationRequest.CombinedVacationsRequestDetails != null
                        && vacationRequest.CombinedVacationsRequestDetails.Count > 1)
                    {
                        // In time mode with more than one detail, the details must not span
                        // different months.
                        if (repository.CheckDifferentMonth(vacationRequest))
                        {
                            errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgCanNotAddMultyVacationTypeWithDifferentMonths;
                            return false;
                        }
                    }

                    //check if page of cant add if employee have fingerprint
                    if (vacationType.CantAddRequestForEmpHaveFingerPrint)
                    {
                        string acTimeIn;
                        string acTimeOut;
                        EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                        int startPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

                        // For types that forbid requests on days with attendance, every day from
                        // FromDate to ToDate inclusive is checked. For example, a three-day range
                        // means three lookups. Any recorded time-in or time-out fails the check.
                        for (var day = item.FromDate; day <= item.ToDate; day = day.AddDays(1))
                        {
                            var minDto = employeeRepository.GetEmployeeWorkMinutes(vacationRequest.EmployeeId, day, startPeriodTransaction);

                            acTimeIn = minDto.AcTimeIn;
                            acTimeOut = minDto.AcTimeOut;

                            if (!string.IsNullOrEmpty(acTimeIn) || !string.IsNullOrEmpty(acTimeOut))
                            {
                                errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.CantAddRequestForEmpHaveFingerPrint;
                                return false;
                            }
                        }


                    }
                }
                // Reaching this point means every detail passed every check. The header is left
                // holding the last detail's values.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged in full and reported to the caller as a general error,
                // never thrown.
                Logging.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Vacation Request Error");
                errorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError;
                return false;
            }
        }

        private void PreparevacationRequest(CombinedVacationsRequestModel vacationRequest, CombinedVacationsRequestDetailModel item)
        {
            // Copies the same detail fields as PrepareVacationModelForSave. Dates are always cut
            // to the day, even in time mode, and no time, disclaimer or effect-day fields are set,
            // so validation works on whole days only.
            vacationRequest.VacationTypeId = item.VacationTypeId;
            vacationRequest.FromDate = item.FromDate.Date;
            vacationRequest.ToDate = item.ToDate.Date;
            vacationRequest.FromDateHijri = item.FromDateHijri;
            vacationRequest.ToDateHijri = item.ToDateHijri;
            vacationRequest.DaysCount = item.DaysCount;
            vacationRequest.VacationRequestId = item.VacationRequestId;
            vacationRequest.MissionPlaceCode = item.MissionPlaceCode == 0 ? null : item.MissionPlaceCode;
            vacationRequest.Period = item.Period;
            vacationRequest.PYear = item.PYear;
        }


        private bool CheckMaxDaysPerMonthValidation(CombinedVacationsRequestModel vacationRequest, BLL.WorkFlow.CombinedVacationsRequestRepository repository, BLL.Common.VacationTypeRepository vacTypeRepository, ref string errorMessage)
        {
            // Applies only to vacation types with a maximum number of days per month. The start
            // day of the transaction period comes from the WFStartPeriodTransaction config.
            int startPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

            int? maxDaysPerMonth = vacTypeRepository.GetMaxDaysPerMonth(vacationRequest.VacationTypeId);
            if (maxDaysPerMonth != null)
            {
                int totalDays;
                DateTime fromDate;
                DateTime toDate;
                DateTime fromDateresult;
                // GetFromToDateByPeriod returns the start of the period containing the header's
                // FromDate and passes the end back through the out parameter. The vacation must
                // lie entirely inside that period, or the message shows both bounds in yyyy-MM-dd
                // format.
                fromDateresult = BLL.Base.CommonFunctions.GetFromToDateByPeriod(vacationRequest.FromDate.GetValueOrDefault(), startPeriodTransaction, out fromDate);
                if (!(vacationRequest.FromDate >= fromDateresult && vacationRequest.ToDate <= fromDate))
                {
                    errorMessage = string.Format(Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgDateMustBeBetweenDate, fromDateresult.ToString("yyyy-MM-dd"), fromDate.ToString("yyyy-MM-dd"));
                    return false;
                }

                totalDays = repository.GetTotalVacationRequestCountDate(vacationRequest, fromDateresult, fromDate);

                // The days already requested in the period are added to this vacation's inclusive
                // day count, where the same From and To day counts as 1. For example, a maximum of
                // 5, 3 existing days and a three-day request gives 6, which is rejected.
                int currentDay = (vacationRequest.ToDate.Value - vacationRequest.FromDate.Value).Days + 1;
                totalDays += currentDay;

                if (totalDays > maxDaysPerMonth)
                {
                    errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgMaxDaysPerMonthValidation;
                    return false;
                }
            }

            return true;
        }

        private bool CheckOverlappingVacationValidation(CombinedVacationsRequestModel vacationRequest, BLL.WorkFlow.CombinedVacationsRequestRepository repository, ref string errorMessage)
        {
            // With several details, the details are first checked for overlaps with each other,
            // and then the header's current dates are checked against stored requests.
            if (vacationRequest.CombinedVacationsRequestDetails.Count() > 1)
            {
                var checkDuplicateVacationList = repository.CheckDuplicateVacationListRequest(vacationRequest, vacationRequest.CombinedVacationsRequestDetails);
                if (checkDuplicateVacationList)
                {
                    errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgCantOverlappingVacation;
                    return false;
                }

            }

            bool found = repository.CheckDuplicateVacationRequest(vacationRequest);
            if (found)
            {
                errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgEmployeeHaveOverlappedRequests;
                return false;
            }
            return true;
        }

        private bool VacationCalculationWaysforFirstMonthsAfterHiring(CombinedVacationsRequestModel vacationRequest, BLL.WorkFlow.VacationDueRepository vacDueRepository, byte vacationCollectCode, ref string errorMessage)
        {
            // Checks that the employee has balance in the month of FromDate for the given collect
            // code; a null FromDate is read as DateTime's default.
            bool monthHaveBalance = vacDueRepository.CheckVacationMonthHaveBalance(vacationRequest.EmployeeId, vacationRequest.FromDate.GetValueOrDefault(), vacationCollectCode);

            if (!monthHaveBalance)
            {
                errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgEmployeeNotHaveVacationBalanceInThisMonth;
                return false;
            }
            return true;
        }

        private bool ReplacementEmployeeValid(CombinedVacationsRequestModel vacationRequest, BLL.WorkFlow.CombinedVacationsRequestRepository repository, ref string errorMessage)
        {
            // The replacement employee must have neither an overlapping request nor an overlapping
            // vacation. Each case has its own message.
            bool found = repository.CheckDuplicateReplacementRequest(vacationRequest);
            if (found)
            {
                errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.ReplacementHaveRequest;
                return false;
            }

            found = repository.CheckDuplicateReplacementVacation(vacationRequest);
            if (found)
            {
                errorMessage = Models.WorkFlow.Resources.CombinedVacationsRequestRes.ReplacementHaveVacation;
                return false;
            }
            return true;
        }

        private bool SaveVacationRequest(CombinedVacationsRequestModel vacationRequest, ref string errorMessage, bool isadd, List<long> vacationRequestIdz)
        {
            try
            {
                BLL.WorkFlow.CombinedVacationsRequestRepository repository = new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
                // A detail without an id (0), or any detail during an add, becomes a new row.
                // Clearing the id before Add ensures the header carries no id from a previous
                // detail, and the id returned by Add is written back. Otherwise the row is edited
                // in place.
                if (vacationRequest.VacationRequestId == 0 || isadd)
                {
                    vacationRequest.VacationRequestId = null;
                    vacationRequest.VacationRequestId = repository.Add(vacationRequest, vacationRequestIdz, isadd);
                }
                else
                {
                    repository.Edit(vacationRequest);
                }

                // OperationResult of 0 or less from the repository means nothing was written,
                // which the caller treats as a failure.
                if (repository.OperationResult <= 0)
                {
                    errorMessage = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logging.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Vacation Request Error");
                errorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError;
                return false;
            }
        }

        private Models.Common.EmailTemplateModel GetEmailTemplateForRequest
            (CombinedVacationsRequestModel vacationRequest, EmailTemplateCodes emailTemplateCode, List<Models.Personal.EmployeeModel> lstMailAddresses, List<SecurityUserModel> clientUserLst)
        {
            string signatureLink = string.Empty;

            // With client users, the signature link is built for the first recipient's user id, so
            // the recipient list must not be empty. Without them, a general link for the unit is
            // used.
            if (clientUserLst != null)
                signatureLink = GetSignatureLink(RequestTypeInt, vacationRequest.UnitNumber, lstMailAddresses[0].UserId.GetValueOrDefault(), clientUserLst);
            else
                signatureLink = GetSignatureLink(RequestTypeInt, vacationRequest.UnitNumber);

            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            Models.Personal.EmployeeModel emplModel = employeeRepository.GetEmpInfoForEmailTemplate(vacationRequest.EmployeeId);
            Models.Personal.EmployeeModel currentEmplModel = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            BLL.Common.EmailTemplateRepository templateRepo =
                new BLL.Common.EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // The template is picked by template code and by the employee's level, with a null
            // level read as 0.
            EmailTemplateModel emailTemplate = templateRepo.GetEmailTemplate((int)emailTemplateCode, emplModel.LevelCode.GetValueOrDefault(), null);

            // The Razor fields are built once and used for both the HTML body and the plain
            // message template. The message template has its HTML stripped after parsing and is
            // skipped when empty.
            CombinedVacationsRequestFields vacationRequestFields = GetTemplateFields
                (signatureLink, vacationRequest, lstMailAddresses, currentEmplModel, emplModel);

            // Replace Fields.
            emailTemplate.Body = emailTemplate.Body.RazorParse(vacationRequestFields);

            if (!String.IsNullOrEmpty(emailTemplate.MessageTemplate))
            {
                emailTemplate.MessageTemplate = emailTemplate.MessageTemplate.RazorParse(vacationRequestFields);
                emailTemplate.MessageTemplate = emailTemplate.MessageTemplate.HTMLStripper();
            }

            // With an append code, the subject gets a space and the chosen value. For example,
            // EmployeeNameEn appends the employee's English name. Any code not handled here still
            // appends the space with an empty value.
            if (emailTemplate.SubjectAppendCode != null)
            {
                string value = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        value = emplModel.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        value = emplModel.English_Name;
                        break;
                    case SubjectAppendItems.VacationTypeNameAr:
                        value = vacationRequestFields.VacationTypeNameAr;
                        break;
                    case SubjectAppendItems.VacationTypeNameEn:
                        value = vacationRequestFields.VacationTypeName;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + value;
            }

            return emailTemplate;
        }

        private static Attachment GetVacationRequestAttachment(double unitNumber)
        {
            // A branch-specific report under the Custom folder, named after the branch database,
            // is preferred. If that file is missing, the default report is used instead.
            var path = "Areas/WorkFlow/Reports/Rpt/Custom/" + ERPWeb.Helper.CommonHelper.SelectedBranch.DatabaseName + "/550.RPT";
            var mapPath = Path.Combine(ERPWeb.Helper.CommonHelper.ApplicationPath, path);

            if (!System.IO.File.Exists(mapPath))
            {
                path = "Areas/WorkFlow/Reports/Rpt/550.RPT";
                mapPath = Path.Combine(ERPWeb.Helper.CommonHelper.ApplicationPath, path);
            }



            // The record selection formula limits the report to this unit. For example, unit 42
            // gives "{WF_VacationRequest.UnitNumber}=42". The company and user formula fields are
            // wrapped in single quotes because Crystal formulas expect string literals.
            var record = "{WF_VacationRequest.UnitNumber}=" + unitNumber;

            FormulaFieldModel formulaFields = new FormulaFieldModel();
            formulaFields.Company = "'" + ERPWeb.Helper.CommonHelper.BranchNameAr + "'";
            formulaFields.UserName = "'" + ERPWeb.Helper.CommonHelper.CurrentUser.UserName + "'";

            ReportDocument reportDocument = ERPWeb.Helper.CrystalReportHelper.ConfigureCrystalReport(mapPath, record, formulaFields);
            Stream stream = reportDocument.ExportToStream(ExportFormatType.PortableDocFormat);
            // The exported PDF stream is rewound so the mail attachment reads from its start. The
            // report document is closed, but the stream stays open and belongs to the Attachment.
            stream.Seek(0, SeekOrigin.Begin);

            reportDocument.Close();
            reportDocument.Dispose();

            string fileName = "VacationRequest.pdf";

            Attachment attachment = new Attachment(stream, fileName, "application/pdf");

            return attachment;
        }

        [HttpPost]
        public ActionResult Delete(Int64 id)
        {
            // Deletion needs its own privilege. The whole unit, with all its detail rows, is
            // removed in one repository call.
            if (!CheckAuthorization((int)WorkFlowPrivileges.VacationRequestDeleting))
            {
                return View(UnAuthorized);
            }

            bool result = false;
            string message;

            try
            {
                List<Models.Personal.EmployeeModel> toMailingList = new List<Models.Personal.EmployeeModel>();
                BLL.WorkFlow.CombinedVacationsRequestRepository repository = new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
                BLL.WorkFlow.CombinedVacationsRequestSignatureRepository signatureRepository = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
                BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
                BLL.WorkFlow.RequestTypeRepository requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);

                // The first signer is looked up before anything is deleted and becomes the only
                // recipient of the deletion email.
                int firstSigUserCode = signatureRepository.GetUserCodeForFirstSign(id);
                Models.Personal.EmployeeModel mailingListEmployee = employeeRepository.GetEmployeeByUserId(firstSigUserCode);

                toMailingList.Add(mailingListEmployee);

                var entity = repository.GetDetailsById(id);

                // Deleting is refused once any signature has approved, or when someone other than
                // the creator tries. Unlike the edit rule, MainType is not checked.
                if (entity.HaveAnyApproval || !(entity.AddBy == CurrentUser.UserCode))
                {
                    return Json(new { result = false, message = Models.WorkFlow.Resources.WFCommonRes.MsgCantDeleteRequestHaveAction });
                }

                List<CombinedVacationsRequestModel> oldEntities = null;
                List<CombinedVacationsRequestSignatureModel> oldSignatures = null;
                // With data auditing enabled, the rows and signatures are captured before the
                // delete so LogDataDelete can record them as removed.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntities = repository.GetVacationsByUnitNumber(id);

                    var repoSignatures = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
                    oldSignatures = repoSignatures.GetAll(id);
                }
                // The transaction completes only when the repository reports rows deleted. The
                // attachment folder is removed inside the scope, but deleting files is not undone
                // if the transaction rolls back.
                using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required))
                {
                    repository.Delete(id);

                    if (repository.OperationResult > 0)
                    {
                        if (entity.RequestsFiles != null && entity.RequestsFiles.Count > 0)
                        {
                            DeleteAttachments(entity);
                        }
                        result = true;
                    }
                    if (result) { trans.Complete(); }
                }
                message = result ? Models.Base.Resources.ValidationMessageRes.DeleteSuccess : Models.Base.Resources.ValidationMessageRes.DeleteFailed;

                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntities, oldSignatures);
                }

                // Send Mail.
                if (result)
                {
                    // The deletion email uses the DeleteRequest template and the entity as it was
                    // loaded before deleting, including its track and unit number.
                    RequestTypeModel requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);
                    var emailTemplate = GetEmailTemplateForDeleteRequest(entity, EmailTemplateCodes.DeleteRequest, toMailingList);
                    SendRequestNotification(requestTypeModel, RequestTypeEnum, entity.TrackCode, toMailingList, null, null, emailTemplate, (long)entity.UnitNumber, null);
                }
            }
            catch (Exception ex)
            {
                result = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                Logging.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Vacation Request Error");
            }

            if (result)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new { result, message });
        }


        private EmailTemplateModel GetEmailTemplateForDeleteRequest(CombinedVacationsRequestModel vacationRequest, EmailTemplateCodes emailTemplateCode, List<Models.Personal.EmployeeModel> lstMailAddresses)
        {
            // Builds the deletion email: the template depends on the code and the employee's
            // level, the body and message template are Razor-parsed, and the subject can get the
            // employee name appended in Arabic or English only.
            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            Models.Personal.EmployeeModel emplModel = employeeRepository.GetEmpInfoForEmailTemplate(vacationRequest.EmployeeId);
            Models.Personal.EmployeeModel currentEmplModel = employeeRepository.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());

            BLL.Common.EmailTemplateRepository templateRepo =
                new BLL.Common.EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = templateRepo.GetEmailTemplate((int)emailTemplateCode, emplModel.LevelCode.GetValueOrDefault(), null);

            DeletedRequestFields vacationRequestFields = GetDeletedRequestTemplateFields(vacationRequest, lstMailAddresses, currentEmplModel, emplModel);

            // Replace Fields.
            emailTemplate.Body = emailTemplate.Body.RazorParse(vacationRequestFields);

            if (!String.IsNullOrEmpty(emailTemplate.MessageTemplate))
            {
                emailTemplate.MessageTemplate = emailTemplate.MessageTemplate.RazorParse(vacationRequestFields);
                emailTemplate.MessageTemplate = emailTemplate.MessageTemplate.HTMLStripper();
            }

            if (emailTemplate.SubjectAppendCode != null)
            {
                string value = string.Empty;
                switch ((SubjectAppendItems)emailTemplate.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        value = emplModel.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        value = emplModel.English_Name;
                        break;
                }

                emailTemplate.Subject = emailTemplate.Subject + " " + value;
            }

            return emailTemplate;
        }

        private void DeleteRequestFile(double unitNumber)
        {
            // The folder path is the branch's workflow folder, then the request type as three
            // digits, then the unit number as seven digits. For example, unit 42 gives "0000042".
            // The whole folder is deleted recursively.
            string destinationDirectory = Path.Combine(Server.MapPath(string.Format("{0}/{1:000}/",
                ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder, RequestTypeInt)), unitNumber.ToString("0000000"));

            if (Directory.Exists(destinationDirectory))
            {
                Directory.Delete(destinationDirectory, true);
            }
        }

        private void LogDataDelete(List<CombinedVacationsRequestModel> oldEntities, List<CombinedVacationsRequestSignatureModel> oldSignatures)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var conStr = ConnectionString;
            var logginConStr = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                // Logs each removed row and each removed signature as a deletion. The remarks use
                // the employee of the first row, so the captured list must not be empty.
                var empCode = oldEntities[0].EmployeeId;

                string remarks = string.Format("Removing Vacation request for Employee {0}", empCode);
                string remarksAr = string.Format("حذف طلب اجازة للموظف {0}", empCode);

                List<LoggingModel> loggingList = new List<LoggingModel>();

                foreach (var item in oldEntities)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        OldEntity = item,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Deletion
                    });

                    // A removed row that had cancelled another request also logs that request's
                    // Canceled flag going from true back to false, because deleting the
                    // cancellation leaves the original request active again.
                    if (item.CancelRequestNumber != null)
                    {
                        loggingList.Add(new LoggingModel()
                        {
                            OldEntity = new CombinedVacationsRequestModel()
                            {
                                VacationRequestId = item.CancelRequestNumber,
                                Canceled = true
                            },
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = AuditTypes.Update,
                            NewEntity = new CombinedVacationsRequestModel()
                            {
                                VacationRequestId = item.CancelRequestNumber,
                                Canceled = false
                            }
                        });
                    }
                }

                foreach (var item in oldSignatures)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        OldEntity = item,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Deletion
                    });
                }

                // Non generic
                LogAsync(request, userCode, SystemMenus.MyRequests, loggingList, conStr, logginConStr, null);
            });

            thread.IsBackground = true;
            thread.Start();
        }

        [HttpPost]
        public ActionResult Cancel(Int64 id)
        {
            // Cancelling does not change the original rows. It creates a new request with MainType
            // 1 and its own unit number, and each of its rows points at one original row through
            // CancelRequestNumber. That new request then goes through the normal signature chain.
            if (!CheckAuthorization((int)WorkFlowPrivileges.VacationCancel))
            {
                return View(UnAuthorized);
            }

            List<int> lstUserIdz = new List<int>();
            bool result;
            string message = string.Empty;
            DateTime systemDate = GetClientDateTime(DateTime.UtcNow);
            try
            {
                BLL.WorkFlow.CombinedVacationsRequestRepository repository = new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
                BLL.WorkFlow.CombinedVacationsRequestSignatureRepository signatureRepository = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);

                // The original is loaded once as a template for the new header. The id is cleared,
                // MainType is set to 1, and the add date, creator and file are reset to the
                // current user and client time.
                CombinedVacationsRequestModel cancelVacationRequest = repository.GetBylongId(id);
                cancelVacationRequest.VacationRequestId = null;
                cancelVacationRequest.MainType = 1;
                cancelVacationRequest.Canceled = false;
                cancelVacationRequest.AddDate = systemDate;
                cancelVacationRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(systemDate, 0);
                cancelVacationRequest.AddBy = CurrentUser.UserCode;
                cancelVacationRequest.FileName = null;
                List<Models.Personal.EmployeeModel> toMailingList = new List<Models.Personal.EmployeeModel>();

                using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required))
                {
                    CombinedVacationsRequestModel vacationRequest = repository.GetBylongId(id);
                    cancelVacationRequest.VacationRequestId = null;

                    BLL.WorkFlow.CombinedVacationsRequestRepository vacationRepo = new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
                    // The cancellation gets a fresh unit number inside the transaction, so it is
                    // listed and signed as a separate request.
                    cancelVacationRequest.UnitNumber = vacationRepo.GetMaxUnitNumber();
                    // For each original detail, the same header is overwritten with that detail's
                    // dates, type, days, mission place and period. CancelVacation then writes one
                    // cancellation row that refers to the original row.
                    foreach (CombinedVacationsRequestDetailModel item in vacationRequest.CombinedVacationsRequestDetails)
                    {
                        cancelVacationRequest.CancelRequestNumber = item.VacationRequestId;
                        cancelVacationRequest.FromDate = item.FromDate;
                        cancelVacationRequest.FromDateHijri = item.FromDateHijri;
                        cancelVacationRequest.ToDate = item.ToDate;
                        cancelVacationRequest.ToDateHijri = item.ToDateHijri;
                        cancelVacationRequest.VacationTypeId = item.VacationTypeId;
                        cancelVacationRequest.DaysCount = item.DaysCount;
                        cancelVacationRequest.DepartmentApproval = 0;
                        cancelVacationRequest.HRApproval = 0;
                        cancelVacationRequest.MissionPlace = item.MissionPlace;
                        cancelVacationRequest.Period = item.Period;
                        cancelVacationRequest.PYear = item.PYear;
                        long canceledvacationReqId = repository.CancelVacation(cancelVacationRequest);
                        // The header's id is set once, from the first returned id whose original
                        // row is confirmed to exist. Later details keep that id, so the signatures
                        // and the push notification refer to one row of the new unit.
                        if (cancelVacationRequest.VacationRequestId == null)
                        {
                            if (repository.CheckVacationRequestIdIsFound(item.VacationRequestId))
                            {
                                cancelVacationRequest.VacationRequestId = canceledvacationReqId;
                            }
                        }

                    }

                    // OperationResult reflects the last CancelVacation call. Only when it is
                    // positive are the signatures created, as for a new request.
                    if (repository.OperationResult > 0)
                    {

                        result = signatureRepository.SaveRequestSignatures(cancelVacationRequest, true, false, ref message, ref toMailingList, ref lstUserIdz);
                    }
                    else
                    {
                        result = false;
                        message = Models.WorkFlow.Resources.CombinedVacationsRequestRes.CancelVacationFailed;
                    }

                    if (result) { trans.Complete(); }


                }

                if (result)
                {
                    BLL.WorkFlow.RequestTypeRepository requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
                    RequestTypeModel requestTypeModel = requestTypeRepository.GetById(RequestTypeInt);

                    // For request types flagged for mobile, a push notification for the first
                    // signature of the new cancellation request is sent on a background thread.
                    if (requestTypeModel.IsMobile)
                    {
                        long SignatureId = signatureRepository.GetSignatureIdForNotificationFirstSign(cancelVacationRequest.VacationRequestId.GetValueOrDefault());
                        FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel()
                        {
                            UserIdz = lstUserIdz,
                            RequestType = RequestTypeInt,
                            TrackCode = cancelVacationRequest.TrackCode,
                            MailingList = toMailingList,
                            NotificationTemplateCode = (int)MobileNotificationTemplateCodes.NewRequest,
                            SignatureLink = GetSignatureLink(RequestTypeInt, cancelVacationRequest.UnitNumber),
                            FirebaseRequestDataModel = new FirebaseRequestDataModel
                            {
                                RequestId = cancelVacationRequest.VacationRequestId.GetValueOrDefault(),
                                SignatureId = SignatureId,
                                RequestType = RequestTypeInt,
                                StepNumber = (int)AssignDirectProcedureStep.FirstSignature
                            }
                        };
                        SendFirebaseNotification(cancelVacationRequest, firebaseNotification);

                    }


                    #region Send email
                    // The notification email uses the cancellation template with no client user
                    // list, so the signature link is the general one for the new unit.
                    EmailTemplateModel emailTemplate = GetEmailTemplateForRequest(cancelVacationRequest, EmailTemplateCodes.CombinedVacationsRequestDelete, toMailingList, null);
                    SendRequestNotification(requestTypeModel, RequestTypeEnum, cancelVacationRequest.TrackCode, toMailingList, null, null, emailTemplate, (long)cancelVacationRequest.UnitNumber, null);

                    #endregion

                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The id passed first is the original unit and the second is the new
                        // cancellation unit, matching the parameter order of LogDataCancel.
                        LogDataCancel(id, cancelVacationRequest.UnitNumber);
                    }

                }
            }
            catch (Exception ex)
            {
                result = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                Logging.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Cancel Combined Vacations Request Error");
            }

            if (result)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new { result, message });
        }

        private void LogDataCancel(double unitNumber, double unitNumberCancelled)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var conStr = ConnectionString;
            var logginConStr = LoggingConnectionString;

            Thread thread = new Thread((t) =>
            {
                // The rows of the cancellation unit are logged as insertions. The rows of the
                // original unit are logged as updates, with Canceled going from false to true. The
                // signatures of the cancellation unit are logged as insertions, so both units must
                // have rows when this runs.
                var repository = new BLL.WorkFlow.CombinedVacationsRequestRepository(conStr, CurrentLanguage);
                var oldEntities = repository.GetVacationsByUnitNumber(unitNumberCancelled);

                var newEntities = repository.GetVacationsByUnitNumber(unitNumber);

                var empCode = oldEntities[0].EmployeeId;
                string remarks = string.Format("Cancelling Vacation request for Employee {0}", empCode);
                string remarksAr = string.Format("إلغاء طلب أجازة للموظف {0}", empCode);

                List<LoggingModel> loggingList = new List<LoggingModel>();

                foreach (var item in newEntities)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        OldEntity = new CombinedVacationsRequestModel()
                        {
                            VacationRequestId = item.VacationRequestId,
                            Canceled = false
                        },
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new CombinedVacationsRequestModel()
                        {
                            VacationRequestId = item.VacationRequestId,
                            Canceled = true
                        }
                    });
                }

                foreach (var item in oldEntities)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Insertion,
                        NewEntity = item
                    });
                }

                BLL.WorkFlow.CombinedVacationsRequestSignatureRepository signatureRepository = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(conStr, CurrentLanguage);
                var signatures = signatureRepository.GetAll(unitNumberCancelled);

                foreach (var item in signatures)
                {
                    loggingList.Add(new LoggingModel()
                    {
                        NewEntity = item,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Insertion
                    });
                }

                // Non generic
                LogAsync(request, userCode, SystemMenus.MyRequests, loggingList, conStr, logginConStr, null);
            });

            thread.IsBackground = true;
            thread.Start();
        }

        public JsonResult GetEmployeeVacationBalanceByType(int employeeCode, DateTime requestDate, string requestDateHijri, DateTime minFromDate, DateTime maxToDate, int vacationCode)
        {

            // Returns one balance for the vacation type's collect code. WFVacationBalanceSource
            // chooses between calculating the amount due and reading stored balances; any other
            // value leaves the balance at 0.
            BLL.WorkFlow.VacationDueRepository repository = new BLL.WorkFlow.VacationDueRepository(ConnectionString, CurrentLanguage);
            BLL.Common.VacationTypeRepository vacationTypeRepository = new BLL.Common.VacationTypeRepository(ConnectionString, CurrentLanguage);

            string minFromDateHijri = DateUtilities.ConvertDateToHijri(minFromDate, 0);
            string maxToDateHijri = DateUtilities.ConvertDateToHijri(maxToDate, 0);
            int vacationBalanceSource = Convert.ToInt32(CommonHelper.GetConfigParameter("WFVacationBalanceSource").ConfigValue);
            VacationTypeModel vacationTypeModel = vacationTypeRepository.GetById(vacationCode);

            double vacationBalance = 0;

            #region Check Balance Only
            bool removeDecimalValueVacation = Convert.ToBoolean(CommonHelper.GetConfigParameter("RemoveDecimalPointVacation").ConfigValue);
            #endregion

            #region Handle balances
            if (vacationBalanceSource == (int)VacationCalcSource.CalculateVacationDue)
            {
                vacationBalance = repository.GetEmployeeVacationDueSeperated(employeeCode, requestDate, requestDateHijri, vacationTypeModel.VacationCollectCode.GetValueOrDefault(), minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
            }
            else if (vacationBalanceSource == (int)VacationCalcSource.VacationBalances)
            {
                List<VacationsBalancesModel> balances = repository.GetEmployeeVacationBalances(employeeCode);
                int monthOfEndYear = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthOfEndYear").ConfigValue);
                // The stored-balance path also needs the configured month that ends the year,
                // together with the Hijri forms of the range dates computed above.
                vacationBalance = repository.GetEmployeeVacationBalance(balances, requestDate, requestDateHijri, vacationTypeModel.VacationCollectCode.GetValueOrDefault(), minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
            }
            #endregion

            // With RemoveDecimalPointVacation on, the balance is floored; otherwise it is rounded
            // to three decimals. For example, 12.4567 becomes 12 or 12.457.
            if (removeDecimalValueVacation)
                vacationBalance = Math.Floor(vacationBalance);
            else
                vacationBalance = Math.Round(vacationBalance, 3);

            return Json(new { VacTypeCode = vacationTypeModel.VacationCollectCode, balance = vacationBalance }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeeVacationBalance(int employeeCode, DateTime requestDate, string requestDateHijri, DateTime minFromDate, DateTime maxToDate)
        {
            string minFromDateHijri = DateUtilities.ConvertDateToHijri(minFromDate, 0);
            string maxToDateHijri = DateUtilities.ConvertDateToHijri(maxToDate, 0);
            int vacationBalanceSource = Convert.ToInt32(CommonHelper.GetConfigParameter("WFVacationBalanceSource").ConfigValue);

            #region Check Balance Only


            double vacationAnnualBalance = 0;
            double vacationDayOffBalance = 0;
            double vacationHolidayBalance = 0;
            double vacationOtherBalance = 0;

            BLL.WorkFlow.VacationDueRepository repository = new BLL.WorkFlow.VacationDueRepository(ConnectionString, CurrentLanguage);
            BLL.Personal.EmployeeRepository emplRepo = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            BLL.WorkFlow.CombinedVacationsRequestRepository combinedVacationsRequestRepository = new BLL.WorkFlow.CombinedVacationsRequestRepository(ConnectionString, CurrentLanguage);
            Models.Personal.EmployeeModel emplModel = emplRepo.GetById(employeeCode);

            #endregion

            #region Handle balances

            // Collect codes 1, 2, 3 and 8 are queried in turn and stored as the annual, day-off,
            // holiday and other figures. The config source decides between calculated dues and
            // stored balances, and any other source leaves all four at 0.
            if (vacationBalanceSource == (int)VacationCalcSource.CalculateVacationDue)
            {
                vacationAnnualBalance = repository.GetEmployeeVacationDueSeperated(employeeCode, requestDate, requestDateHijri, 1, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
                vacationDayOffBalance = repository.GetEmployeeVacationDueSeperated(employeeCode, requestDate, requestDateHijri, 2, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
                vacationHolidayBalance = repository.GetEmployeeVacationDueSeperated(employeeCode, requestDate, requestDateHijri, 3, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
                vacationOtherBalance = repository.GetEmployeeVacationDueSeperated(employeeCode, requestDate, requestDateHijri, 8, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);
            }
            else if (vacationBalanceSource == (int)VacationCalcSource.VacationBalances)
            {
                List<VacationsBalancesModel> balances = repository.GetEmployeeVacationBalances(employeeCode);
                int monthOfEndYear = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthOfEndYear").ConfigValue);
                vacationAnnualBalance = repository.GetEmployeeVacationBalance(balances, requestDate, requestDateHijri, 1, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
                vacationDayOffBalance = repository.GetEmployeeVacationBalance(balances, requestDate, requestDateHijri, 2, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
                vacationHolidayBalance = repository.GetEmployeeVacationBalance(balances, requestDate, requestDateHijri, 3, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
                vacationOtherBalance = repository.GetEmployeeVacationBalance(balances, requestDate, requestDateHijri, 8, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
            }
            #endregion

            bool conf_Annual_Balance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFShowAnnualBalance").ConfigValue);
            bool conf_DayOff_Balance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFShowDayoffBalance").ConfigValue);
            bool conf_Holiday_Balance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFShowHolidayBalance").ConfigValue);
            bool conf_Other_Balance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFVacShowOtherBalance").ConfigValue);

            bool removeDecimalValueVacation = Convert.ToBoolean(CommonHelper.GetConfigParameter("RemoveDecimalPointVacation").ConfigValue);
            // The same floor or three-decimal rounding as the single-type lookup is applied to
            // each of the four balances before totals are built.
            if (removeDecimalValueVacation)
            {
                vacationAnnualBalance = Math.Floor(vacationAnnualBalance);
                vacationDayOffBalance = Math.Floor(vacationDayOffBalance);
                vacationHolidayBalance = Math.Floor(vacationHolidayBalance);
                vacationOtherBalance = Math.Floor(vacationOtherBalance);
            }
            else
            {
                vacationAnnualBalance = Math.Round(vacationAnnualBalance, 3);
                vacationDayOffBalance = Math.Round(vacationDayOffBalance, 3);
                vacationHolidayBalance = Math.Round(vacationHolidayBalance, 3);
                vacationOtherBalance = Math.Round(vacationOtherBalance, 3);
            }
            EmployeeInfoAndVacationBalance model = new EmployeeInfoAndVacationBalance();
            model.Annual = vacationAnnualBalance;
            model.DayOff = vacationDayOffBalance;
            model.Holiday = vacationHolidayBalance;
            model.Other = vacationOtherBalance;
            // The total includes only the balances whose show flag is on. For example, annual 10
            // and day-off 2 with only the annual flag on gives 10.
            model.TotalVacationsBalance = (conf_Annual_Balance ? vacationAnnualBalance : 0) +
                    (conf_DayOff_Balance ? vacationDayOffBalance : 0) +
                    (conf_Holiday_Balance ? vacationHolidayBalance : 0) +
                    (conf_Other_Balance ? vacationOtherBalance : 0);


            // Pending request days use the same four collect codes and the same show flags for
            // their total. They are cast to double and are not rounded.
            model.PendingAnnual = (double)combinedVacationsRequestRepository.GetPendingVacationRequest(employeeCode, 1);
            model.PendingDayOff = (double)combinedVacationsRequestRepository.GetPendingVacationRequest(employeeCode, 2);
            model.PendingHoliday = (double)combinedVacationsRequestRepository.GetPendingVacationRequest(employeeCode, 3);
            model.PendingOther = (double)combinedVacationsRequestRepository.GetPendingVacationRequest(employeeCode, 8);
            model.TotalPendingVacationsBalance = (conf_Annual_Balance ? model.PendingAnnual : 0) +
                (conf_DayOff_Balance ? model.PendingDayOff : 0) +
                (conf_Holiday_Balance ? model.PendingHoliday : 0) +
                (conf_Other_Balance ? model.PendingOther : 0);
            // The employee's position, organisation units and hiring dates are added so the form
            // can show them next to the balances. The employee lookup must return a model.
            model.PositionName = emplModel.PositionName;
            model.LocationName = emplModel.LocationName;
            model.DivisionName = emplModel.DivisionName;
            model.DepartmentName = emplModel.DepartmentName;
            model.SectionName = emplModel.SectionName;
            model.HiringDateString = emplModel.HiringDateString;
            model.HiringDateHijri = emplModel.HiringDateHijri;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetVacationDayOffAndHoliday(int employeeId, DateTime fromDate, DateTime toDate)
        {
            BLL.Personal.EmployeeRepository repository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // Counts the day-offs and holidays between the two dates for the employee; a null
            // count is returned as 0.
            int balance = repository.GetDayOffandHolidayCount(fromDate, toDate, employeeId).GetValueOrDefault();
            return Json(balance, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetVacationToDateIfHaveMaxDaysPerMonth(int vacationTypeId, string fromDateStr)
        {
            int startPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

            BLL.Common.VacationTypeRepository vacRepository = new BLL.Common.VacationTypeRepository(ConnectionString, CurrentLanguage);
            // The date string is parsed with the server's current culture by Convert.ToDateTime.
            DateTime fromDate = Convert.ToDateTime(fromDateStr);
            DateTime dateFrom, dateTo;
            dateFrom = default(DateTime);
            dateTo = default(DateTime);
            bool isHaveMaxDaysPerMonth = false;

            // For vacation types with a monthly maximum, the start and end of the period
            // containing the date are returned so the form can limit the To date. Otherwise the
            // flag is false and both dates stay at DateTime's default.
            int? maxDaysPerMonth = vacRepository.GetMaxDaysPerMonth(vacationTypeId);
            if (maxDaysPerMonth != null)
            {
                isHaveMaxDaysPerMonth = true;
                dateFrom = BLL.Base.CommonFunctions.GetFromToDateByPeriod(fromDate, startPeriodTransaction, out dateTo);
            }

            return Json(new { isHaveMaxDaysPerMonth, dateFrom, dateTo }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult VacationRequestReportDetails(long id, int vacationTypeId, int isDisclaimer)
        {
            // Passes the request id, the disclaimer flag and two properties of the vacation type
            // (collect code and mission place) to the Report view.
            ViewBag.VacationRequestId = id;
            ViewBag.IsDisclaimer = isDisclaimer;
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);

            VacationTypeModel vacationType = lookupRepository.GetVacationType((byte)vacationTypeId);

            ViewBag.VacationCollectCode = vacationType.VacationCollectCode;
            ViewBag.IsMissionPlace = vacationType.IsMissionPlace;

            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }
            return View("Report");
        }

        public ActionResult ReportSignatures(long unitNumber)
        {
            // Builds the filter text for the signatures report of one unit. The unit number is a
            // long and is written into the text as a number.
            StringBuilder where = new StringBuilder();
            where.AppendLine(string.Format("where [WF_VacationRequest].UnitNumber = {0}", unitNumber));
            ViewBag.Filter = where;

            if (Request.IsAjaxRequest())
            {
                return PartialView("ReportSignatures");
            }
            return View("ReportSignatures");
        }

        public ActionResult ShowRequstFile(int code, string filePath)
        {
            ActionResult actionResult;
            try
            {
                // The file folder is built like the one the delete uses, with the code as seven
                // digits.
                string destinationDirectory = Path.Combine(Server.MapPath(string.Format("{0}/{1:000}/",
                    ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder, RequestTypeInt)), code.ToString("0000000"));

                // The requested path is resolved to a full path and served only if it starts with
                // the request folder plus a trailing separator. For example, "..\other.pdf"
                // resolves outside the folder and returns empty content, and a sibling folder
                // whose name only starts with the same digits does not match either.
                string baseDirectory = Path.GetFullPath(destinationDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var path = Path.GetFullPath(Path.Combine(destinationDirectory, filePath));
                if (!path.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                    return actionResult = Content(string.Empty);
                // The file is shown inline under the name given. The MIME type comes from its
                // extension, and any read error is logged and answered with empty content.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return actionResult = new FileContentResult(System.IO.File.ReadAllBytes(path),
                    System.Web.MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                Logging.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Show Vacation Requst File Error");
            }
            return actionResult = Content(string.Empty);
        }

        public ActionResult VacationRequestReport(RequestSearch searchModel)
        {
            // The report view gets the built filter and the LeavesAndVacationRequest.trdx report
            // name, and receives the search model for display.
            StringBuilder where = GetVacationRequestFilter(searchModel);
            ViewBag.Filter = where;
            ViewBag.ReportName = "LeavesAndVacationRequest.trdx";
            if (Request.IsAjaxRequest())
            {
                return PartialView("VacationRequestReport", searchModel);
            }
            return View("VacationRequestReport", searchModel);
        }

        public StringBuilder GetVacationRequestFilter(RequestSearch searchModel)
        {
            // Builds the filter text for the vacation report. It always starts with "where 1=1" so
            // each optional condition can begin with AND, and it limits rows to the current user's
            // own employee or employees linked to that user through SecurityUserEmployee.
            StringBuilder where = new StringBuilder();
            where.AppendLine("where 1=1");
            where.AppendLine(string.Format("and([WF_VacationRequest].EmployeeId in (select EmployeeCode from SecurityUser where SecurityUserCode ={0})", CurrentUser.UserCode)
                             + string.Format("or[WF_VacationRequest].EmployeeId in(select EmployeeCode from SecurityUserEmployee where SecurityUserCode = {0}))", CurrentUser.UserCode));
            if (searchModel.SrchEmployeeId != null)
            {
                where.AppendLine(string.Format("And  [WF_VacationRequest].EmployeeId = {0}", searchModel.SrchEmployeeId));
            }
            if (searchModel.SrchMainType != null)
            {
                where.AppendLine(string.Format("And MainType = {0}", searchModel.SrchMainType));
            }
            // Dates are written in MM/dd/yyyy with the invariant culture, so the text does not
            // depend on the server's culture.
            if (searchModel.SrchFromDate != null)
            {
                where.AppendLine("AND [WF_VacationRequest].AddDate >= '" + searchModel.SrchFromDate.GetValueOrDefault().ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "'");
            }
            // The upper bound of the add date uses "less than the next day", so requests added at
            // any time on the chosen last day are included.
            if (searchModel.SrchToDate != null)
            {
                where.AppendLine("AND [WF_VacationRequest].AddDate < '" + searchModel.SrchToDate.GetValueOrDefault().AddDays(1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "'");
            }
            if (searchModel.SrchRequestFromDate != null)
            {
                where.AppendLine("AND [WF_VacationRequest].FromDate >= '" + searchModel.SrchRequestFromDate.GetValueOrDefault().ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "'");
            }
            if (searchModel.SrchRequestToDate != null)
            {
                where.AppendLine("AND [WF_VacationRequest].ToDate <= '" + searchModel.SrchRequestToDate.GetValueOrDefault().ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "'");
            }
            // The section is added only when it parses as an integer; otherwise it is ignored.
            if (!string.IsNullOrEmpty(searchModel.SrchSection))
            {
                int sectionCode;
                if (int.TryParse(searchModel.SrchSection, out sectionCode))
                    where.AppendLine("AND Employees.SectionCode = " + sectionCode);
            }
            // The three approval checkboxes map to DepartmentApproval values: pending 0, accepted
            // 1, refused 2. Each of the seven non-empty combinations adds one matching condition.
            // With none checked, no approval condition is added.
            if (searchModel.DeptPending == true && searchModel.DeptAccepted != true && searchModel.DeptRefused != true)
            {
                where.AppendLine("And DepartmentApproval = 0 ");

            }

            if (searchModel.DeptPending != true && searchModel.DeptAccepted == true && searchModel.DeptRefused != true)
            {
                where.AppendLine("And DepartmentApproval = 1 ");
            }

            if (searchModel.DeptPending != true && searchModel.DeptAccepted != true && searchModel.DeptRefused == true)
            {
                where.AppendLine("And DepartmentApproval = 2 ");
            }

            if (searchModel.DeptPending == true && searchModel.DeptAccepted == true && searchModel.DeptRefused != true)
            {
                where.AppendLine("And (DepartmentApproval = 0 or DepartmentApproval = 1)");
            }

            if (searchModel.DeptPending != true && searchModel.DeptAccepted == true && searchModel.DeptRefused == true)
            {
                where.AppendLine("And(DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }

            if (searchModel.DeptPending == true && searchModel.DeptAccepted != true && searchModel.DeptRefused == true)
            {
                where.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 2) ");
            }
            if (searchModel.DeptPending == true && searchModel.DeptAccepted == true && searchModel.DeptRefused == true)
            {
                where.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }
            if (searchModel.SrcGeneralTypeCode != null)
            {
                where.AppendLine(string.Format("AND GeneralTypes.GeneralTypeCode = {0}", searchModel.SrcGeneralTypeCode));
            }
            // The salary-advance filter is written as 1 or 0 to match a bit column.
            if (searchModel.SrchSalaryAdvanceRequired != null)
            {
                bool salaryAdvanceRequired = Convert.ToBoolean(searchModel.SrchSalaryAdvanceRequired);
                where.AppendLine(string.Format("AND [WF_VacationRequest].SalaryAdvanceRequired = {0}", salaryAdvanceRequired ? 1 : 0));
            }
            return where;
        }

        #endregion

        #region Special Functions

        public CombinedVacationsRequestModel SplitVacation(CombinedVacationsRequestModel vacationRequest, ref bool state, ref string message)
        {
            // Replaces the request's details with runs of consecutive days typed by what each day
            // is: holidays get the configured holiday type, the employee's day-offs get the
            // day-off type, and the remaining days keep the original type. Failures set state to
            // false with a message. The caller runs this only for single-employee requests.
            List<CombinedVacationsRequestDetailModel> lst = new List<CombinedVacationsRequestDetailModel>();
            BLL.Common.VacationTypeRepository _vacationTypeRepo = new BLL.Common.VacationTypeRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> vacationTypeLst = _vacationTypeRepo.GetVacationTypesByIdz(vacationRequest.CombinedVacationsRequestDetails.Select(p => p.VacationTypeId).ToList());
            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            byte dayoffVacationCode = Convert.ToByte(CommonHelper.GetConfigParameter("WFDayoffVacationCode").ConfigValue);
            byte holidayVacationCode = Convert.ToByte(CommonHelper.GetConfigParameter("WFHolidayVacationCode").ConfigValue);
            bool splitVacation = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFAddSplitDayOffAndHoliday").ConfigValue);
            List<int> lstDayoff = employeeRepository.GetDayoffForEmp(vacationRequest.EmployeeId);
            var firstVacation = vacationRequest.CombinedVacationsRequestDetails.FirstOrDefault();
            // A single one-day or two-day detail of a splittable type that is not the day-off type
            // is rejected when all of its days fall on the employee's day-offs. The two-day case
            // checks the From and To dates, which are the only two days.
            if (vacationRequest.CombinedVacationsRequestDetails.Count == 1
                     && (firstVacation.DaysCount == 2 || firstVacation.DaysCount == 1)
                     && firstVacation.VacationTypeId != dayoffVacationCode)
            {
                var canSplitVacation = vacationTypeLst.Where(p => p.VacationCode == firstVacation.VacationTypeId).Select(p => p.CanSplitVacation).FirstOrDefault();
                if (firstVacation.DaysCount == 1 && canSplitVacation)
                {
                    Int32 date1 = DateUtilities.GetDayOfWeek(firstVacation.FromDate);
                    if (lstDayoff.Contains(date1))
                    {
                        message = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgCantSplitVacationCouseVacationType;
                        state = false;
                        return vacationRequest;
                    }
                }
                else if (firstVacation.DaysCount == 2 && canSplitVacation)
                {
                    Int32 date1 = DateUtilities.GetDayOfWeek(firstVacation.FromDate);
                    Int32 date2 = DateUtilities.GetDayOfWeek(firstVacation.ToDate);
                    if (lstDayoff.Contains(date1) && lstDayoff.Contains(date2))
                    {
                        message = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgCantSplitVacationCouseVacationType;
                        state = false;
                        return vacationRequest;
                    }
                }
            }


            bool canSplit = true;
            CombinedVacationsRequestDetailModel model;
            // Splittable details are walked day by day. The walk moves each posted detail's
            // FromDate forward, so the original details no longer hold their start dates once this
            // loop ends.
            foreach (CombinedVacationsRequestDetailModel vacation in vacationRequest.CombinedVacationsRequestDetails)
            {
                bool lookup = vacationTypeLst.Where(p => p.VacationCode == vacation.VacationTypeId).Select(p => p.CanSplitVacation).FirstOrDefault();
                if (lookup)
                {
                    // Holidays are fetched once for each detail's date range, and the Contains
                    // checks below compare against the date part only.
                    var holidays = employeeRepository.GetHolidaysForVacation(vacation.FromDate, vacation.ToDate);
                    while (vacation.ToDate >= vacation.FromDate)
                    {
                        int dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                        // A holiday starts a run that takes in the following consecutive holidays,
                        // with one more day each time. The run is kept only when
                        // WFAddSplitDayOffAndHoliday is on, and holiday runs alone leave canSplit
                        // unchanged.
                        if (holidays.Contains(vacation.FromDate.Date))
                        {
                            model = SetVacationsRequestDetail(vacation, holidayVacationCode);
                            vacation.FromDate = vacation.FromDate.AddDays(1);

                            while (vacation.ToDate >= vacation.FromDate && holidays.Contains(vacation.FromDate.Date))
                            {
                                if (model.ToDate.AddDays(1) == vacation.FromDate)
                                {
                                    model.ToDate = vacation.FromDate;
                                    model.ToDateHijri = DateUtilities.ConvertDateToHijri(vacation.FromDate, 0);
                                    model.DaysCount = ++model.DaysCount;

                                    vacation.FromDate = vacation.FromDate.AddDays(1);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            if (splitVacation)
                                lst.Add(model);
                        }
                        else if (lstDayoff.Contains(dayOfWeek))
                        {
                            // A day-off starts a run that ends at the first working day or the
                            // first holiday, so a holiday always wins over a day-off. The run is
                            // kept only when splitting is configured, but it always sets canSplit
                            // to false.
                            canSplit = false;

                            model = SetVacationsRequestDetail(vacation, dayoffVacationCode);
                            vacation.FromDate = vacation.FromDate.AddDays(1);
                            dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                            while (vacation.ToDate >= vacation.FromDate && lstDayoff.Contains(dayOfWeek) && !holidays.Contains(vacation.FromDate.Date))
                            {
                                if (model.ToDate.AddDays(1) == vacation.FromDate)
                                {
                                    model.ToDate = vacation.FromDate;
                                    model.ToDateHijri = DateUtilities.ConvertDateToHijri(vacation.FromDate, 0);
                                    model.DaysCount = ++model.DaysCount;
                                    vacation.FromDate = vacation.FromDate.AddDays(1);
                                    dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (splitVacation)
                                lst.Add(model);
                        }
                        else
                        {
                            // A working day starts a run of the original type that ends at the
                            // first day-off or holiday. This run is always kept. For example, with
                            // Friday as a day-off, Thursday to Saturday gives Thursday, Friday
                            // (day-off type) and Saturday as three runs.
                            canSplit = false;

                            model = SetVacationsRequestDetail(vacation, vacation.VacationTypeId);
                            vacation.FromDate = vacation.FromDate.AddDays(1);
                            dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);
                            while (vacation.ToDate >= vacation.FromDate && !lstDayoff.Contains(dayOfWeek) && !holidays.Contains(vacation.FromDate.Date))
                            {
                                if (model.ToDate.AddDays(1) == vacation.FromDate)
                                {
                                    model.ToDate = vacation.FromDate;
                                    model.ToDateHijri = DateUtilities.ConvertDateToHijri(vacation.FromDate, 0);
                                    model.DaysCount = ++model.DaysCount;
                                    vacation.FromDate = vacation.FromDate.AddDays(1);
                                    dayOfWeek = DateUtilities.GetDayOfWeek(vacation.FromDate);

                                }
                                else
                                {
                                    break;
                                }
                            }
                            lst.Add(model);
                        }
                    }
                }
                else
                {
                    // Details whose type cannot be split are kept as posted and set canSplit to
                    // false.
                    canSplit = false;
                    lst.Add(vacation);
                }
            }

            // canSplit is still true only if every detail was splittable and consisted entirely of
            // holidays. If any detail then has a type other than the holiday type, the request is
            // rejected.
            if (canSplit && vacationRequest.CombinedVacationsRequestDetails.Any(p => p.VacationTypeId != holidayVacationCode))
            {
                message = Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgCantSplitVacationCouseVacationType;
                state = false;
                return vacationRequest;
            }
            // The runs, and any unsplittable details, replace the posted list. The same model
            // object is returned.
            vacationRequest.CombinedVacationsRequestDetails = lst;
            return vacationRequest;
        }

        /// <summary>
        /// Sets the vacation request detail.
        /// </summary>
        /// <param name="vacationRequest">The vacation request.</param>
        /// <param name="vacationType">Type of the vacation.</param>
        /// <returns></returns>
        private CombinedVacationsRequestDetailModel SetVacationsRequestDetail(CombinedVacationsRequestDetailModel vacationRequest, byte vacationType)
        {
            // Starts a one-day run on the source detail's current FromDate with the given type,
            // keeping the source's request id and mission place. The splitting loop then extends
            // ToDate and DaysCount one day at a time.
            CombinedVacationsRequestDetailModel model = new CombinedVacationsRequestDetailModel();
            string hijriDate = DateUtilities.ConvertDateToHijri(vacationRequest.FromDate, 0);
            model.VacationRequestId = vacationRequest.VacationRequestId;
            model.FromDate = vacationRequest.FromDate;
            model.ToDate = vacationRequest.FromDate;
            model.DaysCount = 1;
            model.MissionPlaceCode = vacationRequest.MissionPlaceCode;
            model.VacationTypeId = vacationType;
            model.FromDateHijri = hijriDate;
            model.ToDateHijri = hijriDate;


            return model;
        }

        private void DeleteAttachments(CombinedVacationsRequestModel model)
        {
            // The uploaded files are removed through the shared helper, with the request type as
            // three digits and the unit number as seven digits, matching how they were saved.
            DeleteRequestFile(CommonHelper.WorkFlowModuel, RequestTypeInt.ToString("000"), model.UnitNumber.ToString("0000000"));
        }

        private void SendFirebaseNotification(CombinedVacationsRequestModel vacationRequest
                                                        , List<EmployeeSendEmailModel> toMailingListEmployee
                                                        , List<int> employeeCodeLst)
        {
            // Sends one push per employee, using that employee's saved unit number, track,
            // recipients and user ids. The first-signature id is looked up for each unit, and the
            // header's EmployeeId is set to the employee before each send.
            BLL.WorkFlow.CombinedVacationsRequestSignatureRepository signatureRepositoryPerEmployee = new BLL.WorkFlow.CombinedVacationsRequestSignatureRepository(ConnectionString, CurrentLanguage);
            foreach (var employee in employeeCodeLst)
            {
                var mailingListEmployee = toMailingListEmployee.FirstOrDefault(x => x.EmployeeCode == employee);
                vacationRequest.EmployeeId = employee;
                long SignatureId = signatureRepositoryPerEmployee.GetSignatureIdForNotificationFirstSign(mailingListEmployee.RequestId);
                FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel()
                {
                    UserIdz = mailingListEmployee.UserIdz,
                    RequestType = RequestTypeInt,
                    TrackCode = mailingListEmployee.TrackCode,
                    MailingList = mailingListEmployee.ToMailingList,
                    NotificationTemplateCode = (int)MobileNotificationTemplateCodes.FirstRequestToEmployee,
                    SignatureLink = GetSignatureLink(RequestTypeInt, vacationRequest.UnitNumber),
                    FirebaseRequestDataModel = new FirebaseRequestDataModel
                    {
                        RequestId = mailingListEmployee.RequestId,
                        SignatureId = SignatureId,
                        RequestType = RequestTypeInt,
                        StepNumber = (int)AssignDirectProcedureStep.FirstSignature
                    }
                };

                SendFirebaseNotification(vacationRequest, firebaseNotification);
            }
        }

        private void SendFirebaseNotification(CombinedVacationsRequestModel vacationRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            // The connection string, language and current employee are copied onto the
            // notification model on the request thread. The background thread builds the template
            // only from these copied values.
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            Thread thread = new Thread((t) =>
            {
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(vacationRequest, firebaseNotification);
                SendFirebaseNotification(firebaseNotification);
            });

            thread.IsBackground = true;
            thread.Start();
        }

        private MobileNotificationTemplateModel GetNotificationFieldForRequest(CombinedVacationsRequestModel vacationRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            // The template is chosen by notification code and request type. Both the English and
            // the Arabic bodies are Razor-parsed with the same fields used by the emails.
            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            Models.Personal.EmployeeModel emplModel = employeeRepository.GetEmpInfoForEmailTemplate(vacationRequest.EmployeeId);



            BLL.Common.MobileNotificationTemplateRepository MobileNotificationRepo = new
                BLL.Common.MobileNotificationTemplateRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var MobileNotificationTemplate = MobileNotificationRepo.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);


            Models.Personal.EmployeeModel currentEmplModel = employeeRepository.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());
            CombinedVacationsRequestFields combinedVacationRequestFields = GetTemplateFields
              (firebaseNotification.SignatureLink, vacationRequest, firebaseNotification.MailingList, currentEmplModel, emplModel);

            // Replace Fields.
            MobileNotificationTemplate.Body = MobileNotificationTemplate.Body.RazorParse(combinedVacationRequestFields);
            MobileNotificationTemplate.Arabic_Body = MobileNotificationTemplate.Arabic_Body.RazorParse(combinedVacationRequestFields);
            return MobileNotificationTemplate;

        }


        private CombinedVacationsRequestFields GetTemplateFields(string signatureLink, CombinedVacationsRequestModel vacationRequest,
                                                                    List<Models.Personal.EmployeeModel> lstReceiverUser, Models.Personal.EmployeeModel currentEmployee, Models.Personal.EmployeeModel employee)
        {
            string receiverUserNameAr;
            string receiverUserNameEn;
            // The receiver name is a fixed "All" label in both languages for several recipients,
            // the recipient's own names for exactly one, and empty strings for none.
            if (lstReceiverUser.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                if (lstReceiverUser.Count == 1)
                {
                    receiverUserNameAr = lstReceiverUser[0].Arabic_Name;
                    receiverUserNameEn = lstReceiverUser[0].English_Name;
                }
                else
                {
                    receiverUserNameAr = string.Empty;
                    receiverUserNameEn = string.Empty;
                }
            }

            // All dates are formatted yyyy-MM-dd, and a null date prints DateTime's default. A
            // null current employee leaves the signatory names empty, while the requesting
            // employee must be present.
            CombinedVacationsRequestFields vacationRequestFields = new CombinedVacationsRequestFields()
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = vacationRequest.AddDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                FromDate = vacationRequest.FromDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                ToDate = vacationRequest.ToDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                DaysCount = vacationRequest.DaysCount.ToString(),
                VacationTypeName = vacationRequest.VacationTypeName,
                VacationTypeNameAr = vacationRequest.VacationTypeNameAr,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                EmployeeCode = employee.EmployeeCode.ToString(),
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };
            return vacationRequestFields;
        }

        private DeletedRequestFields GetDeletedRequestTemplateFields(CombinedVacationsRequestModel vacationRequest, List<Models.Personal.EmployeeModel> lstReceiverUser,
                           Models.Personal.EmployeeModel currentEmployee, Models.Personal.EmployeeModel employee)
        {
            // Builds the fields for the deletion email. The request type names are loaded here,
            // and the receiver name uses the same All, single or empty rule as GetTemplateFields.
            BLL.WorkFlow.RequestTypeRepository repo = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypeModel = repo.GetById(RequestTypeInt);
            string receiverUserNameAr;
            string receiverUserNameEn;
            if (lstReceiverUser.Count > 1)
            {
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else
            {
                if (lstReceiverUser.Count == 1)
                {
                    receiverUserNameAr = lstReceiverUser[0].Arabic_Name;
                    receiverUserNameEn = lstReceiverUser[0].English_Name;
                }
                else
                {
                    receiverUserNameAr = string.Empty;
                    receiverUserNameEn = string.Empty;
                }
            }



            DeletedRequestFields vacationRequestFields = new DeletedRequestFields()
            {
                RequestDate = vacationRequest.AddDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                EmployeeCode = vacationRequest.EmployeeId.ToString(),
                EmployeeName = employee.Name,
                EmployeeNameAr = employee.Arabic_Name,
                PositionName = employee.PositionName,
                PositionNameAr = employee.PositionNameAr,
                DepartmentNameAr = employee.DepartmentNameAr,
                DepartmentName = employee.DepartmentName,
                SectionName = employee.SectionNameEn,
                SectionNameAr = employee.SectionNameAr,
                RequestTypeNameEn = requestTypeModel.RequestTypeNameEn,
                RequestTypeName = requestTypeModel.RequestTypeName

            };
            return vacationRequestFields;
        }

        [HttpPost]
        public ActionResult CheckEmpHaveFingerprint(CombinedVacationsRequestModel vacationRequest)
        {
            // Lets the form warn before saving. It walks every day of every detail and returns
            // result true with the first date (yyyy-MM-dd) that has a recorded time-in or
            // time-out. Unlike the save validation, it runs for any vacation type.
            int startPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            foreach (CombinedVacationsRequestDetailModel item in vacationRequest.CombinedVacationsRequestDetails)
            {
                string acTimeIn;
                string acTimeOut;
                for (var day = item.FromDate; day <= item.ToDate; day = day.AddDays(1))
                {
                    var minDto = employeeRepository.GetEmployeeWorkMinutes(vacationRequest.EmployeeId, day, startPeriodTransaction);

                    acTimeIn = minDto.AcTimeIn;
                    acTimeOut = minDto.AcTimeOut;

                    if (!string.IsNullOrEmpty(acTimeIn) || !string.IsNullOrEmpty(acTimeOut))
                    {
                        return Json(new { result = true, message = String.Format(Models.WorkFlow.Resources.CombinedVacationsRequestRes.MsgEmpHaveFingerprintOnDate, day.ToString("yyyy-MM-dd")) });
                    }
                }

            }
            // Result false means no attendance was found on any requested day.
            return Json(new { result = false, message = string.Empty });
        }
        #endregion
    }
}
