namespace Models.Base
{
    /// <summary>One value answered to the page as { Value: ... }.</summary>
    public class SSTValue<T>
    {
        public SSTValue(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
