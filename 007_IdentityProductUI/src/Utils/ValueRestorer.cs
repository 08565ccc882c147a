using System;

namespace Identity.Product.UI.Utils
{
    /// <summary>
    /// Lets a caller change a field for the length of one action and get it back afterwards.
    /// </summary>
    public static class ValueRestorer
    {
        /// <remarks>
        /// After <paramref name="action" /> executes, the location referenced by <paramref name="value" />
        /// is restored to the value it held before the call.
        /// </remarks>
        public static void CallAction<T>(ref T value, Action action)
        {
            var oldValue = value;

            try
            {
                action();
            }
            finally
            {
                value = oldValue;
            }
        }
    }
}
