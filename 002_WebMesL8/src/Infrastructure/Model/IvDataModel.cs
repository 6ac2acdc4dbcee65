namespace WebMes_L8.Infrastructure.Model
{
    /// <summary>
    /// IV test values for one module, read as doubles.
    /// </summary>
    public class IvDataModel
    {
        /// <summary> pmax </summary>
        public double Pmax { get; set; }
        /// <summary> ipm </summary>
        public double IPM { get; set; }
        /// <summary> isc </summary>
        public double ISC { get; set; }
    }
}
