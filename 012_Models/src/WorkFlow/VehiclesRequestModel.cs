using System;

namespace Models.WorkFlow
{
    /// <summary>The vehicle part of a master request (ApiMasterRequestsModel.VehiclesRequestNavigations), kept by the employee web API.</summary>
    public partial class VehiclesRequestModel
    {
        public int MasterRequestCode { get; set; }
        public int? VehicleTypeCode { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public bool? IsFullDay { get; set; }
        /// <summary>Set by the signer (ApiUpdateRequestExtraPropertyModel.VehicleRequestVehicleCost).</summary>
        public double? VehicleCost { get; set; }
    }
}
