using System;
using System.Collections.Generic;
using Models.Base;
using Models.Personal;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The compensation request for a day of rest: its requester, track and signatures, and the factories its screen uses.</summary>
    public partial class CompensationRequestForADayOfRestApiModel
    {
        public int EmployeeCode { get; set; }
        public EmployeeModel EmployeeInfo { get; set; }
        /// <summary>The compensation type asked for (WF_CompensationAllowanceType) and the reason given.</summary>
        public int? CompensationAllowanceTypeCode { get; set; }
        public string Reason { get; set; }
        /// <summary>0 for a request, 1 for a cancel request.</summary>
        public byte MainType { get; set; }
        /// <summary>The request's track's outcome (1 approved, 2 refused) and its final approval track's (FinalApprovalTrackCode).</summary>
        public byte DepartmentApproval { get; set; }
        public int? FinalApprovalTrackCode { get; set; }
        public byte FinalApproval { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public ApiTrackModel TrackCodeNavigation { get; set; }
        public string CostCenter { get; set; }
        public RequestTypeModel RequestType { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string CreatedDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string ModifiedDateHijri { get; set; }
        public List<CompensationRequestForADayOfRestSignatureApiModel> CompensationRequestForADayOfRestSignatures { get; set; } = new List<CompensationRequestForADayOfRestSignatureApiModel>();

        /// <summary>A new request of the given employee, dated now, created by the user.</summary>
        public static CompensationRequestForADayOfRestApiModel CreateFactory(int userCode, int? employeeCode, DateTime requestDate, string requestDateHijri)
        {
            return new CompensationRequestForADayOfRestApiModel
            {
                EmployeeCode = employeeCode.GetValueOrDefault(),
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
    }

    /// <summary>A signature on a compensation request for a day of rest.</summary>
    public partial class CompensationRequestForADayOfRestSignatureApiModel
    {
        public int CompensationRequestForADayOfRestSignatureId { get; set; }
        public long CompensationRequestForADayOfRestId { get; set; }
        public int StepNumber { get; set; }
        /// <summary>The signer's reply: 0 none yet, else the reply code.</summary>
        public byte Approved { get; set; }
        public int UserId { get; set; }
        public int Turn { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiTrackModel
    {
        public string CostCenter { get; set; }
    }
}

namespace Models.WorkFlow
{
    /// <summary>The final signature on a compensation request for a day of rest, with the request, the attendance of that day and the amounts after the factor.</summary>
    public partial class CompensationRequestFinalDayRestSignatureApiModel
    {
        public int CompensationRequestFinalDayRestSignatureId { get; set; }
        public long CompensationRequestForADayOfRestId { get; set; }
        public EmployeeModel EmployeeInfo { get; set; }
        public CompensationRequestForADayOfRestApiModel CompensationRequestForAdayOfRest { get; set; }
        public string WorkingHourAttandance { get; set; }
        public string AcTimeIn { get; set; }
        public string AcTimeOut { get; set; }
        public string MsgCompensationDependOn { get; set; }
        public double? CompensationDayAfterFactor { get; set; }
        public double? CompensationBalanceAfterFactor { get; set; }
        public double? CompensationMoneyAfterFactor { get; set; }
        public double? CompensationOverTimeAfterFactor { get; set; }
        public bool FromSaveIndex { get; set; }
        /// <summary>The signer's reply: 0 none yet, else the reply code.</summary>
        public byte Approved { get; set; }
        public int UserId { get; set; }
        public int Turn { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
    }

    /// <summary>The final signature form of a compensation request for a day of rest (ids and the amounts after the factor).</summary>
    public partial class CompensationRequestFinalDayRestSignatureModel
    {
        public int CompensationRequestFinalDayRestSignatureId { get; set; }
        public long CompensationRequestForADayOfRestId { get; set; }
        public double? CompensationDayAfterFactor { get; set; }
        public double? CompensationBalanceAfterFactor { get; set; }
        public double? CompensationMoneyAfterFactor { get; set; }
        public double? CompensationOverTimeAfterFactor { get; set; }
    }
}
