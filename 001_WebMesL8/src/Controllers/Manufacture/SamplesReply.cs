namespace WebMes_L8.Controllers.Manufacture
{
    /// <summary>
    /// The reply of a parsed upload: the rows read from the file, under the name "samples".
    /// </summary>
    public class SamplesReply<T>
    {
        public T samples { get; }

        public SamplesReply(T samples)
        {
            this.samples = samples;
        }
    }
}
