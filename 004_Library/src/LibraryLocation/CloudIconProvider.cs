/*
 * Maps a cloud location type to an icon loaded from a pack URI in a resource assembly. GetIcon
 * never returns null: a type with no entry in IconPaths gets an empty BitmapImage.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Imaging;

namespace Library.LibraryLocation
{
    [ExcludeFromCodeCoverage] // Because of icon loading
    internal sealed class CloudIconProvider : ICloudIconProvider
    {
        public BitmapSource GetIcon(LocationType locationType)
        {
            // A type missing from IconPaths, such as one with no cloud service, gets an empty
            // BitmapImage rather than null, so bindings always receive a source.
            if (!IconPaths.ContainsKey(locationType))
            {
                return new BitmapImage();
            }

            // BitmapImage only accepts UriSource between BeginInit and EndInit, so the URI is
            // assigned inside that pair.
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new System.Uri(IconPaths[locationType]);
            image.EndInit();
            return image;
        }

        /// <summary>
        /// The personal and business variants of Dropbox and OneDrive share one image each, so the
        /// table has seven keys but five distinct files.
        /// </summary>
        private static readonly Dictionary<LocationType, string> IconPaths = new Dictionary<LocationType, string>
        {
            [LocationType.Box] = "pack://application:,,,/SnagitCommonDotNetRes;component/Images/BoxIcon.png",
            [LocationType.DropboxPersonal] = "pack://application:,,,/SnagitCommonDotNetRes;component/Images/DropboxIcon.png",
            [LocationType.DropboxBusiness] = "pack://application:,,,/SnagitCommonDotNetRes;component/Images/DropboxIcon.png",
            [LocationType.GoogleDrive] = "pack://application:,,,/SnagitCommonDotNetRes;component/Images/GoogleDriveIcon.png",
            [LocationType.ICloud] = "pack://application:,,,/SnagitCommonDotNetRes;component/Images/iCloudIcon.png",
            [LocationType.OneDriveBusiness] = "pack://application:,,,/SnagitCommonDotNetRes;component/Images/OneDriveIcon.png",
            [LocationType.OneDrivePersonal] = "pack://application:,,,/SnagitCommonDotNetRes;component/Images/OneDriveIcon.png",
        };
    }
}
