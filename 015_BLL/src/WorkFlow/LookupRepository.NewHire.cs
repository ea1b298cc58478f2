using System.Collections.Generic;
using System.Linq;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The new hire request form's lists (cities, tickets, employment status, document types) and its unit of level 4.</summary>
    public partial class LookupRepository
    {
        public Org4Model GetOrg4ById(int? org4Code) =>
            org4Code == null ? new Org4Model() : Lookup<Org4Model>("Org4Code", "Org4", "Org4Code = @org4Code", new { org4Code }, ", FatherCode").FirstOrDefault() ?? new Org4Model();

        public List<LookupModel> GetDocumentsTypes() => LookupList("DocumentsTypeCode", "DocumentsType");

        public List<LookupModel> GetCities() => LookupList("CityCode", "Cities");

        public List<LookupModel> GetTicketTypes() => LookupList("TicketTypeCode", "TicketType");

        public List<LookupModel> GetClassTypes() => LookupList("ClassTypeCode", "ClassType");

        public List<LookupModel> GetEmploymentStatus() => LookupList("EmploymentStatusCode", "EmploymentStatus");

        public List<LookupModel> GetAirTicketForEveryYear() => LookupList("AirTicketForEveryYearCode", "AirTicketForEveryYear");

        public List<LookupModel> GetTicketReservationTypes() => LookupList("TicketReservationTypeCode", "TicketReservationType");
    }
}
