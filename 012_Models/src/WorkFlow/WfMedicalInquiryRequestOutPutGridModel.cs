namespace Models.WorkFlow
{
    /// <summary>Wf Medical Inquiry Request Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class WfMedicalInquiryRequestOutPutGridModel
    {
    }
}
