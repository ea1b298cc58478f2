using System.Collections.Generic;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The priority degrees of the transactions with the time allowed to answer (table AC_PriorityDegree).</summary>
    public class PriorityDegreeRepository : AdminCommTableRepository<PriorityDegreeModel>
    {
        public PriorityDegreeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        protected override string Table => "AC_PriorityDegree";

        protected override string CodeColumn => "PriorityDegreeCode";

        protected override string[] Columns => new[] { "Name", "Arabic_Name", "Duration", "DurationType" };

        /// <summary>-1: a transaction has this priority.</summary>
        protected override (string Table, string Column, int Result)[] UsedBy => new[] { ("AC_Transaction", "PriorityDegreeCode", -1) };

        public List<PriorityDegreeModel> GetPriorityDegrees() => GetAllByName();
    }
}
