namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// a color picker mode
    /// </summary>
    public enum ColorPickerMode
    {
        /// <summary>
        /// Unset
        /// </summary>
        Unset = 0,

        /// <summary>
        /// Classic
        /// </summary>
        Classic = 1,

        /// <summary>
        /// MyColors
        /// </summary>
        MyColors = 2,

        /// <summary>
        /// Custom colors.
        /// </summary>
        CustomColors = 3,

        /// <summary>
        /// Global theme handling: if Settings in a global theme give the color picker MyColors, CustomColors, ... 
        /// </summary>
        ThemeSettingColor = 4,

        /// <summary>
        /// Global theme handling: if SelectingColor in a global theme give the color picker MyColors, CustomColors, ... 
        /// </summary>
        ThemeSelectingColor = 5,
    }
}
