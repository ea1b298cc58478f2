using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using Models.Base;
using Models.Logging;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// Log a list of logging models of a screen in the logging database, dated logDate (the record's own date)
        /// or, when it is null, the client's current time.
        /// </summary>
        protected void LogAsync(HttpRequestBase request, int userCode, SystemMenus systemMenuCode, List<LoggingModel> loggingList, string connectionString,
                 string loggingConnectionString, DateTime? logDate)
        {
            try
            {
                var user = new SecurityUserRepository(connectionString, CurrentLanguage).GetById(userCode);
                string ipAddress = "";
                string hostname = "";
                try
                {
                    ipAddress = request.ServerVariables["remote_addr"] ?? request.UserHostAddress;
                    hostname = request.Browser.IsMobileDevice ? "Mobile" : Dns.GetHostName();
                }
                catch (Exception)
                {
                }
                var auditingDataRepository = new AuditingDataRepository(loggingConnectionString, Languages.English);
                foreach (LoggingModel log in loggingList)
                {
                    auditingDataRepository.Log(new AuditDataModel
                    {
                        AuditType = log.AuditType,
                        Remarks = log.Remarks,
                        RemarksAr = log.RemarksAr,
                        OldEntity = log.OldEntity,
                        NewEntity = log.NewEntity,
                        UserCode = userCode,
                        MenuCode = (int)systemMenuCode,
                        LogDate = logDate ?? GetClientDateTime(DateTime.UtcNow),
                        UserDescription = user?.Name,
                        UserDescriptionAr = user?.Arabic_Name,
                        MenuDescription = systemMenuCode.ToString(),
                        MenuDescriptionAr = systemMenuCode.ToString(),
                        IPAddress = ipAddress,
                        UserNameWin = hostname,
                    }, (int)systemMenuCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Log Async", false);
            }
        }
    }
}
