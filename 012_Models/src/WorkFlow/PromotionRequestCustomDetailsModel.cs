namespace Models.WorkFlow
{
    /// <summary>What a signer's screen shows of a promotion request: the request, its employee, the position and the request type.</summary>
    public partial class PromotionRequestCustomDetailsModel
    {
        public ApiPromotionRequestModel PromotionRequest { get; set; }
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public Personal.PositionModel Position { get; set; }
        public ApiDto.ApiRequestTypeModel RequestType { get; set; }
    }
}
