namespace Identity.Product.UI.Impl
{
	/// <summary>
	/// Describes the different License types supported in Producer. The value of each enumeration is the licenseType value in the key.
	/// </summary>
	/// <remarks>
	/// The license type must match the lic_type of the license key
	/// </remarks>
	public enum LicenseType
	{
		/// <summary>
		/// The lic_type reserved for trial licenses.
		/// </summary>
		Trial = 0,
		
		/// <summary>
		/// The lic_type reserved for subscription licenses.
		/// </summary>
		Subscription = 1,
		
		/// <summary>
		/// The lic_type reserved for perpetual licenses.
		/// </summary>
		Perpetual = 2,

		/// <summary>
		/// A default value indicating that we should not allow starting a trial 
		/// </summary>
		Invalid = 3,
	} 
}
