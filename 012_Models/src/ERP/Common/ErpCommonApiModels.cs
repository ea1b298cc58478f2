using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.ERP.Common
{
    /// <summary>The financial branch, as the general ledger API takes and returns it.</summary>
    public partial class FinancialBranchModel
    {
    }

    /// <summary>The follow list, as the general ledger API takes and returns it.</summary>
    public partial class FollowListModel
    {
    }

    /// <summary>The general preparation, as the general ledger API takes and returns it.</summary>
    public partial class GeneralPreparationModel
    {
    }
}
