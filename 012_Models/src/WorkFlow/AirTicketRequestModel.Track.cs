using System;
using System.Collections.Generic;
using Models.Base;

namespace Models.WorkFlow
{
    /// <summary>The air ticket request screen's members (the request as the workflow web API takes and returns it) and its factories.</summary>
    public partial class AirTicketRequestModel
    {
        public int? EmployeeCode { get; set; }
        /// <summary>The unit number of the vacation the ticket is for.</summary>
        public double? UnitVacationNumber { get; set; }
        public DateTime? TicketFromDate { get; set; }
        public string TicketFromDateHijri { get; set; }
        public DateTime? TicketToDate { get; set; }
        public string TicketToDateHijri { get; set; }
        public int GoingAirlineCode { get; set; }
        public string TrackName { get; set; }
        public int TrackCode { get; set; }
        /// <summary>The attached file's name in the user's temp folder, and its content sent to the API.</summary>
        public string FileName { get; set; }
        public string Filebase64 { get; set; }
        public byte MainType { get; set; }
        public int? ParentRequest { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string CreatedDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string ModifiedDateHijri { get; set; }

        /// <summary>A new request of the given employee, dated now, created by the user.</summary>
        public static AirTicketRequestModel CreateFactory(int userCode, int? employeeCode, DateTime requestDate, string requestDateHijri)
        {
            return new AirTicketRequestModel
            {
                EmployeeCode = employeeCode,
                RequestDate = requestDate,
                RequestDateHijri = requestDateHijri,
                CreatedBy = userCode,
                CreatedDate = requestDate,
                CreatedDateHijri = requestDateHijri
            };
        }

        /// <summary>Stamps the user and time of the edit.</summary>
        public void SetFactoryBeforeEdit(int userCode, DateTime modifiedDate, string modifiedDateHijri, Languages language)
        {
            ModifiedBy = userCode;
            ModifiedDate = modifiedDate;
            ModifiedDateHijri = modifiedDateHijri;
        }

        /// <summary>Makes this the cancel operation (MainType 1) of request <paramref name="requestId"/>.</summary>
        public void CreateFactoryForCancelRequest(int requestId, int userCode, DateTime requestDate, string requestDateHijri)
        {
            ParentRequest = requestId;
            MainType = (byte)MainRequestType.CancelRequest;
            RequestDate = requestDate;
            RequestDateHijri = requestDateHijri;
            CreatedBy = userCode;
            CreatedDate = requestDate;
            CreatedDateHijri = requestDateHijri;
        }
    }

    /// <summary>The employee's vacations that need a ticket, and the employee's airline.</summary>
    public partial class CustomVacationAndAirlineModel
    {
        public List<CombinedVacationsRequestModel> CombinedVacationRequests { get; set; } = new List<CombinedVacationsRequestModel>();
        public int? AirlineCode { get; set; }
    }

    public partial class RequestSearch
    {
        public bool HRAccepted { get; set; }
        /// <summary>The vacations' air ticket need (Models.Base.AirTicketRequest).</summary>
        public byte? SrchAirTicketRequired { get; set; }
    }
}
