namespace Models.Personal
{
    /// <summary>The position's level (Position.LevelCode), shown beside the positions an appraisal element is for.</summary>
    public partial class PositionModel
    {
        public int? LevelCode { get; set; }
    }
}
