/*
 * Holds the pack URI of the default user image resource.
 */
namespace Identity.Product.UI.Impl
{
	internal static class Constants
	{
		public const string UserImageUrl = "pack://application:,,,/Identity-UI-Win;component/Images/user.png";
	} 
}
