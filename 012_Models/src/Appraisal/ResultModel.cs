namespace Models.Appraisal
{
    /// <summary>An action's answer that is a result alone (the appraisal screens' checks).</summary>
    public class ResultModel<T>
    {
        public ResultModel(T result)
        {
            Result = result;
        }

        public T Result { get; set; }
    }
}
