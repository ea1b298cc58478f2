/*
 * Gathers the web layer's shared helpers into one static class. Read-through properties forward to
 * AppBranchProperties for the signed-in user, the selected branch, connection strings, language
 * and configuration. Workflow notification counts flow from GetWorkFlowNotifications or
 * GetWorkFlowNotificationByType through ResolveIWorkFlowSignatureRepository, which picks a
 * signature repository for each request type, and then into GetWorkFlowNotificationsCount, which
 * asks that repository for the current user's pending count. The rest is upload-extension arrays,
 * grid sizes, format strings and a long region of dropdown lookup builders. Most members read
 * CurrentUser or branch state at call time, so callers need a request with a signed-in user.
 */
using BLL.AdminComm;
using BLL.Common;
using BLL.WorkFlow;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Dashboard;
using Models.WorkFlow;
using Models.Personal;
using Models.BasicData;
using System;

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using Models.Budget.Resources;
using CommonRes = Models.Base.Resources.CommonRes;
using Models.BasicData.Resources;
using PersonalRes = Models.Personal.Resources;
using TrainingRes = Models.Training.Resources;

using System.Configuration;
using ERPWeb.Models;
using Models.Dashboard.Resources;
using Models.Attendance.Resources;
using Models.WorkFlow.Resources;
using Models.AdminComm.Resources;
using Models.Appraisal.Resources;
using Models.Common.Resources;
using Models.NotificationService.Resources;
using Models.Recruitment.Resources;
using Models.WorkFlow.AcademicResources;
using Models.Archive.Resources;
using Models.SSTWebClients;
using ERPWeb.Helper;

namespace ERPWeb.Helper
{
    /// <summary>
    /// Declares no fields, so every property is evaluated again on each read. For example, UserMenu
    /// builds a new SecurityRepository and queries the menus every time it is accessed, so callers
    /// that need the value more than once should keep it in a local. All members except
    /// GetCompetencyTypes are static; that one needs an instance of the class.
    /// </summary>
    public class CommonHelper
    {
        /// <summary>
        /// الحصول على اساس الصلاحيات للشاشات
        /// </summary>
        public static List<SystemMenuModel> UserMenu => new SecurityRepository(AppBranchProperties.BranchAppConnection, AppBranchProperties.CurrentLanguage)
            .GetSystemMenusForBoard(CurrentUser.UserCode);

        /// <summary>
        /// الحصول على قيمة الإعداد
        /// </summary>
        /// <param name="configKey"> مفتاح الاعداد</param>
        /// <returns></returns>
        public static ConfigParameterModel GetConfigParameter(string configKey) => AppBranchProperties.GetConfigParameter(configKey);

        /// <summary>
        /// صيغة كود الموظف
        /// </summary>
        public static string UserCodeStringFormat => "0000000";

        /// <summary>
        /// Holds the same value as the NotifSignCountArea literal that GetWorkFlowNotifications
        /// writes for its branch-wide entries, so the two must be changed together.
        /// </summary>
        public static string WorkFlowModuel => "WorkFlow";

        /// <summary>
        /// التحقق من الصلاحية
        /// </summary>
        /// <param name="privilegeCode">كود الصلاحية</param>
        /// <returns>true: في حال كان المستخدم يمتلك الصلاحية المحددة, false </returns>
        public static bool CheckAuthorization(int privilegeCode) => AppBranchProperties.CheckAuthorization(privilegeCode);

        /// <summary>
        /// الحصول على الاسم
        /// </summary>
        /// <param name="key"> مفتاح الاعداد</param>
        /// <returns></returns>
        public static LabelsNameModel GetLabelName(string key) => AppBranchProperties.GetLabelName(key);

        /// <summary>
        /// Read from the web configuration on every access. The value is passed to the cross-branch
        /// count overloads in GetWorkFlowNotifications, so it must match what those queries expect.
        /// </summary>
        public static string ClientCode => Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["ClientCode"]);
        /// <summary>
        /// An application-relative path. The leading "~" must be resolved by ASP.NET before the
        /// path reaches a browser.
        /// </summary>
        public static string LoginUrl => "~/login/";
        /// <summary>
        /// Only the server comes from configuration, through the BasicDbServer app setting. The
        /// first argument is passed as null and the database name is fixed in code, so every
        /// deployment targets the same database name on its own server.
        /// </summary>
        public static string BasicDbConnection => SharedKernel.ConnectionStringData.GetConnectionString(null, ConfigurationManager.AppSettings["BasicDbServer"], "DALTATOBasicData");
        /// <summary>
        /// Read directly from appSettings. The indexer returns null when the key is missing, so
        /// callers must handle an absent logging URL.
        /// </summary>
        public static string ExceptionsLoggingDataUrl => ConfigurationManager.AppSettings["ExceptionsLoggingDataUrl"];
        /// <summary>
        /// Works the same way as ExceptionsLoggingDataUrl, and the two settings are read
        /// independently.
        /// </summary>
        public static string ExceptionsLoggingDataEndPoint => ConfigurationManager.AppSettings["ExceptionsLoggingDataEndPoint"];
        /// <summary>
        /// Server.MapPath goes through HttpContext.Current. Outside a request, for example on a
        /// background thread, that context is null, and this property and SqlScriptFolderPath
        /// throw.
        /// </summary>
        public static string ApplicationPath => HttpContext.Current.Server.MapPath("~/");

        /// <summary>
        /// Uses plain string concatenation rather than Path.Combine, so the suffix is appended
        /// exactly as written after whatever MapPath returned for the root.
        /// </summary>
        public static string SqlScriptFolderPath => ApplicationPath + "/DBScript/script/";

        /// <summary>
        /// الحصول على المستخدم الحالي
        /// </summary>
        public static LoggedUser CurrentUser => AppBranchProperties.CurrentUser;

        /// <summary>
        /// اشعارات الشريط العلوي
        /// </summary>
        public static AlertNotification AlertNotification => AppBranchProperties.AlertNotification;
        /// <summary>
        /// Forwarded on each read with no caching here.
        /// </summary>
        public static string BranchCountryCode => AppBranchProperties.BranchCountryCode;

        /// <summary>
        /// كود الفرع المحدد
        /// </summary>
        public static BranchModel SelectedBranch => AppBranchProperties.CurrentUser.SelectedBranch;

        /// <summary>
        /// اسم الفرع المحدد
        /// </summary>
        public static string BranchName => AppBranchProperties.CurrentUser.SelectedBranch.Name;
        /// <summary>
        /// These branch properties dereference CurrentUser.SelectedBranch directly. They throw
        /// NullReferenceException when there is no user or no selected branch, whereas
        /// SelectedBranch above only returns the object.
        /// </summary>
        public static string BranchNameAr => AppBranchProperties.CurrentUser.SelectedBranch.NameAr;
        /// <summary>
        /// The database and server names come from the same branch record as the payroll values
        /// below, so switching the selected branch changes every one of these targets at once.
        /// </summary>
        public static string BranchDatabaseName => AppBranchProperties.CurrentUser.SelectedBranch.DatabaseName;
        /// <summary>
        /// Read fresh on each access, so a branch switch during the session is picked up without
        /// any reset here.
        /// </summary>
        public static string BranchServerName => AppBranchProperties.CurrentUser.SelectedBranch.ServerName;
        /// <summary>
        /// Payroll server and database are stored per branch, not in web configuration.
        /// </summary>
        public static string PayrollServerName => AppBranchProperties.CurrentUser.SelectedBranch.PayrollServerName;
        /// <summary>
        /// Pairs with PayrollServerName. Both come from the selected branch and change together.
        /// </summary>
        public static string PayrollDataBaseName => AppBranchProperties.CurrentUser.SelectedBranch.PayrollDataBaseName;  

        /// <summary>
        /// الحصول على مستخدم اجنبى
        /// </summary>
        public static ForeignerLoggedUser CurrentForeignerLoggedUser => AppBranchProperties.CurrentForeignerLoggedUser;

        /// <summary>
        /// كود فرع المستخدم الاجنبي
        /// </summary>
        public static BranchModel CurrentForeignerSelectedBranch => AppBranchProperties.CurrentForeignerSelectedBranch;

        /// <summary>
        /// الحصول على سترنج اتصال الفرع المحدد
        /// </summary>
        public static string BranchAppConnection => AppBranchProperties.BranchAppConnection;

        /// <summary>
        /// الحصول على سترنج اتصال الرواتب
        /// </summary>
        public static string PayrollAppConnection => AppBranchProperties.PayrollAppConnection;

        /// <summary>
        /// الحصول على سترنج اتصال اللوق
        /// </summary>
        public static string BranchLogConnection => AppBranchProperties.BranchLogConnection;

        /// <summary>
        /// سترنج الاتصال الثابت
        /// </summary>
        public static string AppConnectionString => AppBranchProperties.AppConnectionString;

        /// <summary>
        /// نوع التطبيق
        /// </summary>
        public static string AppActiveMode => AppBranchProperties.AppActiveMode;

        /// <summary>
        /// اسم الدومين لسيرفر الاتصال الثابت
        /// </summary>
        public static string ServerDomainName => AppBranchProperties.ServerDomainName;

        /// <summary>
        /// اسم سيرفر الاتصال الثابت
        /// </summary>
        public static string AppServerName => AppBranchProperties.AppServerName;

        /// <summary>
        /// اسم قاعدة بيانات الاتصال الثابت
        /// </summary>
        public static string AppDatabaseName => AppBranchProperties.AppDatabaseName;
        /// <summary>
        /// An integer number of minutes, passed through unchanged from AppBranchProperties.
        /// </summary>
        public static int AppSessionExpireNotificationMinutes => AppBranchProperties.AppSessionExpireNotificationMinutes;

        /// <summary>
        /// اللغة الحالية
        /// </summary>
        public static Languages CurrentLanguage => AppBranchProperties.CurrentLanguage;

        /// <summary>
        /// اعدادات التطبيق
        /// </summary>
        public static AppSettings CurrentAppSettings => AppBranchProperties.CurrentAppSettings;

        /// <summary>
        /// القائمة الجانبية
        /// </summary>
        public static SystemMenuModel Menu => AppBranchProperties.Menu;

        /// <summary>
        /// Compares the current thread's CurrentCulture name with "ar" exactly, so a specific
        /// culture such as "ar-SA" yields false. The notification builders use it to choose between
        /// RequestTypeName and RequestTypeNameEn.
        /// </summary>
        public static bool IsRtl => Thread.CurrentThread.CurrentCulture.Name == "ar";

        /// <summary>
        /// Decides between Hijri and Gregorian month names in GetMonths. It also decides which
        /// calendar's year and month numbers GetYears, GetYearForWorkBySeason, GetNextYearMonths
        /// and GetYearMonths work with.
        /// </summary>
        public static bool IsHijri => AppBranchProperties.IsHijri;

        /// <summary>
        /// The three Hijri parsers rely on fixed positions: a four-digit year at characters 0-3,
        /// the month at 5-6 and the day at 8-9. This matches a yyyy?MM?dd layout with one-character
        /// separators, as the date-range helpers below expect from
        /// DateUtilities.ConvertDateToHijri.
        /// </summary>
        public static int GetHijriYear(string hijriDate)
        {
            // Substring throws ArgumentOutOfRangeException when the string is shorter than four
            // characters, and Convert.ToInt32 throws FormatException when those characters are not
            // digits.
            return Convert.ToInt32(hijriDate.Substring(0, 4));
        }
        public static int GetHijriMonth(string hijriDate)
        {
            // Takes two characters from index 5. A month field of "07" converts to 7, because the
            // leading zero is dropped by the integer conversion.
            return Convert.ToInt32(hijriDate.Substring(5, 2));
        }
        public static int GetHijriDay(string hijriDate)
        {
            // Reads index 8 and 9, so the input needs at least ten characters. A day field of "03"
            // becomes 3.
            return Convert.ToInt32(hijriDate.Substring(8, 2));
        }

        /// <summary>
        /// Maps a request type to the repository that counts signatures pending on the current
        /// user. Each repository is bound to the branch connection and the current language. Types
        /// with no mapping return null, which GetWorkFlowNotificationsCount turns into zero.
        /// </summary>
        public static IWorkFlowSignatureRepository ResolveIWorkFlowSignatureRepository(RequestType requestType)
        {
            // Checked before the switch. Any type whose metadata marks it as a master request gets
            // MasterRequestsSignatureRepository, even if it also has its own case below.
            // IsMasterRequest is nullable, and "?? false" treats a null flag as not master.
            if (AppBranchProperties.RequestTypeList.FirstOrDefault(p => p.RequestTypeId == (int)requestType).IsMasterRequest ?? false)
                return new MasterRequestsSignatureRepository(BranchAppConnection, CurrentLanguage);

            // Reached only for non-master types. The enum value alone then selects the concrete
            // repository.
            switch (requestType)
            {
                case RequestType.PermissionRequests:
                    return new PermissionRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.OverTimeRequests:
                     // The overtime repository is chosen per user, not per type: users flagged
                     // IsSymphony get the Symphony variant, and everyone else gets the standard
                     // one.
                     if (CommonHelper.CurrentUser.IsSymphony)
                        return new OverTimeSymphonyRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                    else
                        return new OverTimeRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                   
                // Flight requests map to AirTicketRequestSignatureRepository, so the repository
                // name and the enum member differ.
                case RequestType.FlightRequests:
                    return new AirTicketRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.NewHireRequests:
                    return new NewHireRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.FingerPrintRequests:
                    return new FingerPrintRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.ResignationRequests:
                    return new ResignationRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                // VacationRequests maps to CasualRequestSignatureRepository. Keep this pairing if
                // either name changes, because nothing else ties them together.
                case RequestType.VacationRequests:
                    return new CasualRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.LoanRequest:
                    return new LoanRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.PromotionRequest:
                    return new PromotionRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                // Here CombinedVacations and Promotion use the branch-level count through
                // GetCountByUser(userCode, typeId). GetWorkFlowNotifications also calls their
                // wider overload for general users.
                case RequestType.CombinedVacationsRequests:
                    return new CombinedVacationsRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.PenaltyRequests:
                    return new PenaltyRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.NewEmployeesRequests:
                    return new NewEmployeesRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.DisclaimerRequests:
                    return new DisclaimerRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.ChangeDayOff:
                    return new ChangeDayoffRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                // OvertimeRequestFinal has its own repository, separate from both OverTimeRequests
                // variants, and does not depend on IsSymphony.
                case RequestType.OvertimeRequestFinal:
                    return new OverTimeRequestFinalSignatureRepository(BranchAppConnection, CurrentLanguage);
                case RequestType.CompensationRequestForADayOfRest:
                    return new CompensationRequestForADayOfRestSignatureRepository(BranchAppConnection, CurrentLanguage);
                // The two day-of-rest compensation types also map to separate repositories, one
                // for the request and one for the final stage.
                case RequestType.CompensationRequestFinalDayRestRequests:
                    return new CompensationRequestFinalDayRestSignatureRepository(BranchAppConnection, CurrentLanguage);
                // `default` for an interface type is null. Callers must expect null for any
                // RequestType value not listed above.
                default:
                    return default;
            }
        }

