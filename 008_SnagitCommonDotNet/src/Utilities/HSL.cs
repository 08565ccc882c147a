namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// A color expressed as hue, saturation and lightness.
    /// </summary>
    public struct HSL
    {
        /// <summary>
        /// The hue.
        /// </summary>
        public double H;

        /// <summary>
        /// The saturation.
        /// </summary>
        public double S;

        /// <summary>
        /// The lightness.
        /// </summary>
        public double L;
    }
}
