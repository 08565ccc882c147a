using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SnagitCommonDotNet.Controls;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// An interface used to create font families ("Times New Roman", "Zapfino"). The options 
    /// for creating a font family on .Net are limited, so typically we rely on the global font 
    /// cache, which can change on you, e.g. if a font is installed at runtime, so this object
    /// gives us a place to store 'recently' used font families.
    /// </summary>
    public interface IFontUtils
    {
        /// <summary>
        /// Creates a font family from a string.
        /// </summary>
        /// <param name="fontFamily">the name of the font family</param>
        /// <returns>a font family object</returns>
        FontFamily CreateFontFamily(string fontFamily);

        /// <summary>
        /// Called to check if a font is currently installed.
        /// </summary>
        /// <param name="fontName">the font name</param>
        /// <returns>true if the font is installed</returns>
        bool IsFontInstalled(string fontName);

        /// <summary>
        /// Called when the caller knows that there was a change to the AvailableFontFamilies.
        /// Typically this is from server push or a user installed font.
        /// </summary>
        void UpdateFontFamilies();

        /// <summary>
        /// A Most Recently Used collection of font families.
        /// </summary>
        ObservableMruList<string> RecentFontFamilies { get; }

        /// <summary>
        /// All the fonts installed on the computer.
        /// </summary>
        IReadOnlyCollection<string> AvailableFontFamilies { get; }

        /// <summary>
        /// Determines if a font is a symbol font (SymbolCharacterSet)
        /// </summary>
        /// <param name="fontFamily">the font family to test</param>
        /// <returns>whether or not the font family is a symbol font</returns>
        bool IsSymbolFont(FontFamily fontFamily);
    }
}
