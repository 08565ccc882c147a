/*
 * Gives the pointer's offset from the popup's left edge that centres the pointer over the target,
 * limited by Clamp to between 0 and the popup width minus the pointer width.
 */
using WPFCommonControls.ExtensionMethods;

namespace Identity.Product.UI.AttachedBehaviors
{
    public static class PopupPointingSquaresDistanceCalculator
    {
        public static double GetLeftPointOffsetForCenteredOnControl(double relativeX, double elementWidth,
            double popupWidth, double pointerHalfWidth)
        {
            return (-1 * relativeX + (elementWidth / 2) - pointerHalfWidth).Clamp(0, popupWidth - ( 2* pointerHalfWidth));
        }
    }
}
