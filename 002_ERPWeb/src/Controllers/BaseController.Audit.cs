using System;
using Models.Base;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// The audit record of an action on a stored record by the current user at the client's time: its
        /// modification half, or its creation half for an action that adds one (a copy).
        /// </summary>
        protected CreateModifyModel FillAuditProperty(CreateModifyModel.FillOptions option = CreateModifyModel.FillOptions.Modify)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            return CreateModifyModel.FillAuditProperty(clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, option);
        }
    }
}
