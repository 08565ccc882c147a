/*
 * Declares the four activation kinds as a plain enum.
 */
namespace Identity.Product.UI.Impl
{
    public enum ActivationType
    {
        /// <summary>
        /// Trial is value 0, so an unassigned field defaults to Trial.
        /// </summary>
        Trial,
        Subscription,
        Perpetual,
        Invalid
    }
}
