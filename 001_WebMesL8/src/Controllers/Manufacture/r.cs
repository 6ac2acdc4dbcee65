namespace WebMes_L8.Controllers.Manufacture
{
    /// <summary>
    /// The reply of a parsed upload: the rows read from the file, under the name "samples".
    /// </summary>
    public class r<T>
    {
        public T samples { get; }

        public r(T samples)
        {
            this.samples = samples;
        }
    }
}
