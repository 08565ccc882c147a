using System;
using System.Globalization;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Identity.Product.UI
{
    public static class Helpers
    {
        /// <summary>
        /// A helper method to initialize the Pack scheme to allow using "pack://" within XAML. What happens is that it access Application.Current.
        /// This ensures that there's an Application object in place even if you're not using one. We don't want to create a new application object
        /// because that could possibly interfer with existing application objects in our hosting environments.
        /// </summary>
        public static void InitializePackScheme()
        {
            // Touching the pack URI helper registers the "pack" scheme, and reading
            // Application.Current makes sure an application object exists; the check keeps this to
            // a single run per process.
            if (!UriParser.IsKnownScheme(@"pack"))
            {
                PackUriHelper.UriSchemePack.ToString();
                Application current = Application.Current;
            }
        }

        /// <summary>
        /// Loads an image from a url passed in for the window show (header pic and email icon in window title)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="defaultUri"></param>
        /// <returns></returns>
        public static ImageSource GetImageFromUri(string url, string defaultUri)
        {
            // Null, empty or relative URLs go straight to the default image without any load
            // attempt.
            if (!string.IsNullOrEmpty(url) && Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                try
                {
                    return new BitmapImage(new Uri(url));
                }
                catch (System.Runtime.InteropServices.COMException)    // If the site goes down or the image is no longer available 
                {
                }
                catch (System.IO.IOException)
                {
                }
            }
            // The default URI must be absolute and well formed, since it is not checked here and a
            // bad one throws.
            return new BitmapImage(new Uri(defaultUri));
        }

        /// <summary>
        /// Only the text "reset", in any letter case, is restricted: it is allowed only once the
        /// trial has no days left and has already been extended. Any other text always returns
        /// true.
        /// </summary>
        public static bool CanExtendTrialNow(string text, int daysRemaining, bool trialExtended)
        {
            // Throws when text is null.
            if (text.ToLower(CultureInfo.InvariantCulture) == @"reset")
            {
                if ((daysRemaining > 0) || (trialExtended == false))
                {
                    return false;
                }
            }
            return true;
        }
    }    
}
