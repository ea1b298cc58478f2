using System.Collections.Generic;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The kinds of action asked of an authority receiving a transaction (table AC_ActionType).</summary>
    public class ActionTypeRepository : AdminCommTableRepository<ActionTypeModel>
    {
        public ActionTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string Table => "AC_ActionType";

        protected override string CodeColumn => "ActionTypeCode";

        /// <summary>-1: a transaction was sent to an authority for this action.</summary>
        protected override (string Table, string Column, int Result)[] UsedBy => new[] { ("AC_TransactionAuthority", "ActionTypeCode", -1) };

        public List<ActionTypeModel> GetActionTypes() => GetAllByName();
    }
}
