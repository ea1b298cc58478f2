namespace Models.Training.Enums
{
    /// <summary>Whether a course plan's trainer is an employee (internal) or from outside (external); CoursePlanModel.IsTrainer holds it.</summary>
    public enum TraineeType
    {
        InternalTrainer = 1,
        ExtranalTrainer = 2
    }
}
