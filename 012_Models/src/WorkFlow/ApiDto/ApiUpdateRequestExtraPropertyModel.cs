namespace Models.WorkFlow.ApiDto
{
    /// <summary>Fields a signer fills in on some request types, saved on the request together with the signature.</summary>
    public partial class ApiUpdateRequestExtraPropertyModel
    {
        public string TransferRequestCostCenter { get; set; }
        public string HousingEmployeeRequestBuildingCode { get; set; }
        public string HousingEmployeeRequestRoomStaffTypeCode { get; set; }
        public string HousingEmployeeRequestRoomNumber { get; set; }
        public int ProjectCode { get; set; }
        public int UnitCode { get; set; }
        public string PositionTaskCode { get; set; }
        public bool AddEmployeeToFingerArea { get; set; }
    }

    public partial class ApiMasterRequestsSignatureModel
    {
        public ApiUpdateRequestExtraPropertyModel UpdateRequestExtraProperty { get; set; }
    }

    public partial class ApiRequestTypeModel
    {
        /// <summary>The print form (report) of the request type.</summary>
        public int RequsetPrint { get; set; }
    }
}
