using System;
using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>Basis Quick Search Model, as the workflow web API takes and returns it.</summary>
    public partial class BasisQuickSearchModel
    {
    }
}
