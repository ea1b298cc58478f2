using System;
using System.Collections.Generic;
using Models.Personal;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The air ticket request's signature screen: the signature, the request's details, the ticket offers.</summary>
    public partial class AirTicketRequestSignatureModel
    {
        public int? AirTicketRequestSignatureCode { get; set; }
        public int? AirTicketRequestCode { get; set; }
        public int? AirTicketConditionCode { get; set; }
        public int StepNumber { get; set; }
        public SaveAirTicketModel ConsumedAirTicket { get; set; }
        public decimal? AmountBalance { get; set; }
        public decimal? AmountAgreement { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public int? UserCode { get; set; }
        public byte? Turn { get; set; }
    }

    public partial class AirTicketRequestModel
    {
        public List<AirTicketRequestSignatureModel> AirTicketRequestSignatures { get; set; } = new List<AirTicketRequestSignatureModel>();
        public TrackModel TrackCodeNavigation { get; set; }
        /// <summary>True when the ticket is paid as a voucher (an amount) instead of a booked ticket.</summary>
        public bool IsVoucher { get; set; }
        public decimal? AmountAgreement { get; set; }
        public int? AdultsCount { get; set; }
        public int? ChildrensCount { get; set; }
        public int? InfantsCount { get; set; }
        public string GoingAirlineName { get; set; }
        public string BackAirlineName { get; set; }
    }

    /// <summary>The air ticket request with the employee, the request type and the tickets the employee has used.</summary>
    public partial class AirTicketRequestDetails
    {
        public AirTicketRequestModel AirTicketRequestNavigation { get; set; }
        public SaveAirTicketModel ConsumedAirTicket { get; set; }
        public EmployeeModel EmployeeInfo { get; set; }
        public ApiRequestTypeModel RequestTypeCodeNavigation { get; set; }
    }

    /// <summary>The amounts of the employee's tickets closed so far.</summary>
    public partial class SaveAirTicketModel
    {
        public decimal? AdultCloseAmount { get; set; }
        public decimal? ChildCloseAmount { get; set; }
        public decimal? InfantCloseAmount { get; set; }
    }

    /// <summary>A travel agent's offer for an air ticket request.</summary>
    public partial class AirTicketOfferModel
    {
        public int? AirTicketOfferCode { get; set; }
        public int AirTicketRequestCode { get; set; }
        public int AirTicketConditionCode { get; set; }
        public int? OfferGoingAirlineCode { get; set; }
        public DateTime? GoingFromDate { get; set; }
        public string GoingFromDateHijri { get; set; }
        public DateTime? GoingToDate { get; set; }
        public string GoingToDateHijri { get; set; }
        public DateTime? BackFromDate { get; set; }
        public string BackFromDateHijri { get; set; }
        public DateTime? BackToDate { get; set; }
        public string BackToDateHijri { get; set; }
        public List<AirTicketOfferFileModel> WfAirTicketOfferFiles { get; set; } = new List<AirTicketOfferFileModel>();
    }

    /// <summary>A file attached to an air ticket offer: its name in the user's temp folder and its content sent to the API.</summary>
    public partial class AirTicketOfferFileModel
    {
        public string FilePath { get; set; }
        public string Filebase64 { get; set; }
    }
}
