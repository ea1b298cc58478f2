namespace Models.Appraisal
{
    /// <summary>Who else is told at a stage of the evaluation elements' cycle (table NotifEvaluationStage).</summary>
    public partial class NotifEvaluationStageModel
    {
        public int NotifEvaluationStageCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public bool IsSendToHr { get; set; }
    }
}
