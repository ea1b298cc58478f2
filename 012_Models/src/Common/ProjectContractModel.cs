using System;
using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>Project Contract Model, as the workflow web API takes and returns it.</summary>
    public partial class ProjectContractModel
    {
    }
}
