using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Permission Req Detail Emp Info Dto, as the workflow web API takes and returns it.</summary>
    public partial class PermissionReqDetailEmpInfoDto
    {
    }
}
