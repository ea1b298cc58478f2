using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.WorkFlow
{
    /// <summary>A manager's request for casual workers (section, position, budget, gender) for an event's dates, as the
    /// workflow web API takes and returns it.</summary>
    public partial class ApiCasualRequestModel
    {
        public byte MainType { get; set; }
        public int? ParentRequest { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public DateTime EventDateFrom { get; set; }
        public string EventDateFromHijri { get; set; }
        public DateTime EventDateTo { get; set; }
        public string EventDateToHijri { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public string SectionCode { get; set; }
        public int? PositionCode { get; set; }
        public int? BudgetCode { get; set; }
        public byte? Gender { get; set; }

        /// <summary>Makes this the cancel operation (MainType 1) of request <paramref name="requestId"/>.</summary>
        public void CreateFactoryForCancelRequest(int requestId, int userCode, DateTime requestDate, string requestDateHijri)
        {
            ParentRequest = requestId;
            MainType = (byte)MainRequestType.CancelRequest;
            CreatedBy = userCode;
            CreationDate = requestDate;
            CreationDateHijri = requestDateHijri;
        }
    }

    /// <summary>The sections, positions and budgets a casual request chooses from (by location).</summary>
    public partial class SectionPositionAndBudgetCustom
    {
        public List<LookupModel> SectionNavigation { get; set; }
        public List<LookupModel> PositionNavigation { get; set; }
        public List<LookupModel> BudgetNavigation { get; set; }
    }

    /// <summary>A casual request with the lists its details page shows.</summary>
    public partial class CasualRequestAndSectionPositionSecurityUsersCustomModel
    {
        public ApiCasualRequestModel CasualRequestNavigation { get; set; }
        public List<LookupModel> SectionNavigation { get; set; }
        public List<LookupModel> PositionNavigation { get; set; }
        public List<LookupModel> SecurityUserNavigation { get; set; }
    }
}