        /// <summary>
        /// Passes the user code and the enum's integer value to the repository. A null repository
        /// short-circuits to 0, which the callers' "&gt; 0" checks then drop.
        /// </summary>
        public static int GetWorkFlowNotificationsCount(IWorkFlowSignatureRepository workFlowSignatureRepository, RequestType requestType)
        {
            if (workFlowSignatureRepository != null)
                return workFlowSignatureRepository.GetCountByUser(CurrentUser.UserCode, (int)requestType);
            else return 0;
        }
        /// <summary>
        /// تفاصيل اشعار انواع الطلبات الجانبية
        /// </summary>
        /// <param name="requestType"></param>
        /// <returns></returns>
        public static WorkFlowNotificationModel GeHubtWorkFlowNotificationType(RequestType requestType)
        {
            // Builds a model carrying only the request type id. No repository is created and no
            // count is queried.
            var workFlowNotification = new WorkFlowNotificationModel();
            workFlowNotification.RequestTypeId = (int)requestType;
            return workFlowNotification;
        }
        /// <summary>
        /// الحصول على تفاصيل اشعار انواع الطلبات الجانبية
        /// </summary>
        /// <returns></returns>
        public static WorkFlowNotificationModel GetWorkFlowNotificationByType(RequestType requestType)
        {
            // Unlike GetWorkFlowNotifications, this method keeps only entries whose RequestTypeId
            // has a value equal to the requested type. It does not sort and does not add the
            // branch-wide extras.
            WorkFlowNotificationModel result = new WorkFlowNotificationModel();
            AppBranchProperties.RequestTypeList
                .Where(x => x.RequestTypeId.HasValue && x.RequestTypeId == (int)requestType).ToList()
                .ForEach(r =>
                {
                    // Runs one repository construction and one count query for each matching
                    // entry. If RequestTypeList held the same id twice, that type would be counted
                    // and added twice.
                    int requestCount = GetWorkFlowNotificationsCount(ResolveIWorkFlowSignatureRepository((RequestType)r.RequestTypeId.Value), (RequestType)r.RequestTypeId.Value);
                    // Types with zero pending items are left out, so an empty result list means
                    // nothing is waiting.
                    if (requestCount > 0)
                    {
                        // The display name follows IsRtl. Action, controller and area are copied
                        // from the request type metadata so the view can link to the signing page.
                        result.WorkFlowRequestTypesList.Add(new WorkFlowRequestTypeNotificationModel()
                        {
                            RequestTypeId = r.RequestTypeId.GetValueOrDefault(),
                            RequestTypeName = IsRtl ? r.RequestTypeName : r.RequestTypeNameEn,
                            RequestTypeCount = requestCount,
                            NotifSignCountAction = r.NotifSignCountAction,
                            NotifSignCountController = r.NotifSignCountController,
                            NotifSignCountArea = r.NotifSignCountArea
                        });
                    }
                });
            // Returned unsorted. With at most one matching entry the order does not matter.
            return result;
        }

        /// <summary>
        /// الحصول على تفاصيل اشعار انواع الطلبات الجانبية
        /// </summary>
        /// <returns></returns>
        public static WorkFlowNotificationModel GetWorkFlowNotifications()
        {
            // Walks every configured request type, so a call costs one repository construction and
            // one count query per type. Types that resolve to null still pass through
            // GetWorkFlowNotificationsCount and yield zero.
            WorkFlowNotificationModel result = new WorkFlowNotificationModel();
            AppBranchProperties.RequestTypeList.ForEach(r =>
            {
                // The resolver and the counter both receive the same cast enum value. For master
                // types the resolver ignores the switch and uses the shared master repository.
                int requestCount = GetWorkFlowNotificationsCount(ResolveIWorkFlowSignatureRepository((RequestType)r.RequestTypeId.Value), (RequestType)r.RequestTypeId.Value);
                // Only positive counts become entries. A user with nothing pending on any type
                // gets an empty list.
                if (requestCount > 0)
                {
                    // Each entry copies its navigation target from the type metadata, and its name
                    // is picked by IsRtl.
                    result.WorkFlowRequestTypesList.Add(new WorkFlowRequestTypeNotificationModel()
                    {
                        RequestTypeId = r.RequestTypeId.GetValueOrDefault(),
                        RequestTypeName = IsRtl ? r.RequestTypeName : r.RequestTypeNameEn,
                        RequestTypeCount = requestCount,
                        NotifSignCountAction = r.NotifSignCountAction,
                        NotifSignCountController = r.NotifSignCountController,
                        NotifSignCountArea = r.NotifSignCountArea
                    });
                }
            });
            // Sorts the per-type entries by count, largest first, before the general-user extras
            // are appended. For example, counts 3, 9 and 1 become 9, 3, 1, and a
            // combined-vacations count of 20 is then added after the 1, outside the ordering.
            result.WorkFlowRequestTypesList = result.WorkFlowRequestTypesList.OrderByDescending(p => p.RequestTypeCount).ToList();
            // The cross-branch counts are added only for users flagged IsGeneral.
            if (CurrentUser.IsGeneral)
            {
                //CombinedVacationsRequests
                var combinedVacationsRequestSignatureRepository = new CombinedVacationsRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                // This overload also takes ClientCode, the selected branch id and the fixed
                // AppConnectionString. The repository itself is still constructed with the branch
                // connection.
                int combinedVacationsRequestCount = combinedVacationsRequestSignatureRepository.GetCountByUser(CurrentUser.UserCode, ClientCode, CurrentUser.SelectedBranchId, AppConnectionString);
                // The entry is added only when the cross-branch count is positive. It can share a
                // RequestTypeId with an entry produced by the loop above.
                if (combinedVacationsRequestCount > 0)
                {
                    // Uses hard-coded Arabic and English names rather than resources, and routes
                    // to the Index action of ClientVacationsRequestSignature in the WorkFlow area.
                    result.WorkFlowRequestTypesList.Add(new WorkFlowRequestTypeNotificationModel()
                    {
                        RequestTypeId = (int)RequestType.CombinedVacationsRequests,
                        RequestTypeName = IsRtl ? "طلب اجازة الفروع " : "Branches Vacation Request",
                        RequestTypeCount = combinedVacationsRequestCount,
                        NotifSignCountAction = "Index",
                        NotifSignCountController = "ClientVacationsRequestSignature",
                        NotifSignCountArea = "WorkFlow"
                    });
                }
                //PromotionRequest
                var promotionRequestSignatureRepository = new PromotionRequestSignatureRepository(BranchAppConnection, CurrentLanguage);
                // Same pattern as the vacation block, with the promotion repository's cross-branch
                // overload.
                int promotionRequestCount = promotionRequestSignatureRepository.GetCountByUser(CurrentUser.UserCode, ClientCode, CurrentUser.SelectedBranchId, AppConnectionString);
                if (promotionRequestCount > 0)
                {
                    // Routes to ClientPromotionsRequestSignature and is appended after the
                    // vacation extra, again outside the descending sort.
                    result.WorkFlowRequestTypesList.Add(new WorkFlowRequestTypeNotificationModel()
                    {
                        RequestTypeId = (int)RequestType.PromotionRequest,
                        RequestTypeName = IsRtl ? "طلب ترقية الفروع " : "Branches Promotion Request",
                        RequestTypeCount = promotionRequestCount,
                        NotifSignCountAction = "Index",
                        NotifSignCountController = "ClientPromotionsRequestSignature",
                        NotifSignCountArea = "WorkFlow"
                    });
                }
            }
            // Per-type entries come first, sorted by count, followed by up to two branch-wide
            // entries in fixed order.
            return result;
        }

        /// <summary>
        /// الحصول على ملفات المعاملات القابلة للفتح من الأتسرف
        /// </summary>
        /// <param name="myAuthoritiesIdz">صلاحيات المستخدم</param>
        /// <returns></returns>
        public static ActiveTransactionsModel GetActiveInOutTransactions(List<int> myAuthoritiesIdz)
        {
            // The repository is constructed before the authority check, so even the early-return
            // path creates it.
            var acDashboardRepository = new ACDashboardRepository(BranchAppConnection, CurrentLanguage);
            // The guard tests CurrentUser.UserAuthorities, not the myAuthoritiesIdz argument. When
            // the user's authorities are null, an empty transaction list is returned and no query
            // runs.
            if (CurrentUser.UserAuthorities is null)
                return new ActiveTransactionsModel() { ActiveTransactions = new List<TransactionModel>() };
            // Otherwise the passed id list goes to the repository unchanged, and its result
            // becomes ActiveTransactions.
            return new ActiveTransactionsModel()
            {
                ActiveTransactions = acDashboardRepository.GetActiveInOutTransactions(myAuthoritiesIdz)
            };
        }

        /// <summary>
        /// الحصول على متغيرات عدادات اشعارات الاستفسارات على المعاملات
        /// </summary>
        /// <returns></returns>
        public static EnquiryNotificationModel GetEnquiryTransactionNotifications()
        {
            // A new repository is created on each call, with the branch connection and the current
            // language.
            var notificationRepository = new NotificationRepository(CommonHelper.BranchAppConnection, CommonHelper.CurrentLanguage);
            // One count query keyed by the current user's code.
            int totalCount = notificationRepository.GetEnquiryTransactionNotificationCount(CurrentUser.UserCode);
            // Only TotalCount is set on the returned model.
            return new EnquiryNotificationModel()
            {
                TotalCount = totalCount
            };
        }

        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetAllowedExtensions() => new string[]
        {
             ".tif", ".tiff", ".jpg", ".jpeg", ".png", ".doc", ".docx", ".xls", ".xlsx",
              ".ppt", ".pptx", ".msg", ".txt", ".pdf", ".csv", ".rar", ".zip",
              ".mp3", ".mp4", ".vtt", ".rpt", ".dwg"
        };
        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetAllowedViedoSubTitle() => new string[]
        {
            ".vtt"
        };
        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetAllowedOrientationExtensions() => new string[]
        {
            ".pdf", ".mp4", ".ppt", ".pptx"
        };

        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetAllowedExcelExtensions() => new string[]
        {
            ".xls",".xlsx"
        };

        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetImagePdfExcelAllowedExtensions() => new string[]
        {
            ".jpg", ".jpeg", ".png",  ".pdf",".xls",".xlsx"
        };
        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetAllowedImages() => new string[]
        {
            ".jpg", ".jpeg", ".png",
        };
        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetImagePdfAllowedExtensions() => new string[]
        {
            ".jpg", ".jpeg", ".png",  ".pdf"
        };

        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetPdfAllowedExtensions() => new string[]
        {
            ".pdf"
        };

        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetAllowedCvExtensions() => new string[]
        {
            ".jpg", ".jpeg", ".png",".doc",".docx",".pdf"
        };

        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetAllowedReortExtensions() => new string[]
        {
            ".rpt", ".trdx"
        };
        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetAllowedArchiveExtensions() => new string[]
        {
            ".jpg", ".jpeg", ".png", ".doc", ".docx",".xls",".xlsx",".ppt",".pptx", ".txt",".pdf"
        };
        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetImagePdfAndWordAllowedExtensions() => new string[]
        {
            ".jpg", ".jpeg", ".png",  ".pdf", ".doc", ".docx"
        };
        /// <summary>
        /// الحصول على الملفات التى تم السماح برفعها
        /// </summary>
        /// <returns> قائمة بصيغ الملفات المسموحة</returns>
        public static string[] GetArchiveCorpAllowedExtensions() => new string[]
        {
            ".tif", ".tiff", ".jpg", ".jpeg", ".png", ".doc", ".docx", ".xls", ".xlsx",
            ".ppt", ".pptx", ".msg", ".txt", ".pdf", ".csv", ".rar", ".zip",
            ".mp3", ".mp4", ".vtt", ".rpt", ".dwg"
        };


        /// <summary>
        /// A composite format string for String.Format. "hh" is the 12-hour hour, so 14:30 renders
        /// as "02:30".
        /// </summary>
        public static string DateTimeFormatGr => "{0:yyyy-MM-dd hh:mm}";
        /// <summary>
        /// Date only, year first, with no time part.
        /// </summary>
        public static string DateFormatGr => "{0:yyyy-MM-dd}";
        /// <summary>
        /// "n2" gives two decimals with group separators from the current culture, so 1234.5
        /// becomes "1,234.50" under English cultures.
        /// </summary>
        public static string DoubleFormatGr => "{0:n2}";
        /// <summary>
        /// Like the extension getters above it, this builds a new array on each call, so a caller
        /// can change its copy without affecting others. The single entry is ".Bak" with a capital
        /// B, so exact-case comparisons will not match ".bak".
        /// </summary>
        public static string[] GetAllowedFile()
        {
            return new string[]
            {
                ".Bak"
            };
        }

