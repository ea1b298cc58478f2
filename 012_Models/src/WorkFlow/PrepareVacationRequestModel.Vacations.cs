using System;
using System.Collections.Generic;
using Models.Base;
using Models.Personal;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>What the workflow API prepares for the combined vacation request screen: the request, the lists and
    /// the names of the vacation types the balances depend on.</summary>
    public partial class PrepareVacationRequestModel
    {
        public ApiCombinedVacationsRequestModel CombinedVacation { get; set; }
        public List<LookupModel> months { get; set; }
        public int Year { get; set; }
        public List<MissionPlaceModel> MissionPlaces { get; set; }
        public List<VacationTypeModel> VacationTypes { get; set; }
        public string WFDayOffDependOn { get; set; }
        public string WFOtherVacDependOn { get; set; }
        public string WfHolidayBalanceVacDependOn { get; set; }
        public string WfVacBalanceCalcDependOn { get; set; }
    }

    public partial class ApiCombinedVacationsRequestModel
    {
        public List<ApiMasterRequestsFileModel> RequestsFiles { get; set; }
        public bool DisplayFromSig { get; set; }
    }

    /// <summary>Whether a vacation type has a maximum of days per month, and the month the start date falls in.</summary>
    public partial class CombinedVacationMaxDaysPerMonthModel
    {
        public bool HaveMaxDaysPerMonth { get; set; }
        public DateTime? MonthStartDate { get; set; }
        public DateTime? MonthEndDate { get; set; }
    }

    public partial class RequestSearch
    {
        public int? SrcGeneralTypeCode { get; set; }
        public bool? SrchSalaryAdvanceRequired { get; set; }
    }
}

namespace Models.Personal
{
    public partial class VacationTypeModel
    {
        /// <summary>The vacation type asks for a mission place.</summary>
        public bool IsMissionPlace { get; set; }
    }
}
