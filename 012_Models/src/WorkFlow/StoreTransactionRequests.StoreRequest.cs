using System;
using System.Collections.Generic;
using Models.Common;

namespace Models.WorkFlow
{
    /// <summary>A store request (table WF_StoreTransactionRequests): the store it asks of and the store it is for. PARTIAL.</summary>
    public partial class StoreTransactionRequestsModel
    {
        public int StoreTransactionRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int? StoreCode { get; set; }
        public int? FromStoreCode { get; set; }
        public List<StoreTransactionRequestsDetailsModel> WF_StoreTransactionRequestsDetails { get; set; } = new List<StoreTransactionRequestsDetailsModel>();
    }

    /// <summary>A line of a store request (table WF_StoreTransactionRequestsDetails): item, unit, quantity asked and supplied. PARTIAL.</summary>
    public partial class StoreTransactionRequestsDetailsModel
    {
        public int StoreTransactionRequestDetailCode { get; set; }
        public int StoreTransactionRequestCode { get; set; }
        public int ItemCode { get; set; }
        public int? ItemUnitCode { get; set; }
        public double Quantity { get; set; }
        public double? QuantitySupplied { get; set; }
        public double AverageCost { get; set; }
        public string ItemName { get; set; }
        public string UnitName { get; set; }
        public StoreTransactionRequestsModel WF_StoreTransactionRequests { get; set; }
    }

    /// <summary>The store request members of a master request.</summary>
    public partial class MasterRequestsModel
    {
        public string Notes { get; set; }
        public string CreatedByUser { get; set; }
        public MasterRequestsModel ParentRequestNavigation { get; set; }
        public StoreTransactionRequestsModel WF_StoreTransactionRequests { get; set; }
        public List<MasterRequestsSignatureModel> WF_MasterRequestsSignature { get; set; } = new List<MasterRequestsSignatureModel>();
        public SecurityUserModel CreationSecurityUser { get; set; }
        public TrackModel WF_Track { get; set; }
    }

    public partial class MasterRequestsSignatureModel
    {
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureCommentInverse { get; set; }
    }

    /// <summary>A signatory's reply as the store request screens write it (1 approved, 2 refused; 3 returns the request).</summary>
    public enum ApprovedValues : byte
    {
        Approved = 1,
        Refused = 2
    }

    /// <summary>User types by which a signer is looked up: User (WF_UserType 15) takes the employee of a user id.</summary>
    public enum EmployeeTypes
    {
        User = 15,
        // The combined vacation screens' name for the user's own employee.
        HREmployee = User
    }
}