        /// <summary>
        /// Sizes run in ascending order from 5 to 5000. A new array is created on every call.
        /// </summary>
        public static int[] GetGridPageSizes()
        {
            return new int[] { 5, 10, 15, 20, 50, 100, 250, 500, 1000, 2000, 3000, 4000, 5000 };
        }

        /// <summary>
        /// Default grid page size.
        /// </summary>
        public static int GetGridPageCount()
        {
            return 10;
        }
        /// <summary>
        /// Alternate page size for grids that show 20 rows.
        /// </summary>
        public static int GetGridPageCount20()
        {
            return 20;
        }
        /// <summary>
        /// Returns 100 rows per page.
        /// </summary>
        public static int GetGridPageCountAC()
        {
            return 100;
        }

        /// <summary>
        /// The number of pager buttons, returned as a constant.
        /// </summary>
        public static int GetGridButtonsCount()
        {
            return 5;
        }

        /// <summary>
        /// The names below are returned verbatim. Anything that looks them up by string must change
        /// together with them.
        /// </summary>
        public static string SaveRequestWindow => "saveRequestWindow";

        /// <summary>
        /// Grid name for workflow request lists.
        /// </summary>
        public static string GridNameWFRequest => "gridContainer";

        /// <summary>
        /// Grid name for workflow signature lists, kept distinct from the request grid.
        /// </summary>
        public static string GridNameWFSignature => "gridContainerWfSignature";

        /// <summary>
        /// Grid name for the change-signature grid.
        /// </summary>
        public static string GridNameChangeSignature => "gridChangeSignature";

        /// <summary>
        /// A property despite its Get prefix: 5 * 1024 * 1024 = 5,242,880 bytes.
        /// </summary>
        public static int GetMaxFileSize => 5 * 1024 * 1024;


