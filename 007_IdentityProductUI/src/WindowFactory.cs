using System;
using System.Diagnostics.CodeAnalysis;
using Identity.Product.UI.Interfaces;
using Identity.Product.UI.Interfaces.Window;
using Identity.Product.UI.Windows;

using NeverTranslateNS;


namespace Identity.Product.UI
{
    public class WindowFactory : IWindowFactory
    {
        /// <summary>
        /// Get a concrete instance of an IWindow object according to the type param
        /// </summary>
        /// <exception cref="ArgumentException">Thrown in the case of an undefined parameter</exception>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual IWindow GetWindow(WindowType type)
        {
            // Each call returns a new window; an unlisted WindowType throws instead of returning
            // null.
            switch (type)
            {
                case WindowType.Account:
                    return new AccountWindow(); 
                case WindowType.Identity:
                    return new IdentityWindow();
                case WindowType.Selection:
                    return new ItemSelectionWindow();                    
                default:
                    throw new ArgumentException(@"Unknown WindowType", nameof(type));
            }
        }
    }
}
