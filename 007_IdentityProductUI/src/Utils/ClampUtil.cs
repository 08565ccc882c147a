/*
 * Returns value bounded to the range from min to max using IComparable ordering; for min 0, value
 * 12 and max 10 it returns 10.
 */
using System;

namespace Identity.Product.UI.Utils
{
    public static class ClampUtil
    {
        public static T Clamp<T>(T min, ref T value, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            
            if (value.CompareTo(max) > 0)
            {
                return max;
            }

            return value;
        }
    }
}