        #region Lookups
        /// <summary>
        /// اولاد
        /// </summary>
        /// <returns>
        /// نعم
        /// لا  
        /// </returns>
        public static List<LookupModel> GetBooleanTypes()
        {
            // Yes is 1 and No is 0. GetBooleanTypesStartWithOne uses 2 for No, so saved values
            // must be read back through the same list.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = CommonRes.Yes },
                new LookupModel(){LookupCode = 0, LookupName = CommonRes.No  }
            };
        }

        /// <summary>
        /// Password-status codes 0 to 4. Stored statuses must use these numbers, because the labels
        /// are attached to them only here.
        /// </summary>
        public static List<LookupModel> GetRandomPasswordStatus()
        {
            // Labels are read from resource classes at call time rather than cached here; this
            // holds for every lookup builder in the region.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 0, LookupName = SecurityUserRes.RandomPasswordHasNotBeenSentPreviously  },
                new LookupModel(){LookupCode = 1, LookupName =  SecurityUserRes.PasswordNotPreviouslySet  },
                new LookupModel(){LookupCode = 2, LookupName =  SecurityUserRes.PasswordSetForAdmin   },
                new LookupModel(){LookupCode = 3, LookupName =  SecurityUserRes.LoggedInPasswordChanged  },
                new LookupModel(){LookupCode = 4, LookupName = SecurityUserRes.FailedToSendResetEmail  }
             };
        }

        /// <summary>
        /// Three outcome codes starting at 1. There is no zero entry.
        /// </summary>
        public static List<LookupModel> GetKillerQuestionStatus()
        {
            // Codes 1, 2 and 3 pair with the compatible, incompatible and not-exist messages.
            return new List<LookupModel>()
            {

                new LookupModel(){LookupCode = 1, LookupName = CommonRes.MsgCompatible   },
                new LookupModel(){LookupCode = 2, LookupName = CommonRes.MsgInCompatible  },
                new LookupModel(){LookupCode = 3, LookupName = CommonRes.MsgNotExist  }
            };
        }

        /// <summary>
        /// Codes 1 to 3 for day, hour and minute. GetRepetitionPeriod reuses code 1 for day but
        /// gives 2 and 3 to month and year.
        /// </summary>
        public static List<LookupModel> GetDurationTypes()
        {
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = CommonRes.MsgDay  },
                new LookupModel(){LookupCode = 2, LookupName = CommonRes.MsgHour },
                new LookupModel(){LookupCode = 3, LookupName = CommonRes.MsgMinute }
            };
        }

        /// <summary>
        /// Four stage codes. GetStagesApplyForJobTypes below is the same list without code 4.
        /// </summary>
        public static List<LookupModel> GetEvaluationStageTypes()
        {
            // Code 4 adds the killer-question stage on top of the three shared codes.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = DashboardRes.MsgAcceptedInJobs   },
                new LookupModel(){LookupCode = 2, LookupName = DashboardRes.MsgRejectedInJobs  },
                new LookupModel(){LookupCode = 3, LookupName = DashboardRes.MsgNoActionYet  },
                new LookupModel(){LookupCode = 4, LookupName = DashboardRes.MsgkillerQuestionInJobs  }
            };
        }

        /// <summary>
        /// Same codes and labels as the first three entries of GetEvaluationStageTypes.
        /// </summary>
        public static List<LookupModel> GetStagesApplyForJobTypes()
        {
            // Returns codes 1 to 3 only.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = DashboardRes.MsgAcceptedInJobs   },
                new LookupModel(){LookupCode = 2, LookupName = DashboardRes.MsgRejectedInJobs  },
                new LookupModel(){LookupCode = 3, LookupName = DashboardRes.MsgNoActionYet  }
            };
        }

        /// <summary>
        /// Two codes: 1 for has offers, 2 for no offers.
        /// </summary>
        public static List<LookupModel> GetCandidateOfferTypes()
        {
            // A fresh two-item list on each call.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = DashboardRes.MsgHaveOffersInJobs   },
                new LookupModel(){LookupCode = 2, LookupName = DashboardRes.MsgNotHaveOffersInJobs  }
            };
        }

        /// <summary>
        /// Code 3 shares the no-action-yet label used by the evaluation stage lists.
        /// </summary>
        public static List<LookupModel> GetCandidateHireTypes()
        {
            // Codes 1 to 3 for hired, not hired and no action.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = DashboardRes.MsgHiredInJobs   },
                new LookupModel(){LookupCode = 2, LookupName = DashboardRes.MsgNotHiredInJobs  },
                new LookupModel(){LookupCode = 3, LookupName = DashboardRes.MsgNoActionYet  }
            };
        }

        /// <summary>
        /// Codes 1 and 2 for normal and confidential.
        /// </summary>
        public static List<LookupModel> GetConfidentialityDegrees()
        {
            // A fresh list on each call.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = CommonRes.MsgNormal   },
                new LookupModel(){LookupCode = 2, LookupName = CommonRes.MsgConfidential  },
            };
        }

        /// <summary>
        /// Three authority codes, with 3 as the catch-all Other.
        /// </summary>
        public static List<LookupModel> GetAuthorityKinds()
        {
            // Labels come from the common resources.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = CommonRes.MsgCEO   },
                new LookupModel(){LookupCode = 2, LookupName = CommonRes.MsgAC  },
                new LookupModel(){LookupCode = 3, LookupName = CommonRes.MsgOther  }
            };
        }

        /// <summary>
        /// Centred on the fixed year 1990, not on the current year.
        /// </summary>
        public static List<LookupModel> GetBirthYears()
        {
            // Collected into a list that grows at both ends.
            List<LookupModel> items = new List<LookupModel>();
            // The centre entry, whose code doubles as the base for the loop arithmetic.
            LookupModel lookup = new LookupModel { LookupCode = 1990, LookupName = "1990" };
            // Added first, so it ends up in the middle after the loop.
            items.Add(lookup);
            // Read back from the lookup code, so changing the literal above moves the whole range.
            int currentYear = lookup.LookupCode;

            // Runs for i = 1 to 29, adding one year below and one above each time. That gives 59
            // entries, from 1961 to 2019.
            for (int i = 1; i < 30; i++)
            {
                // Names use the invariant culture so the digits do not follow the UI culture.
                lookup = new LookupModel { LookupCode = currentYear - i, LookupName = (currentYear - i).ToString(CultureInfo.InvariantCulture) };
                // Inserting at index 0 keeps the earlier years ahead of 1990, so the list stays
                // ascending.
                items.Insert(0, lookup);

                // Later years are appended at the end.
                lookup = new LookupModel { LookupCode = currentYear + i, LookupName = (currentYear + i).ToString(CultureInfo.InvariantCulture) };
                // After the loop the list runs 1961, 1962 … 2019.
                items.Add(lookup);
            }

            // Returned in ascending order.
            return items;
        }

        /// <summary>
        /// Covers the current year and the nine before it.
        /// </summary>
        public static List<LookupModel> GetYearsToCurrent(bool isDescending = false)
        {
            // An empty list filled below.
            List<LookupModel> items = new List<LookupModel>();

            // Uses local time, not UTC.
            int year = System.DateTime.Now.Year;
            // The current year's lookup, named with invariant digits.
            LookupModel lookup = new LookupModel { LookupCode = year, LookupName = year.ToString(CultureInfo.InvariantCulture) };
            // Added first; earlier years are then inserted ahead of it.
            items.Add(lookup);
            // Base for the subtraction in the loop.
            int currentYear = lookup.LookupCode;

            // i = 1..9 adds nine earlier years, for ten entries in total.
            for (int i = 1; i < 10; i++)
            {
                // Each earlier year, named with invariant digits.
                lookup = new LookupModel { LookupCode = currentYear - i, LookupName = (currentYear - i).ToString(CultureInfo.InvariantCulture) };
                // Front insertion keeps the list ascending from Y-9 to Y.
                items.Insert(0, lookup);
            }

            // With isDescending the list is re-sorted into a new list running Y down to Y-9.
            // Otherwise the ascending list is returned as built.
            return isDescending ? items.OrderByDescending(x => x.LookupCode).ToList() : items;
        }

        /// <summary>
        /// Offers every year from the SyncYear setting up to the current year, in the branch's
        /// calendar.
        /// </summary>
        public static List<LookupModel> GetYears()
        {
            // Filled by the loop below.
            List<LookupModel> items = new List<LookupModel>();

            // The Hijri date is computed from UTC now on every call, even when the Gregorian
            // branch is taken. The Gregorian year comes from local time, so the two can disagree
            // at a year boundary.
            string HijriDate = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            // Gregorian year from local time.
            int year = System.DateTime.Now.Year;
            LookupModel lookup = new LookupModel { LookupCode = year, LookupName = year.ToString(CultureInfo.InvariantCulture) };

            

            // Chooses the calendar for the upper bound.
            if (IsHijri)
            {

               
                // The first four characters of the converted date give the Hijri year, in the same
                // layout GetHijriYear reads.
                year = Convert.ToInt32(HijriDate.Substring(0, 4));

            }
            else
            {
               
                // Gregorian year from local time.
                year = System.DateTime.Now.Year;
            }

            // SyncYear is parsed with Convert.ToInt32. In Hijri mode it is compared with a Hijri
            // year, so the setting must be stored in the same calendar the branch uses.
            int yearsTo = Convert.ToInt32(GetConfigParameter("SyncYear").ConfigValue);

            // Inclusive on both ends. SyncYear 2020 with year 2024 gives five entries, 2020 to
            // 2024. A SyncYear above the current year gives an empty list.
            for (int i = yearsTo; i <= year; i++)
            {
                // Code and name are both the year itself.
                lookup = new LookupModel { LookupCode = i, LookupName = i.ToString(CultureInfo.InvariantCulture) };
                // Appended in ascending order.
                items.Add(lookup);
            }

            // Returned ascending from SyncYear.
            return items;
        }


        /// <summary>
        /// Returns the current year plus countNextYear following years. The default of 5 gives six
        /// entries.
        /// </summary>
        public static List<LookupModel> GetNextYears(int countNextYear = 5)
        {
            // Filled in ascending order.
            List<LookupModel> items = new List<LookupModel>();

            // Uses local time and always the Gregorian calendar, whatever IsHijri says.
            int year = System.DateTime.Now.Year;
            // The current year's lookup, named with invariant digits.
            LookupModel lookup = new LookupModel { LookupCode = year, LookupName = year.ToString(CultureInfo.InvariantCulture) };
            // The current year is always present, even when countNextYear is 0 or negative.
            items.Add(lookup);
            // Base for the additions in the loop.
            int currentYear = lookup.LookupCode;

            // i runs from 1 to countNextYear inclusive. A value of 2 adds Y+1 and Y+2.
            for (int i = 1; i <= countNextYear; i++)
            {
                // Each later year, named with invariant digits.
                lookup = new LookupModel { LookupCode = currentYear + i, LookupName = (currentYear + i).ToString(CultureInfo.InvariantCulture) };
                // Appended, so the list stays ascending.
                items.Add(lookup);
            }

            // From Y to Y+countNextYear.
            return items;
        }

        /// <summary>
        /// الموسم 
        /// </summary>
        /// <returns></returns>
        public static List<LookupModel> GetYearForWorkBySeason()
        {
            // Filled with one season label per start year.
            List<LookupModel> items = new List<LookupModel>();
            // Converted from UTC now, in the same way as GetYears.
            string HijriDate = DateUtilities.ConvertDateToHijri(DateTime.UtcNow, 0);
            // Gregorian year from local time.
            int year = System.DateTime.Now.Year;
            // This initial lookup is overwritten inside the loop before it is added.
            LookupModel lookup = new LookupModel { LookupCode = year, LookupName = year.ToString(CultureInfo.InvariantCulture) };
                        
            // Chooses the calendar for the upper bound.
            if (IsHijri)
            {               

                // The Hijri year from the first four characters.
                year = Convert.ToInt32(HijriDate.Substring(0, 4));

            }
            else
            {
                // Gregorian year from local time.
                year = System.DateTime.Now.Year;
            }

            // SyncYear is the first season's start year, in the same calendar as the bound above.
            int yearsTo = Convert.ToInt32(GetConfigParameter("SyncYear").ConfigValue);

            // The bound is exclusive, so the season that starts in the current year is left out.
            // SyncYear 2021 with year 2024 yields three seasons.
            for (int i = yearsTo; i < year; i++)
            {
                // A copy of i used only to compute the end year.
                int increment = i;
                // The code is the start year and the name is "start - start+1". With the values
                // above that gives "2021 - 2022", "2022 - 2023" and "2023 - 2024".
                lookup = new LookupModel { LookupCode = i, LookupName = i.ToString(CultureInfo.InvariantCulture) + " - " + (increment + 1).ToString(CultureInfo.InvariantCulture) };
                // Appended, so the seasons stay in ascending order.
                items.Add(lookup);
            }

            // Empty when SyncYear is at or above the current year.
            return items;
        }

        /// <summary>
        /// Offers the months of the to-date's year, up to its month, but only when that year is
        /// later than the from-date's year.
        /// </summary>
        public static List<LookupModel> GetNextYearMonths(DateTime  fromDate, DateTime toDate)
        {
            // Only the from-date's year matters; its month is never read.
            var yearFrom = fromDate.Year;
            // Upper month bound, taken from toDate.
            var monthTo = toDate.Month; 
            // Year of the to-date, compared against the from-date's year below.
            var yearTo = toDate.Year;
            // Assigned only after the early-return check.
            List<int> monthLst;

            // In Hijri mode both years and the upper month are recomputed in the Hijri calendar
            // from the same two dates.
            if (IsHijri)
            {
                // Converts the from-date to a Hijri string.
                var currentFromDate = DateUtilities.ConvertDateToHijri(fromDate, 0);
                // Hijri year of the from-date.
                yearFrom = GetHijriYear(currentFromDate);

                // Converts the to-date to a Hijri string.
                var currentToDate = DateUtilities.ConvertDateToHijri(toDate, 0);
                // Hijri month of the to-date.
                monthTo = GetHijriMonth(currentToDate);
                // Hijri year of the to-date.
                yearTo = GetHijriYear(currentToDate);                
            }

            // Same-year or reversed ranges return an empty list.
            if (yearTo == yearFrom || yearTo < yearFrom)
                return new List<LookupModel>();

            // Built only when the to-date falls in a later year.
            monthLst = new List<int>();

            // Collects months 1 through monthTo. For a from-date in month 11 of one year and a
            // to-date in month 3 of the next, that is 1, 2, 3.
            for (int i = 1; i <= monthTo; i++)
            {
                // Month numbers are collected here and matched against GetMonths below.
                monthLst.Add(i);
            }

            // Filters GetMonths by code, so the names follow the active calendar while the codes
            // stay 1 to 12.
            return GetMonths().Where(p => monthLst.Contains(p.LookupCode)).ToList();
        }


        /// <summary>
        /// Lists month numbers for a date range, then maps them to names through GetMonths.
        /// </summary>
        public static List<LookupModel> GetYearMonths(DateTime fromDate, DateTime toDate)
        {
            // Start month.
            var monthFrom = fromDate.Month;
            // Start year.
            var yearFrom = fromDate.Year;
            // End month.
            var monthTo = toDate.Month;
            // End year.
            var yearTo = toDate.Year;

            // In Hijri mode all four parts are recomputed from the Hijri forms of both dates.
            if (IsHijri)
            {
                // Converts the from-date to a Hijri string.
                var currentFromDate = DateUtilities.ConvertDateToHijri(fromDate, 0);
                // Hijri month of the from-date.
                monthFrom = GetHijriMonth(currentFromDate);
                // Hijri year of the from-date.
                yearFrom = GetHijriYear(currentFromDate);

                // Converts the to-date to a Hijri string.
                var currentToDate = DateUtilities.ConvertDateToHijri(toDate, 0);
                // Hijri month of the to-date.
                monthTo = GetHijriMonth(currentToDate);
                // Hijri year of the to-date.
                yearTo = GetHijriYear(currentToDate);                
            }

            // The list starts with the months before the start month.
            List<int> monthLst = new List<int>();
            // Adds months 1 to monthFrom-1. For a start in month 3 that is 1 and 2.
            for (int i = 1; i < monthFrom; i++)
            {
                // Each earlier month number.
                monthLst.Add(i);
            }
            // The branch depends only on whether both dates fall in the same year.
            if (yearFrom == yearTo)
            {
                // In the same year, months from the start month to the end month are added. Start
                // 3 and end 6 give 1, 2 plus 3 to 6, so 1 to 6. Start 8 and end 5 add nothing here
                // and give 1 to 7.
                for (int i = monthFrom; i <= monthTo; i++)
                {
                    // Appended after the earlier months.
                    monthLst.Add(i);
                }
            }
            else
            {
                // Across years, the list runs from the start month to 12, so together with the
                // earlier months all twelve are returned.
                for (int i = monthFrom; i <= 12; i++)
                {
                    // Months up to 12.
                    monthLst.Add(i);
                }
            }           

            // Maps the collected numbers to month lookups in the active calendar, in GetMonths
            // order.
            return GetMonths().Where(p => monthLst.Contains(p.LookupCode)).ToList();
        }
        /// <summary>
        /// Both calendars use codes 1 to 12, so stored month numbers do not depend on the calendar
        /// setting; only the names change.
        /// </summary>
        public static List<LookupModel> GetMonths()
        {
            // IsHijri selects the Hijri month names. Otherwise the Gregorian names are returned.
            if (IsHijri)
                return new List<LookupModel>()
                {
                    new LookupModel(){LookupCode = 1, LookupName = CommonRes.Moharram },
                    new LookupModel(){LookupCode = 2, LookupName = CommonRes.Safar   },
                    new LookupModel(){LookupCode = 3, LookupName = CommonRes.Rabialawwal  },
                    new LookupModel(){LookupCode = 4, LookupName = CommonRes.RabiAlThani  },
                    new LookupModel(){LookupCode = 5, LookupName = CommonRes.JumadaAlAwwal  },
                    new LookupModel(){LookupCode = 6, LookupName = CommonRes.JumadaAlThani  },
                    new LookupModel(){LookupCode = 7, LookupName = CommonRes.Rajab  },
                    new LookupModel(){LookupCode = 8, LookupName = CommonRes.Shaaban  },
                    new LookupModel(){LookupCode = 9, LookupName = CommonRes.Ramadan  },
                    new LookupModel(){LookupCode = 10, LookupName = CommonRes.Shawwal  },
                    new LookupModel(){LookupCode = 11, LookupName = CommonRes.DhualQidah  },
                    new LookupModel(){LookupCode = 12, LookupName = CommonRes.DhualHijjah  }
                };
            else
                return new List<LookupModel>()
                {
                    new LookupModel(){LookupCode = 1, LookupName = CommonRes.January   },
                    new LookupModel(){LookupCode = 2, LookupName =  CommonRes.February  },
                    new LookupModel(){LookupCode = 3, LookupName =  CommonRes.March  },
                    new LookupModel(){LookupCode = 4, LookupName =  CommonRes.April  },
                    new LookupModel(){LookupCode = 5, LookupName =  CommonRes.May  },
                    new LookupModel(){LookupCode = 6, LookupName =  CommonRes.June  },
                    new LookupModel(){LookupCode = 7, LookupName =  CommonRes.July  },
                    new LookupModel(){LookupCode = 8, LookupName =  CommonRes.August  },
                    new LookupModel(){LookupCode = 9, LookupName =  CommonRes.September  },
                    new LookupModel(){LookupCode = 10, LookupName =  CommonRes.October  },
                    new LookupModel(){LookupCode = 11, LookupName =  CommonRes.November  },
                    new LookupModel(){LookupCode = 12, LookupName =  CommonRes.December  }
                };
        }

        /// <summary>
        /// Hours 0 to 23 for a dropdown.
        /// </summary>
        public static List<LookupModel> GetHoursDay()
        {
            // Filled by the loop below.
            List<LookupModel> items = new List<LookupModel>();
            // Covers 0 to 23 inclusive.
            for (int i = 0; i < 24; i++)
            {
                // The name is the plain number without padding, so hour 7 reads "7", not "07".
                LookupModel item = new LookupModel()
                {
                    LookupCode = i,
                    LookupName = i.ToString()
                };
                // Appended, so the list runs from 0 to 23.
                items.Add(item);
            }

            // Always 24 entries.
            return items;

        }

        /// <summary>
        /// Quarter codes 1 to 4.
        /// </summary>
        public static List<LookupModel> GetSeasonsYear()
        {
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = CommonRes.FirstQuarterOfYear  },
                new LookupModel(){LookupCode = 2, LookupName =  CommonRes.SecondQuarterOfYear},
                new LookupModel(){LookupCode = 3, LookupName =  CommonRes.ThirdQuarterOfYear},
                new LookupModel(){LookupCode = 4, LookupName =  CommonRes.FourthQuarterOfYear}
             };
        }

        /// <summary>
        /// Code 0 is requests and code 1 is cancellation requests.
        /// </summary>
        public static List<LookupModel> GetRequestType()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 0, LookupName = WFCommonRes.Requests },
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.RequestsCancel }
            };
        }

        /// <summary>
        /// Codes 1 to 3 choose which salary figure a loan depends on.
        /// </summary>
        public static List<LookupModel> GetLoanDependOnType()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.MsgSalaryItems },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.MsgTotalSalary },
                new LookupModel() { LookupCode = 3, LookupName = WFCommonRes.standerNet }
            };
        }

        /// <summary>
        /// Codes 1 to 3 for monthly, yearly and remaining-contract-months salary.
        /// </summary>
        public static List<LookupModel> GetLoanPercentFromSalaryType()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.MsgSalaryMonthly },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.MsgSalaryYearly },
                new LookupModel() { LookupCode = 3, LookupName = WFCommonRes.MsgSalaryMonthsRemainingContract }
            };
        }

        /// <summary>
        /// Group by section (1) or by employee (2).
        /// </summary>
        public static List<LookupModel> GetGroupByTypes()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.SectionLabel },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.EmployeeLabel }
            };
        }

        /// <summary>
        /// Monthly is code 2 here, code 1 in GetAnnualMonthly and code 0 in GetPayway. Each list
        /// has its own codes, so a value must be decoded with the list it was saved from.
        /// </summary>
        public static List<LookupModel> GetLoanType()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.Normal },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.Monthly },
                new LookupModel() { LookupCode = 3, LookupName = WFCommonRes.Annual }
            };
        }

        /// <summary>
        /// Two entries: monthly 1, annual 2.
        /// </summary>
        public static List<LookupModel> GetAnnualMonthly()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.Monthly },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.Annual }
            };
        }

        /// <summary>
        /// Pay-way codes start at 0 for monthly.
        /// </summary>
        public static List<LookupModel> GetPayway()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 0, LookupName = WFCommonRes.Monthly },
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.DailyLabel },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.HourlyLabel }
            };
        }

        /// <summary>
        /// 1 is minutes and 2 is hours, with labels from the policy resources.
        /// </summary>
        public static List<LookupModel> GetTimeType()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = PolicyRes.Minutes },
                new LookupModel() { LookupCode = 2, LookupName = PolicyRes.Hours }
            };
        }

        /// <summary>
        /// Pending 0, approve 1, refuse 2. GetApprovalTypesForRequest keeps the same codes without
        /// pending.
        /// </summary>
        public static List<LookupModel> GetApprovalTypes()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = WFCommonRes.Pending },
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.Approve },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.Refuse }
            };
        }

        /// <summary>
        /// 0 internal, 1 external. GetRecJobStatus uses the same labels with codes 1 and 2.
        /// </summary>
        public static List<LookupModel> GetTransactionKinds()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = CommonRes.MsgInternal },
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgExternal }
            };
        }

        /// <summary>
        /// 0 pending on me, 1 pending on others.
        /// </summary>
        public static List<LookupModel> GetPendingOnKinds()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = CommonRes.MsgPendingOnMe },
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgPendingOnOthers }
            };
        }

        /// <summary>
        /// Integer codes 0 for in and 1 for out. GetInOutValue gives the same labels as the strings
        /// "0" and "1".
        /// </summary>
        public static List<LookupModel> GetDirectionTypes()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = FingerPrintRequestRes.DirectIN },
                new LookupModel() { LookupCode = 1, LookupName = FingerPrintRequestRes.DirectOut }
            };
        }

        /// <summary>
        /// Male 1 and female 2. GetGenderBasedOnZero uses 0 for female.
        /// </summary>
        public static List<LookupModel> GetGender()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.Male },
                new LookupModel() { LookupCode = 2, LookupName = CommonRes.Female }
            };
        }

        /// <summary>
        /// Three vacation-repeat codes, starting at 1.
        /// </summary>
        public static List<LookupModel> GetRepeatVacationType()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgByYearly },
                new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgOneTimeInService },
                new LookupModel() { LookupCode = 3, LookupName = CommonRes.MsgTwoTimeInService }
            };
        }

        /// <summary>
        /// A single option, code 1.
        /// </summary>
        public static List<LookupModel> GetCalcVacationYearlyFrom()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgFromLastVacationDate }
            };
        }

        /// <summary>
        /// LookupName and LookupNameAr are set from the same resource value, so both fields carry
        /// the same text.
        /// </summary>
        public static List<LookupModel> GetLanguage()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupNameAr = CommonRes.MsgArabic, LookupName = CommonRes.MsgArabic },
                new LookupModel() { LookupCode = 2, LookupNameAr = CommonRes.MsgEnglish, LookupName = CommonRes.MsgEnglish },
                new LookupModel() { LookupCode = 3, LookupNameAr = CommonRes.MsgHindi, LookupName = CommonRes.MsgHindi },
                new LookupModel() { LookupCode = 4, LookupNameAr = CommonRes.MsgUrdu, LookupName = CommonRes.MsgUrdu }
            };
        }

        /// <summary>
        /// Male 1, female 0.
        /// </summary>
        public static List<LookupModel> GetGenderBasedOnZero()
        {
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.Male },
                new LookupModel() { LookupCode = 0, LookupName = CommonRes.Female }
            };
        }

        /// <summary>
        /// Parameter type codes 1 to 6. GetCategoryType uses the same codes for the same kinds,
        /// from other resources, and adds 7.
        /// </summary>
        public static List<LookupModel> GetParameterTypes()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgTrueOrFalse },
                new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgIntegerNumber },
                new LookupModel() { LookupCode = 3, LookupName = CommonRes.MsgDecimalNumber },
                new LookupModel() { LookupCode = 4, LookupName = CommonRes.MsgText },
                new LookupModel() { LookupCode = 5, LookupName = CommonRes.MsgDate },
                new LookupModel() { LookupCode = 6, LookupName = CommonRes.MsgMoney }
            };
        }

        /// <summary>
        /// Codes 68 to 81, one per label. GetExpiryNotificationsType returns the same pairs.
        /// </summary>
        public static List<LookupModel> GetExpiryNotificationsCategories()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 68, LookupName = DashboardRes.MsgExpiredProbationPeriod },
                new LookupModel() { LookupCode = 69, LookupName = DashboardRes.MsgContractExpiration },
                new LookupModel() { LookupCode = 70, LookupName = DashboardRes.MsgIdPersonalExpiration },
                new LookupModel() { LookupCode = 71, LookupName = DashboardRes.MsgMilitaryCertificate },
                new LookupModel() { LookupCode = 72, LookupName = DashboardRes.MsgHealthCard },
                new LookupModel() { LookupCode = 73, LookupName = DashboardRes.MsgDrivingLicense },
                new LookupModel() { LookupCode = 74, LookupName = DashboardRes.MsgMedicalInsurance },
                new LookupModel() { LookupCode = 75, LookupName = DashboardRes.MsgRescueCertificate },
                new LookupModel() { LookupCode = 76, LookupName = DashboardRes.MsgSkillTestCertificate },
                new LookupModel() { LookupCode = 77, LookupName = DashboardRes.MsgMarineCertificate },
                new LookupModel() { LookupCode = 78, LookupName = DashboardRes.MsgCriminalInvestigation },
                new LookupModel() { LookupCode = 79, LookupName = DashboardRes.MsgWorkPermissions },
                new LookupModel() { LookupCode = 80, LookupName = DashboardRes.MsgResidenceExpiration },
                new LookupModel() { LookupCode = 81, LookupName = DashboardRes.MsgRetirement }
            };
        }

        /// <summary>
        /// A subset of six codes from the expiry list, keeping the same code and label pairs.
        /// </summary>
        public static List<LookupModel> GetMissedNotificationsCategories()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 72, LookupName = DashboardRes.MsgHealthCard },
                new LookupModel() { LookupCode = 73, LookupName = DashboardRes.MsgDrivingLicense },
                new LookupModel() { LookupCode = 75, LookupName = DashboardRes.MsgRescueCertificate },
                new LookupModel() { LookupCode = 76, LookupName = DashboardRes.MsgSkillTestCertificate },
                new LookupModel() { LookupCode = 77, LookupName = DashboardRes.MsgMarineCertificate },
                new LookupModel() { LookupCode = 79, LookupName = DashboardRes.MsgWorkPermissions }
            };
        }

        /// <summary>
        /// Four distribution levels, codes 1 to 4.
        /// </summary>
        public static List<LookupModel> GetDistributionLevels()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = DashboardRes.Msglocation },
                new LookupModel() { LookupCode = 2, LookupName = DashboardRes.MsgDivisions },
                new LookupModel() { LookupCode = 3, LookupName = DashboardRes.MsgDepartments },
                new LookupModel() { LookupCode = 4, LookupName = DashboardRes.MsgSections }
            };
        }

        /// <summary>
        /// Codes 1 to 3 for active, hired and resignation.
        /// </summary>
        public static List<LookupModel> GetEmployeeStatusType()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = DashboardRes.MsgActive },
                new LookupModel() { LookupCode = 2, LookupName = DashboardRes.MsgHired },
                new LookupModel() { LookupCode = 3, LookupName = DashboardRes.MsgResignation }
            };
        }

        /// <summary>
        /// 1 active, 2 not active, the same as GetStatus.
        /// </summary>
        public static List<LookupModel> GetEmployeeStatus()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.Active },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.NotActive }
            };
        }

        /// <summary>
        /// 1 employee, 2 manager.
        /// </summary>
        public static List<LookupModel> GetEmployeeType()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = DashboardRes.EmployeeLabel },
                new LookupModel() { LookupCode = 2, LookupName = DashboardRes.ManagerLabel }
            };
        }

        /// <summary>
        /// The codes come from DateUtilities.GetDayOfWeek, so they follow that helper's numbering
        /// rather than the DayOfWeek enum's own values. The list order starts on Saturday, and
        /// isShortName switches every label to its short form.
        /// </summary>
        public static List<LookupModel> GetDayOfWeekName(bool isShortName)
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = DateUtilities.GetDayOfWeek(DayOfWeek.Saturday), LookupName = isShortName ? CommonRes.DayOfWeekShortNameSaturday : CommonRes.DayOfWeekNameSaturday },
                new LookupModel() { LookupCode = DateUtilities.GetDayOfWeek(DayOfWeek.Sunday), LookupName = isShortName ? CommonRes.DayOfWeekShortNameSunday : CommonRes.DayOfWeekNameSunday },
                new LookupModel() { LookupCode = DateUtilities.GetDayOfWeek(DayOfWeek.Monday), LookupName = isShortName ? CommonRes.DayOfWeekShortNameMonday : CommonRes.DayOfWeekNameMonday },
                new LookupModel() { LookupCode = DateUtilities.GetDayOfWeek(DayOfWeek.Tuesday), LookupName = isShortName ? CommonRes.DayOfWeekShortNameTuesday : CommonRes.DayOfWeekNameTuesday },
                new LookupModel() { LookupCode = DateUtilities.GetDayOfWeek(DayOfWeek.Wednesday), LookupName = isShortName ? CommonRes.DayOfWeekShortNameWednesday : CommonRes.DayOfWeekNameWednesday },
                new LookupModel() { LookupCode = DateUtilities.GetDayOfWeek(DayOfWeek.Thursday), LookupName = isShortName ? CommonRes.DayOfWeekShortNameThursday : CommonRes.DayOfWeekNameThursday },
                new LookupModel() { LookupCode = DateUtilities.GetDayOfWeek(DayOfWeek.Friday), LookupName = isShortName ? CommonRes.DayOfWeekShortNameFriday : CommonRes.DayOfWeekNameFriday }
            };
        }

        /// <summary>
        /// 1 personal, 2 family.
        /// </summary>
        public static List<LookupModel> GetScholarshipFor()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.MsgPersonal },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.MsgFamily }
            };
        }

        /// <summary>
        /// The same code and label pairs as GetExpiryNotificationsCategories. The two are separate
        /// lists and must be edited together to stay alike.
        /// </summary>
        public static List<LookupModel> GetExpiryNotificationsType()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 68, LookupName = DashboardRes.MsgExpiredProbationPeriod },
                new LookupModel() { LookupCode = 69, LookupName = DashboardRes.MsgContractExpiration },
                new LookupModel() { LookupCode = 70, LookupName = DashboardRes.MsgIdPersonalExpiration },
                new LookupModel() { LookupCode = 71, LookupName = DashboardRes.MsgMilitaryCertificate },
                new LookupModel() { LookupCode = 72, LookupName = DashboardRes.MsgHealthCard },
                new LookupModel() { LookupCode = 73, LookupName = DashboardRes.MsgDrivingLicense },
                new LookupModel() { LookupCode = 74, LookupName = DashboardRes.MsgMedicalInsurance },
                new LookupModel() { LookupCode = 75, LookupName = DashboardRes.MsgRescueCertificate },
                new LookupModel() { LookupCode = 76, LookupName = DashboardRes.MsgSkillTestCertificate },
                new LookupModel() { LookupCode = 77, LookupName = DashboardRes.MsgMarineCertificate },
                new LookupModel() { LookupCode = 78, LookupName = DashboardRes.MsgCriminalInvestigation },
                new LookupModel() { LookupCode = 79, LookupName = DashboardRes.MsgWorkPermissions },
                new LookupModel() { LookupCode = 80, LookupName = DashboardRes.MsgResidenceExpiration },
                new LookupModel() { LookupCode = 81, LookupName = DashboardRes.MsgRetirement }
            };
        }

        /// <summary>
        /// Returns the placeholders that can be appended to a subject line for a template type.
        /// </summary>
        public static List<LookupModel> GetSubjectAppendItems(int? templateTypeCode)
        {
            // The result for a null or unlisted template code stays empty.
            var lookups = new List<LookupModel>();
            // No template code gives an empty list, not an exception.
            if (!templateTypeCode.HasValue)
                return lookups;
            // Template codes are grouped; each group adds its own placeholder codes.
            switch (templateTypeCode.Value)
            {
                // موظف
                case 28:
                case 29:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 47:
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                case 56:
                case 57:
                case 58:
                case 60:
                case 61:
                case 62:
                case 63:
                case 272:
                case 273:
                case 274:
                case 275:
                case 276:
                case 277:
                case 278:
                case 279:
                    // Codes 1 and 2, the employee name in two languages, are the base that every
                    // group adds first.
                    lookups.Add(new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgEmployeeNameAr });
                    // The English employee-name placeholder.
                    lookups.Add(new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgEmployeeNameEn });
                    // This group stops at the two name placeholders.
                    break;
                case 64:
                case 65:
                case 66:
                case 67:
                case 280:
                    // This group also starts with the two name placeholders.
                    lookups.Add(new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgEmployeeNameAr });
                    // The English name again, code 2.
                    lookups.Add(new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgEmployeeNameEn });
                    // Codes 3 and 4 add the vacation type in two languages on top of the names.
                    lookups.Add(new LookupModel() { LookupCode = 3, LookupName = CommonRes.MsgVacationTypeAr });
                    // The English vacation type.
                    lookups.Add(new LookupModel() { LookupCode = 4, LookupName = CommonRes.MsgVacationTypeEn });
                    // This group yields four items: 1, 2, 3 and 4.
                    break;
                case 21:
                case 22:
                case 23:
                case 24:
                case 271:
                    // This group starts with the same base.
                    lookups.Add(new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgEmployeeNameAr });
                    // The English name, code 2.
                    lookups.Add(new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgEmployeeNameEn });
                    // Codes 5 and 6 add the permission type, so the codes go 1, 2, 5, 6 with 3 and
                    // 4 skipped.
                    lookups.Add(new LookupModel() { LookupCode = 5, LookupName = CommonRes.MsgPermissionTypeAr });
                    // The English permission type.
                    lookups.Add(new LookupModel() { LookupCode = 6, LookupName = CommonRes.MsgPermissionTypeEn });
                    // This group yields four items.
                    break;
                // Any other template code falls through with an empty list.
                default:
                    break;
            }
            // Empty, two or four entries depending on the group.
            return lookups;
        }

        /// <summary>
        /// Codes 1 to 3: by type, then by date oldest first, then newest first.
        /// </summary>
        public static List<LookupModel> GetNotificationSortItems()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.NotificationTypeLabel },
                new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgNotificationDateFromOldToNew },
                new LookupModel() { LookupCode = 3, LookupName = CommonRes.MsgNotificationDateFromNewToOld }
            };
        }

        /// <summary>
        /// Codes are not in sequence: create 67, update 85, delete 68. The list order is fixed
        /// here, not sorted by code.
        /// </summary>
        public static List<LookupModel> GetAuditTypes()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 67, LookupName = CommonRes.MsgCreate },
                new LookupModel() { LookupCode = 85, LookupName = CommonRes.MsgUpdate },
                new LookupModel() { LookupCode = 68, LookupName = CommonRes.MsgDelete }
            };
        }

        /// <summary>
        /// 1 before expiry, 2 after expiry, 3 at expiry.
        /// </summary>
        public static List<LookupModel> GetTransactionReminderTimer()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgBeforeTransactionExpiry },
                new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgAfterTransactionExpiry },
                new LookupModel() { LookupCode = 3, LookupName = CommonRes.MsgAtTransactionExpiry }
            };
        }

        /// <summary>
        /// 1 from the export date, 2 from the last reply date.
        /// </summary>
        public static List<LookupModel> GetCalculationOfReminderDuration()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgFromTransactionExportDate },
                new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgFromLastReplyDate }
            };
        }

        /// <summary>
        /// Not a fixed list: it queries the branch database.
        /// </summary>
        public static List<FieldsDataSourceModel> GetFieldsDataSource()
        {
            // A new repository on each call, with the branch connection and the current language.
            var lookupRepository = new LookupRepository(CommonHelper.BranchAppConnection, CommonHelper.CurrentLanguage);
            // Returns whatever the repository returns, unchanged.
            return lookupRepository.GetFieldsDataSource();
        }

        /// <summary></summary>
        /// <returns>
        /// مقروه
        /// غير مقروه
        /// </returns>
        public static List<LookupModel> GetReadingStatuses()
        {
            // Read 1, not read 0.
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgReaded },
                new LookupModel() { LookupCode = 0, LookupName =CommonRes.MsgNotReaded }
            };
        }

        /// <summary>
        /// Exceeded 1, not exceeded 0.
        /// </summary>
        public static List<LookupModel> GetExceededDurations()
        {
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName =CommonRes.MsgExceededDuration },
                new LookupModel() { LookupCode = 0, LookupName = CommonRes.MsgNotExceededDuration }
            };
        }

        /// <summary>
        /// ساعات انتظار / اضافي
        /// </summary>
        /// <returns>
        /// إنتظار
        /// اضافي  
        /// </returns>
        public static List<LookupModel> GetEmployeeOverTimeRequestType()
        {
            // 1 pairs with IsHotelLabel and 2 with IsCasualLabel.
            return new List<LookupModel>{
                                new LookupModel(){LookupCode =1 , LookupName =OverTimeRequestRes.IsHotelLabel},
                                new LookupModel(){LookupCode =2 , LookupName =OverTimeRequestRes.IsCasualLabel}
                            };
        }
        /// <summary></summary>
        /// <returns>
        /// اسم الملف تصاعدي
        /// اسم الملف تنازلي
        /// تاريخ  التعديل  تصاعدي
        /// تاريخ  التعديل   تنازلي
        /// </returns>
        public static List<LookupModel> GetFoldersSortItems()
        {
            // Codes 1 to 4 for name ascending, name descending, modification date ascending and
            // modification date descending.
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = UsersFilesArchiveRes.MsgFolderNameAsc },
                new LookupModel() { LookupCode = 2, LookupName = UsersFilesArchiveRes.MsgFolderNameDesc },
                new LookupModel() { LookupCode = 3, LookupName = UsersFilesArchiveRes.MsgFolderModificationDateAsc },
                new LookupModel() { LookupCode = 4, LookupName = UsersFilesArchiveRes.MsgFolderModificationDateDesc }
            };
        }
        /// <summary> </summary>
        /// <returns>مرفوض   مقبول  الحالة </returns>
        public static List<LookupModel> GetResultStatus()
        {
            // 1 acceptable, 2 rejected, with no not-evaluated entry.
            return new List<LookupModel> {
                                new LookupModel() {LookupCode = 1, LookupName = CandidateApplyingStagesRes.MsgAcceptable},
                                new LookupModel() {LookupCode = 2, LookupName = CandidateApplyingStagesRes.MsgRejected}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// مرفوض
        /// مقبول
        /// لم يتم تقييم
        /// </returns>
        public static List<LookupModel> GetEvaluationStatus()
        {
            // Adds code 0 for not evaluated ahead of the two codes from GetResultStatus.
            return new List<LookupModel> {
                                new LookupModel() {LookupCode = 0, LookupName = CandidateApplyingStagesRes.MsgNotEvaluated},
                                new LookupModel() {LookupCode = 1, LookupName = CandidateApplyingStagesRes.MsgAcceptable},
                                new LookupModel() {LookupCode = 2, LookupName = CandidateApplyingStagesRes.MsgRejected}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// انتهت التقييم
        /// تم بدء التقييم
        /// قيد الاعتماد في الحوافز
        /// انتهت الفترةبحوافز
        /// </returns>
        public static List<LookupModel> GetPeriodStatus()
        {
            // Codes 0 to 3. The list order follows the code order, not the order of the return
            // summary.
            return new List<LookupModel>
            {
                new LookupModel {LookupCode = 0, LookupName = EvaluationTypeRes.MsgStartEvaluation},
                new LookupModel {LookupCode = 1, LookupName = EvaluationTypeRes.MsgPendingForIncentive},
                new LookupModel {LookupCode = 2, LookupName = EvaluationTypeRes.MsgFinishedIncentive},
                new LookupModel {LookupCode = 3, LookupName = EvaluationTypeRes.MsgFinished}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// ممتاز ,جيد جدا, جيد, مقبول, ضعيف
        /// </returns>
        public List<LookupModel> GetCompetencyTypes()
        {
            // Code 1 is weak and code 5 is excellent, so a higher code means a better rating. This
            // is an instance method, unlike the rest of the class.
            return new List<LookupModel>{
                                new LookupModel() { LookupCode = 1, LookupName =  WFCommonRes.MsgWeak},
                                new LookupModel() { LookupCode = 2, LookupName =  WFCommonRes.MsgAcceptable},
                                new LookupModel() { LookupCode = 3, LookupName =  WFCommonRes.MsgGood},
                                new LookupModel() { LookupCode = 4, LookupName =  WFCommonRes.MsgVeryGood},
                                new LookupModel() {LookupCode = 5, LookupName = WFCommonRes.MsgExcellent}
                            };
        }

        /// <summary>
        /// Refuse (code 1) is only offered to users flagged IsSST, and it is added last, after
        /// code 2.
        /// </summary>
        public static List<LookupModel> GetSignatureTurns()
        {
            // Pending 0 and not pending 2 are in every result.
            var result = new List<LookupModel>() {
                                new LookupModel() {LookupCode = 0, LookupName = WFCommonRes.Pending},
                                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.NotPending
                                }
            };
            // Per-user check, read from CurrentUser on each call.
            if (CurrentUser.IsSST)
                result.Add(new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.Refuse });
            // Two entries normally, three for IsSST users.
            return result;
        }

        /// <summary></summary>
        /// <returns>
        /// لكل فرد و لكل مجموعة
        /// لكل مجموعة
        /// </returns>
        public static List<LookupModel> GetServiceChargeRatesTypes()
        {
            // 1 per individual or group, 2 per group.
            return new List<LookupModel> {
                         new LookupModel(){LookupCode = 1, LookupName =  DashboardRes.MsgPerForG },
                         new LookupModel(){LookupCode = 2, LookupName =  DashboardRes.MsgPerForNG }
                     };
        }

        /// <summary></summary>
        /// <returns>
        /// الموظفون النشطون للرواتب
        /// الموظفون المعينون للرواتب
        /// الإستقالة دون تسويه
        /// الإستقالة مع تسويه
        /// </returns>
        public static List<LookupModel> GetEmployeeSalaryStatisticsTypes()
        {
            // Codes 1 to 4 for the salary statistics categories.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = DashboardRes.MsgActiveEmployeesForSalary },
                new LookupModel(){LookupCode = 2, LookupName =  DashboardRes.MsgHiredEmployeesForSalary },
                new LookupModel(){LookupCode = 3, LookupName =  DashboardRes.MsgResignationWithOutAdjustment },
                new LookupModel(){LookupCode = 4, LookupName =  DashboardRes.MsgResignationWithAdjustment }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// سئ
        /// جيد
        /// </returns>
        public static List<LookupModel> GetReferenceStatus()
        {
            // 1 good, 2 bad.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName =  NewHireRequestRes.MsgGood },
                new LookupModel(){LookupCode = 2, LookupName =  NewHireRequestRes.MsgBad }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// يساوى	
        /// لا يساوى	
        /// يكون واحد من هذه القيم	
        /// لا يكون واحد من هذه القيم	
        /// أقل	
        /// أقل من أو يساوى	
        /// أكبر من	
        /// أكبر من أو يساوى	
        /// شريحة حسابية	
        /// خارج شريحة حسابية
        /// </returns>
        public static List<LookupModel> GetOperator()
        {
            // Ten comparison operators. Codes 3 and 4 are set membership and 9 and 10 are range
            // checks, so those expect more than one operand.
            return new List<LookupModel>
            {
                new LookupModel(){LookupCode = 1, LookupName = BudgetItemRes.MsgIsEqual},
                new LookupModel(){LookupCode = 2, LookupName = BudgetItemRes.MsgIsNotEqual},
                new LookupModel(){LookupCode = 3, LookupName = BudgetItemRes.MsgIsOneOf},
                new LookupModel(){LookupCode = 4, LookupName = BudgetItemRes.MsgIsNotOneOf},
                new LookupModel(){LookupCode = 5, LookupName = BudgetItemRes.MsgIsLessThan},
                new LookupModel(){LookupCode = 6, LookupName = BudgetItemRes.MsgIsLessThanOrEqual},
                new LookupModel(){LookupCode = 7,LookupName = BudgetItemRes.MsgIsGreaterThan},
                new LookupModel(){LookupCode = 8, LookupName = BudgetItemRes.MsgIsGreaterThanOrEqual},
                new LookupModel(){LookupCode = 9, LookupName = BudgetItemRes.MsgIsBetween},
                new LookupModel(){LookupCode = 10, LookupName = BudgetItemRes.MsgIsNotBetween}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// ليست مصممة
        /// مصممة
        /// تم حسابها
        /// الميزانية مغلقة
        /// </returns>
        public static List<LookupModel> GetBudgetItemSaveStatus()
        {
            // Status codes go up in steps of 10: 0 temporary, 10 configured, 20 calculated, 30
            // closed.
            return
                new List<LookupModel>
                {
                    new LookupModel {LookupCode = 0, LookupName = BudgetItemRes.MsgBudgetItemTemp},
                    new LookupModel {LookupCode = 10, LookupName = BudgetItemRes.MsgConfigured},
                    new LookupModel {LookupCode = 20, LookupName = BudgetItemRes.MsgCalculated},
                    new LookupModel {LookupCode = 30, LookupName = BudgetItemRes.MsgClosed}
                };
        }

        /// <summary></summary>
        /// <returns>
        /// بناءً على نطاق الراتب
        /// بناءً على بند الميزانية
        /// من برنامج اكسل
        /// أخرى
        /// </returns>
        public static List<LookupModel> GetBudgetItemCalculationMethod()
        {
            // Four calculation methods, codes 1 to 4, where 4 is Other.
            return new List<LookupModel>
            {
                new LookupModel() {LookupCode = 1, LookupName = BudgetItemRes.MsgBasedOnSalaryBand},
                new LookupModel() {LookupCode = 2, LookupName = BudgetItemRes.MsgBasedOnBudgetItems},
                new LookupModel() {LookupCode = 3, LookupName = BudgetItemRes.MsgFromExcelSheet},
                new LookupModel() {LookupCode = 4, LookupName = BudgetItemRes.MsgOther}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// التكلفة الفعلية
        /// نطاق الراتب
        /// </returns>
        public static List<LookupModel> GetBudgetItemCompareType()
        {
            // 1 actual cost, 2 salary band.
            return new List<LookupModel>
            {
                new LookupModel() {LookupCode = 1, LookupName = BudgetItemRes.BudgetItemCompareTypeActualCost},
                new LookupModel() {LookupCode = 2, LookupName = BudgetItemRes.BudgetItemCompareTypeSalaryBand}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// بدون تعديل
        /// زيادة بمبلغ ثابت
        /// نسبة مئوية
        /// زيادة بنسبة مئوية
        /// مبلغ ثابت
        /// </returns>
        public static List<LookupModel> GetBudgetItemEffectType()
        {
            // Five effect codes. 2 and 4 are increases by an amount or a percentage; 3 and 5 are a
            // plain percentage or a fixed amount.
            return new List<LookupModel>
            {
                new LookupModel(){LookupCode = 1, LookupName = BudgetItemRes.MsgNoChange},
                new LookupModel(){LookupCode = 2, LookupName = BudgetItemRes.MsgIncreaseFixedAmount},
                new LookupModel(){LookupCode = 3, LookupName = BudgetItemRes.MsgPercentage},
                new LookupModel(){LookupCode = 4, LookupName = BudgetItemRes.MsgIncreasePercentage},
                new LookupModel(){LookupCode = 5, LookupName = BudgetItemRes.MsgFixedAmount}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// نهاية العقد
        /// نهاية الميزانية
        /// </returns>
        public static List<LookupModel> GetBudgetItemCalculationDateType()
        {
            // 1 end of contract, 2 end of budget.
            return new List<LookupModel>
            {
                new LookupModel() {LookupCode = 1, LookupName = BudgetItemRes.MsgEndOfContract},
                new LookupModel() { LookupCode = 2, LookupName = BudgetItemRes.MsgEndOfBudget}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// شهري
        /// يومي
        /// </returns>
        public static List<LookupModel> GetCostEntryType()
        {
            // 1 monthly, 2 daily.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = BudgetActualCostRes.MsgMonthly},
                new LookupModel() {LookupCode = 2, LookupName = BudgetActualCostRes.MsgDaily}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// منتهية
        /// منتهية
        /// </returns>
        public static List<LookupModel> GetExpiryNotificationsSearchType()
        {
            // 1 expired, 2 missed.
            return new List<LookupModel>
            {
                new LookupModel() {LookupCode = 1, LookupName =  DashboardRes.MsgExpired},
                new LookupModel() { LookupCode = 2, LookupName =  DashboardRes.MsgMissed}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// التكلفة الفعلية
        /// نطاق الراتب
        /// </returns>
        public static List<LookupModel> GetBudgetDashboardCompareType()
        {
            // Built from the user's privileges rather than a fixed list. Only 12048 and 12049
            // survive the filter, in the order they appear in UserPrivileges, and each one maps to
            // the actual-salary or standard-salary label. A user with neither gets an empty list;
            // privileges 12049, 5, 12048 give the standard entry first, then the actual one.
            return CurrentUser.UserPrivileges.Where(p => p == 12048 || p == 12049)
                    .Select(p => new LookupModel
                    {
                        LookupCode = p,
                        LookupName = p == 12048
                            ? BudgetActualCostRes.BudgetDashboardCompareActualSalary
                            : BudgetActualCostRes.BudgetDashboardCompareStandardSalary
                    }).ToList();
        }

        /// <summary></summary>
        /// <returns>
        /// مبلغ
        /// رصيد
        /// كلاهما
        /// </returns>
        public static List<LookupModel> GetAllowanceType()
        {
            // 0 money, 1 balance, 2 both. GetOverTimeAllowanceType reuses these codes.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = CompensationAllowanceTypeRes.Mony },
                new LookupModel() { LookupCode = 1, LookupName = CompensationAllowanceTypeRes.Balance },
                new LookupModel() { LookupCode = 2, LookupName = CompensationAllowanceTypeRes.MoneyAndBalance }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// بقسط
        /// بدون قسط
        /// </returns>
        public static List<LookupModel> GetInstallmentTypes()
        {
            // 1 with installment, 2 without.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = LoanTypeRes.MsgWithInstallment },
                new LookupModel() { LookupCode = 2, LookupName = LoanTypeRes.MsgWithOutInstallment }
            };
        }

        /// <summary></summary>
        /// <param name="workingByMoneyAndBalance">If set to true, then another option (MoneyAndBalance) will be added</param>
        /// <returns>
        /// مبلغ
        /// رصيد
        /// كلاهما
        /// </returns>
        public static List<LookupModel> GetOverTimeAllowanceType(bool workingByMoneyAndBalance)
        {
            // Money 0 and balance 1 are present in every result.
            var lookups = new List<LookupModel>
            {
                new LookupModel {LookupCode = 0, LookupName = CompensationAllowanceTypeRes.Mony},
                new LookupModel {LookupCode = 1, LookupName = CompensationAllowanceTypeRes.Balance}
            };

            // With false the list is 0 and 1. With true, code 2 is appended, giving 0, 1, 2.
            if (workingByMoneyAndBalance)
                lookups.Add(new LookupModel { LookupCode = 2, LookupName = CompensationAllowanceTypeRes.MoneyAndBalance });

            // Two or three entries.
            return lookups;
        }

        /// <summary></summary>
        /// <returns>
        /// الحضور
        /// رصيد إجازة
        /// وجود تصريح
        /// </returns>
        public static List<LookupModel> GetOvertimeDependOnType()
        {
            // 0 attendance, 1 vacation time, 2 mission permission.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = OverTimeRequestRes.DependOnAttendanceLabel },
                new LookupModel() { LookupCode = 1, LookupName = OverTimeRequestRes.DependOnVacationTimeLabel },
                new LookupModel() { LookupCode = 2, LookupName = OverTimeRequestRes.DependOnMissionpermissionLabel }
            };
        }

        /// <summary>
        /// Reuses the overtime labels, but mission permission moves from code 2 to code 1.
        /// </summary>
        public static List<LookupModel> GetCompensationReqForADayOfRestDependOn()
        {
            // Two entries, without the vacation-time option.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = OverTimeRequestRes.DependOnAttendanceLabel },
                new LookupModel() { LookupCode = 1, LookupName = OverTimeRequestRes.DependOnMissionpermissionLabel }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// يجب أن تكتمل ساعات العمل
        /// لا يجب أن تكتمل ساعات العمل
        /// ساعات عمل فعلية
        /// </returns>
        public static List<LookupModel> GetWorkingHourExchange()
        {
            // Codes 1 to 3 for how working hours are exchanged.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = CompensationAllowanceTypeRes.MsgWorkingHoursMustBeCompleted },
                new LookupModel() { LookupCode = 2, LookupName = CompensationAllowanceTypeRes.MsgWorkingHoursMustNotBeCompleted },
                new LookupModel() { LookupCode = 3, LookupName = CompensationAllowanceTypeRes.MsgActualWorkingHours }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// قرض شهري
        /// قرض سنوي
        /// </returns>
        public static List<LookupModel> LoanCategoryType()
        {
            // Three codes: 1 default, 2 monthly, 3 annual.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = LoanTypeRes.DefaultLoanLabel },
                new LookupModel() { LookupCode = 2, LookupName = LoanTypeRes.MonthlyLoanLabel },
                new LookupModel() { LookupCode = 3, LookupName = LoanTypeRes.AnnualLoanLabel }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// المالية للموظفين
        /// الشؤون المالية
        /// </returns>
        public static List<LookupModel> GetFinancialPaymentTypeRelated()
        {
            // 1 employee finance, 2 HR finance.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = FinancialPaymentTypeRes.FinancialPaymentForEmployees },
                new LookupModel() { LookupCode = 2, LookupName = FinancialPaymentTypeRes.FinancialPaymentForHR }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// يتعلق بالموظف
        /// يتعلق بالشؤون المالية
        /// يتعلق بالكل
        /// </returns>
        public static List<LookupModel> GetCostCenterRelated()
        {
            // 1 employee, 2 HR, 3 all.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = CostCenterRes.RelatedToEmployeeLabel},
                new LookupModel() { LookupCode = 2, LookupName = CostCenterRes.RelatedToHRLabel},
                new LookupModel() { LookupCode = 3, LookupName = CostCenterRes.RelatedToAllLabel}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// إدارة الجهة
        /// الوظيفة
        /// </returns>
        public static List<LookupModel> GetAuthorityType()
        {
            // 1 department, 2 section.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = AuthorityRes.DepartmentResLabel},
                new LookupModel() { LookupCode = 2, LookupName = AuthorityRes.SectionLabel}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// ااسم كامل
        /// اسم القسم
        /// </returns>
        public static List<LookupModel> GetViewInOrganisationChart() => new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = OrganizationCategoryRes.FullName},
                new LookupModel() { LookupCode = 1, LookupName = OrganizationCategoryRes.Nickname}
            };

        /// <summary></summary>
        /// <returns>
        /// حسب النسبة
        /// حسب عدد أقل موظفين
        /// </returns>
        public static List<LookupModel> GetMinStaffEvalType()
        {
            // 0 by percentage, 1 by count.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = EvaluationTypeRes.Percentage },
                new LookupModel() { LookupCode = 1, LookupName = EvaluationTypeRes.CountLabel }
            };
        }

        /// <summary>
        /// 1 daily, 2 hourly, 3 amount.
        /// </summary>
        public static List<LookupModel> GetCalculatedByType()
        {
            // Reuses the daily and hourly labels that GetPayway maps to 1 and 2, so both lists use
            // the same codes for them.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.DailyLabel },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.HourlyLabel },
                new LookupModel() { LookupCode = 3, LookupName = WFCommonRes.AmountLabel }
            };
        }

        /// <summary>
        /// 0 festivals, 1 weekend.
        /// </summary>
        public static List<LookupModel> GetVacationType() => new List<LookupModel>
            { 
                new LookupModel() {LookupCode = 0, LookupName = CompensationAllowanceTypeRes.Festivals},
                new LookupModel() {LookupCode = 1, LookupName = CompensationAllowanceTypeRes.Weekend}
            };

        /// <summary>
        /// The codes match GetApprovalTypes, without pending.
        /// </summary>
        public static List<LookupModel> GetApprovalTypesForRequest() => new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.Approve },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.Refuse }
            };

        /// <summary></summary>
        /// <returns>
        /// نظام القانون المصري
        /// نظام السعودية 		
        /// </returns>
        public static List<LookupModel> GetLawType() => new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = OvertimeTypeRes.EgyptionLaw },
                new LookupModel() { LookupCode = 2, LookupName = OvertimeTypeRes.AnotherLaw }
            };

        /// <summary></summary>
        /// <returns>
        /// الشهر
        /// السنة
        /// مدة عقد العمل
        /// </returns>
        public static List<LookupModel> GetMaxRequestCountType()
        {
            // 1 month, 2 year, 3 work duration.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = BonusTypeRes.MsgMonth },
                new LookupModel() { LookupCode = 2, LookupName = BonusTypeRes.MsgYear },
                new LookupModel() { LookupCode = 3, LookupName = BonusTypeRes.MsgDurationWork }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// مبلغ ثابت
        /// مبلغ من - إلى حسب الراتب
        /// </returns>
        public static List<LookupModel> GetBonusType() => new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = BonusTypeRes.MsgFixed },
                new LookupModel() { LookupCode = 2, LookupName = BonusTypeRes.MsgMaxLimit }
            };

        /// <summary></summary>
        /// <returns>
        /// قسم مفتوح
        /// قسم مغلق
        /// جميع الأقسام
        /// </returns>
        public static List<LookupModel> GetSectionStatus()
        {
            // 0 open, 1 closed, 2 all sections.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = CommonRes.MsgOpenedSection },
                new LookupModel() { LookupCode = 1, LookupName = CommonRes.MsgClosedSection },
                new LookupModel() { LookupCode = 2, LookupName = CommonRes.MsgAllSection }
            };
        }

        /// <summary>
        /// Seven attendance point categories.
        /// </summary>
        public static List<LookupModel> GetPointCategory()
        {
            // Codes 1 to 7. Codes 6 and 7 are fingerprint entry and exit.
            return new List<LookupModel>
            {
                new LookupModel() {LookupCode = 1, LookupName = AttendancePointSetupRes.PointVacationLabel},
                new LookupModel() {LookupCode = 2, LookupName = AttendancePointSetupRes.PointPenaltyLabel},
                new LookupModel() {LookupCode = 3, LookupName = AttendancePointSetupRes.PointTimePermissionLabel},
                new LookupModel() {LookupCode = 4,LookupName = AttendancePointSetupRes.PointComeLateMinuteLabel},
                new LookupModel() {LookupCode = 5, LookupName = AttendancePointSetupRes.PointShortMinuteLabel},
                new LookupModel() {LookupCode = 6, LookupName = AttendancePointSetupRes.FingerprintEntryLabel},
                new LookupModel() {LookupCode = 7, LookupName = AttendancePointSetupRes.FingerprintExitLabel}
            };
        }

        /// <summary>
        /// Field data types. Codes 1 to 6 line up with GetParameterTypes, and 7 adds password.
        /// </summary>
        public static List<LookupModel> GetCategoryType()
        {
            // Labels come from the location resources.
            return new List<LookupModel>{
                                new LookupModel() {LookupCode = 1,LookupName = LocationRes.Bool},
                                new LookupModel() {LookupCode = 2,LookupName = LocationRes.Integer},
                                new LookupModel() {LookupCode = 3,LookupName = LocationRes.Decimal},
                                new LookupModel() {LookupCode = 4,LookupName = LocationRes.String},
                                new LookupModel() {LookupCode = 5,LookupName = LocationRes.Date},
                                new LookupModel() {LookupCode = 6,LookupName = LocationRes.Dropdown},
                                new LookupModel() { LookupCode = 7,LookupName = LocationRes.Password}
              };
        }

        /// <summary></summary>
        /// <returns>
        /// إسم الموظف
        /// إسم السستم
        /// </returns>
        public static List<LookupModel> GetDisplayUserNameType()
        {
            // 1 from employees, 2 from users.
            return new List<LookupModel>
            {
                new LookupModel{LookupCode = 1, LookupName = RequestTypeRes.FromEmployees},
                new LookupModel{LookupCode = 2, LookupName = RequestTypeRes.FromUsers}
            };
        }
        /// <summary></summary>
        /// <returns>
        /// ناشط علمي
        /// ناشط علمي آخر 		
        /// </returns>
        public static List<LookupModel> GetBeneficiaryType()
        {
            // Two beneficiary codes, 1 and 2.
            return new List<LookupModel>()
            {
                new LookupModel() { LookupCode = 1, LookupName = ScientificActivityRequestRes.NULabel },
                new LookupModel() { LookupCode = 2, LookupName = ScientificActivityRequestRes.OtherLabel }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// رقم
        /// </returns>
        public static List<LookupModel> GetCalculationNumber()
        {
            // Builds the options 1..N, where N comes from the ClosingTransactionNumber setting.
            List<LookupModel> items = new List<LookupModel>();
            // Parsed with Convert.ToInt32, so a non-numeric setting throws FormatException.
            int count = Convert.ToInt32(CommonHelper.GetConfigParameter("ClosingTransactionNumber").ConfigValue);
            // Zero or negative gives an empty list.
            if (count > 0)
            {
                // Inclusive upper bound: 3 gives 1, 2, 3.
                for (int i = 1; i <= count; i++)
                {
                    // Code and name are both the number.
                    LookupModel item = new LookupModel
                    {
                        LookupCode = i,
                        LookupName = i.ToString()
                    };
                    // Appended in ascending order.
                    items.Add(item);
                }
            }
            // Empty or 1..N.
            return items;
        }

        /// <summary>
        /// Codes 0 to 2 for default, bonus and increase.
        /// </summary>
        public static List<LookupModel> GetAppraisalCategoryNatureType() => new List<LookupModel>
            {
                new LookupModel() {LookupCode = 0, LookupName = AppraisalCategoryRes.DefaultLabel },
                new LookupModel() {LookupCode = 1, LookupName = AppraisalCategoryRes.PonusLabel},
                new LookupModel() {LookupCode = 2, LookupName = AppraisalCategoryRes.IncreaseLabel}
            };

        /// <summary></summary>
        /// <returns>
        /// الوظيفة
        /// القسم
        /// الجنسية
        /// مدينة العمل 
        /// نوع العقد
        /// </returns>
        public static List<LookupModel> GetMappingTable() => new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = MappingDataRes.PositionLabel},
                new LookupModel() { LookupCode = 2, LookupName = MappingDataRes.SectionLabel},
                new LookupModel() { LookupCode = 5, LookupName = MappingDataRes.NationalityLabel},
                new LookupModel() { LookupCode = 6, LookupName = MappingDataRes.CitiesLabel},
                new LookupModel() { LookupCode = 7, LookupName = MappingDataRes.ContractLabel}
            };

        /// <summary> </summary>
        /// <returns>عربي وانجليزي- انجليزي - عربي الاسم</returns>
        public static List<LookupModel> GetCardLanguage()
        {
            // Names are fixed strings, not resources, and both language fields are set. Code 3
            // means both languages.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = "Arabic", LookupNameAr =  "عربى"},
                new LookupModel() {LookupCode = 2, LookupName = "English", LookupNameAr =   "إنجليزى"},
                new LookupModel() {LookupCode = 3,LookupName = "Two Language",LookupNameAr = "عربى وإنجليزى"},
            };
        }


        /// <summary>
        /// The same labels as GetTransactionKinds, but with codes 1 and 2 instead of 0 and 1.
        /// </summary>
        public static List<LookupModel> GetRecJobStatus()
        {
            // Internal is code 1 here.
            return new List<LookupModel>
            {
                new LookupModel(){LookupCode = 1, LookupName = CommonRes.MsgInternal},
                new LookupModel(){LookupCode = 2, LookupName = CommonRes.MsgExternal}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// يوم
        /// شهر	
        /// سنة
        /// </returns>
        public static List<LookupModel> GetRepetitionPeriod()
        {
            // 1 day, 2 month, 3 year.
            return new List<LookupModel>
            {
                new LookupModel{ LookupCode = 1, LookupName = CommonRes.MsgDay},
                new LookupModel{ LookupCode = 2, LookupName = CommonRes.MsgMonth},
                new LookupModel{ LookupCode = 3, LookupName = CommonRes.MsgYear}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// بعد التوقيع
        /// قبل التوقيع	
        /// </returns>
        public static List<LookupModel> GetRequsetPrint()
        {
            // 1 after signature, 2 before signature.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = WFCommonRes.LabelAfterSignature },
                new LookupModel() { LookupCode = 2, LookupName = WFCommonRes.LableBeforeSignature }
            };
        }

        /// <summary>
        /// The codes are 0, 1, 3, 5 and 6, with gaps, so a saved status must be matched by code,
        /// not by position.
        /// </summary>
        public static List<LookupModel> GetTransactionEnquiryReplyStatus()
        {
            // Labels come from the transaction resources.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = TransactionRes.EnquiryPending},
                new LookupModel() { LookupCode = 1, LookupName = TransactionRes.PendingLabel },
                new LookupModel() { LookupCode = 3, LookupName = TransactionRes.EnquiryCEOApprov},
                new LookupModel() { LookupCode = 5, LookupName = TransactionRes.EnquiryPenalty},
                new LookupModel() { LookupCode = 6, LookupName = TransactionRes.EnquiryClose}
            };
        }

        /// <summary>
        /// Fills EmailSettings from configuration, in one of two ways.
        /// </summary>
        public static EmailSettings GetEmailSettings(string connection, bool isOnline)
        {
            // All seven settings are assigned on both paths.
            var result = new EmailSettings();
            // When isOnline is true the settings are read from the given connection. Otherwise
            // they come through GetConfigParameter.
            if (isOnline)
            {
                // The language is fixed to English here and does not follow CurrentLanguage.
                var configParameterRepository = new ConfigParameterRepository(connection, Languages.English);
                // Category 1 must hold every mail key read below.
                var configParameters = configParameterRepository.GetByCategory(1);
                // Single throws if a key is missing or appears more than once in the category.
                result.HostName = configParameters.Single(p => p.ConfigKey == "MailHost").ConfigValue;
                // Sender address.
                result.FromAddress = configParameters.Single(p => p.ConfigKey == "FromAddress").ConfigValue;
                // Mail account user name.
                result.UserName = configParameters.Single(p => p.ConfigKey == "MailUserName").ConfigValue;
                // Copied as stored.
                result.Password = configParameters.Single(p => p.ConfigKey == "MailPassword").ConfigValue;
                // Must be numeric, or Convert.ToInt32 throws FormatException.
                result.PortNumber = Convert.ToInt32(configParameters.Single(p => p.ConfigKey == "MailPort").ConfigValue);
                // Display name of the sender.
                result.DisplayName = configParameters.Single(p => p.ConfigKey == "MailSenderName").ConfigValue;
                // Convert.ToBoolean accepts only "True" or "False" in any casing; a value such as
                // "1" throws FormatException.
                result.EnableSsl = Convert.ToBoolean(configParameters.Single(p => p.ConfigKey == "MailIsEnableSSL").ConfigValue);
            }
            else
            {
                // The same keys, read one at a time from the cached branch configuration.
                result.HostName = CommonHelper.GetConfigParameter("MailHost").ConfigValue;
                // Sender address.
                result.FromAddress = CommonHelper.GetConfigParameter("FromAddress").ConfigValue;
                // Mail account user name.
                result.UserName = CommonHelper.GetConfigParameter("MailUserName").ConfigValue;
                // Copied as stored.
                result.Password = CommonHelper.GetConfigParameter("MailPassword").ConfigValue;
                // The same numeric rule as the online path.
                result.PortNumber = Convert.ToInt32(CommonHelper.GetConfigParameter("MailPort").ConfigValue);
                // Display name of the sender.
                result.DisplayName = CommonHelper.GetConfigParameter("MailSenderName").ConfigValue;
                // The same "True"/"False" rule as the online path.
                result.EnableSsl = Convert.ToBoolean(CommonHelper.GetConfigParameter("MailIsEnableSSL").ConfigValue);
            }
            // Fully populated on either path.
            return result;
        }

        /// <summary></summary>
        /// <returns>
        /// تم رفضه
        /// تم تعيينه
        /// </returns>
        public static List<LookupModel> GetHiredStatus()
        {
            // 0 refused, 1 hired.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 0, LookupName = RecruitJobCandidatesRes.MsgIsRefused},
                new LookupModel() {LookupCode = 1, LookupName = RecruitJobCandidatesRes.MsgIsHired}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// ar 
        /// en 
        /// </returns>
        public static List<LookupModel> GetLang()
        {
            // Uses LookUpCodeStr, not LookupCode. The "ar" value matches the culture name that
            // IsRtl tests.
            return new List<LookupModel>
            {
                new LookupModel() { LookUpCodeStr = "ar", LookupName = SecurityUserRes.MsgArLang },
                new LookupModel() { LookUpCodeStr = "en", LookupName = SecurityUserRes.MsEnLang }
            };
        }

        /// <summary></summary>
        /// <returns>
        /// الأقسام
        /// الإدارات
        /// الشعب
        /// المواقع الجغرافية
        /// </returns>
        public static List<LookupModel> GetEvaluationGroup()
        {
            // Codes 1 to 4 for section, department, division and location.
            return new List<LookupModel>
            {
                          new LookupModel(){LookupCode = 1, LookupName = CommonRes.MsgSection},
                          new LookupModel(){LookupCode = 2, LookupName = CommonRes.MsgDepartment},
                          new LookupModel(){LookupCode = 3, LookupName = CommonRes.MsgDivison},
                          new LookupModel(){LookupCode = 4, LookupName = CommonRes.MsgLocation}
                      };
        }

        /// <summary>
        /// 1 WhatsApp, 2 real-time.
        /// </summary>
        public static List<LookupModel> GetNotificationServiceLogSendBy()
        {
            // Labels come from the employee notification resources.
            return new List<LookupModel>{
                          new LookupModel(){LookupCode = 1, LookupName = EmployeeNotificationRes.WhatsAppNotification },
                          new LookupModel(){LookupCode = 2, LookupName = EmployeeNotificationRes.RealTimeNotification }
                      };
        }
        /// <summary>
        /// 1 blocked, 2 not blocked.
        /// </summary>
        public static List<LookupModel> GetBlockEvaluateStatus()
        {
            // A fresh list on each call.
            return new List<LookupModel>{
                 new LookupModel(){LookupCode = 1, LookupName = EmployeeEvaluationRes.MsgBlockEvaluate},
                 new LookupModel(){LookupCode = 2, LookupName = EmployeeEvaluationRes.MsgNotBlockEvaluate}
             };
        }
        /// <summary>
        /// 1 evaluated, 2 not evaluated.
        /// </summary>
        public static List<LookupModel> GetEvaluateStatus()
        {
            return new List<LookupModel>{
                 new LookupModel(){LookupCode = 1, LookupName = EmployeeEvaluationRes.MsgEvaluated},
                 new LookupModel(){LookupCode = 2, LookupName = EmployeeEvaluationRes.MsgNotEvaluated}
             };
        }

        /// <summary>
        /// 0 pending, 1 published, 2 closed.
        /// </summary>
        public static List<LookupModel> GetStatusCoursePlan()
        {
            return new List<LookupModel>{
                 new LookupModel(){LookupCode = 0, LookupName = CommonRes.Pending},
                 new LookupModel(){LookupCode = 1, LookupName = CommonRes.Published},
                 new LookupModel(){LookupCode = 2, LookupName =CommonRes.ClosedLabel}
             };
        }

        /// <summary>
        /// 1 internal trainer, 2 external trainer.
        /// </summary>
        public static List<LookupModel> GetIsTrainer()
        {
            return new List<LookupModel>{
                 new LookupModel(){LookupCode = 1, LookupName = TrainingRes.CoursePlanRes.InternalTrainerCodeLabel},
                 new LookupModel(){LookupCode = 2, LookupName = TrainingRes.CoursePlanRes.ExternalTrainerCodeLabel}
             };
        }

        /// <summary>
        /// 1 all, 2 working hours, 3 monthly effects.
        /// </summary>
        public static List<LookupModel> GetRelatedRequest()
        {
            return new List<LookupModel>{
                 new LookupModel(){LookupCode = 1, LookupName = WFCommonRes.AllLabel},
                 new LookupModel(){LookupCode = 2, LookupName = WFCommonRes.RequestWorkingHoursLabel},
                 new LookupModel(){LookupCode = 3, LookupName = WFCommonRes.RequestMonthlyEffectsLabel}
             };
        }

        /// <summary>
        /// Entitlements are 1 and deductions are -1. The only negative code in the region.
        /// </summary>
        public static List<LookupModel> GetBandSystemEffect()
        {
            return new List<LookupModel>{
                 new LookupModel(){LookupCode = 1, LookupName = WFCommonRes.EntitlementsLabel},
                 new LookupModel(){LookupCode = -1, LookupName =WFCommonRes.DeductionsLabel},
             };
        }
        /// <summary>
        /// 1 per year, 2 per month, 3 per service period.
        /// </summary>
        public static List<LookupModel> GetRepeatLoan()
        {
            return new List<LookupModel>{
            new LookupModel{LookupCode = 1, LookupName = LoanTypeRes.RepeatLoanYearLabel},
            new LookupModel(){LookupCode = 2, LookupName = LoanTypeRes.RepeatLoanMonthLabel},
            new LookupModel(){LookupCode = 3, LookupName = LoanTypeRes.RepeatLoanServicePeriodLabel}
            };
        }

        /// <summary>
        /// 1 documented, 0 undocumented.
        /// </summary>
        public static List<LookupModel> GetDocumented()
        {
            return new List<LookupModel>{
                new LookupModel{LookupCode = 1, LookupName = RenewContractRequestRes.LabelDocumented},
                new LookupModel{LookupCode = 0, LookupName = RenewContractRequestRes.LabelUndocumented}
            };
        }

        /// <summary></summary>
        /// <returns>
        /// موظف
        /// إبن
        /// إبنة
        /// زوجة	
        /// أخ
        /// </returns>
        public static List<LookupModel> GetHealthInsuranceTypeFamily()
        {
            // Codes 1 to 5 for employee, son, daughter, wife and brother.
            return new List<LookupModel>
            {
                new LookupModel() { LookupCode = 1, LookupName = PersonalRes.PersonalCommonRes.labelEmployee },
                new LookupModel() { LookupCode = 2, LookupName = PersonalRes.PersonalCommonRes.labelSon },
                new LookupModel() { LookupCode = 3, LookupName = PersonalRes.PersonalCommonRes.labelDaughter },
                new LookupModel() { LookupCode = 4, LookupName = PersonalRes.PersonalCommonRes.labelWife },
                new LookupModel() { LookupCode = 5, LookupName = PersonalRes.PersonalCommonRes.labelBrother }
            };
        }
        /// <summary>
        /// 0 unlimited, 1 default amount, 2 rule-based.
        /// </summary>
        public static List<LookupModel> GetBalanceCalculateType()
        {
            return new List<LookupModel>
            {
                new LookupModel(){LookupCode = 0, LookupName = PersonalRes.PersonalCommonRes.LabelUnlimited },
                new LookupModel(){LookupCode = 1, LookupName = PersonalRes.PersonalCommonRes.LabelDefaultAmount },
                new LookupModel(){LookupCode = 2, LookupName = PersonalRes.PersonalCommonRes.LabelCalculatedAccordingToSpecifiRules }
            };
        }

        /// <summary>
        /// The same codes and labels as GetEmployeeStatus.
        /// </summary>
        public static List<LookupModel> GetStatus()
        {
            return new List<LookupModel>{
                 new LookupModel(){LookupCode = 1, LookupName = WFCommonRes.Active},
                 new LookupModel(){LookupCode = 2, LookupName = WFCommonRes.NotActive}
             };
        }

        /// <summary>
        /// Yes 1 and No 2, unlike GetBooleanTypes where No is 0.
        /// </summary>
        public static List<LookupModel> GetBooleanTypesStartWithOne()
        {

            // Labels come from the common resources.
            return new List<LookupModel>()
            {
                new LookupModel(){LookupCode = 1, LookupName = CommonRes.Yes },
                new LookupModel(){LookupCode = 2, LookupName = CommonRes.No}
            };
        }

		/// <summary></summary>
		/// <returns>
		/// خروج
		/// دخول
		/// </returns>
		public static List<LookupModel> GetInOutValue()
        {

            // String codes "0" and "1" in LookUpCodeStr. LookupCode is not set here.
            return new List<LookupModel>()
            {
                new LookupModel(){LookUpCodeStr = "0", LookupName = FingerPrintRequestRes.DirectIN },
                new LookupModel(){LookUpCodeStr = "1", LookupName = FingerPrintRequestRes.DirectOut}
            };
        }

        #endregion
    }
}
