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
        /// LogAsync for a background thread: everything comes from the values taken on the request thread (the request,
        /// user, connections, branch), nothing from the session. Errors go to the thread-safe log of the branch.
        /// </summary>
        protected void LogAsyncThread(HttpRequestBase request, int userCode, SystemMenus systemMenuCode, List<LoggingModel> loggingList, string connectionString,
                 string loggingConnectionString, string appConnectionString, int branchId)
        {
            try
            {
                var user = new SecurityUserRepository(connectionString, Languages.English).GetById(userCode);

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
                        LogDate = DateTime.Now,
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
                LogInterface.WriteLogThread(ex.ToString(), LogInterface.LogCategory.Error, "Log Async", appConnectionString, branchId, userCode);
            }
        }
    }
}
