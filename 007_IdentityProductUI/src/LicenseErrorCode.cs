namespace Identity.Product.UI
{
	/// <summary>Used by <see cref="IdentityViewModel"/> for specifying the license error code being displayed in the UI</summary>
	public enum LicenseErrorCode
	{
		#region License Error
		/// <summary>No error</summary>
		None = 0,
		/// <summary>Some random other error happened</summary>
		LicenseOtherError = 1,
		/// <summary>License has expired and can no longer be used</summary>
		LicenseLeaseExpired,
		/// <summary>Need to refresh the lease on the license</summary>
		LicenseNeedsLeaseRefresh,
		/// <summary>Sending a request to license system failed</summary>
		LicenseRequestFailed,
		/// <summary>System clock is set incorrectly</summary>
		LicenseInvalidSystemClock,
		/// <summary>License is expired, rather than removed.</summary>
		LicenseSubscriptionExpired,
		/// <summary>Licensing plugin is not reachable to validate the key. TSI.Imm.LicHostUnreachable</summary>
		LicenseHostUnreachable,
		/// <summary>Exceeded the user limit of license</summary>
		LicenseHardLimitReached,
		/// <summary>The license server is not reachable (often as a result of CORS) </summary>
		LicenseMetadataUnsupported,
		/// <summary>The version is not high enough. TSI.Imm.LicProdVerDenied</summary>
		LicenseVersionTooLow,
		/// <summary>General license unlock failure</summary>
		LicenseUnlockFailed,
		/// <summary>Trying to add more licenses than the soft limit allows</summary>
		LicenseSoftLimitReached,
		/// <summary>Trying to add more licenses than the soft limit allows, but before soft-limit was implemented</summary>
		LicenseSoftLimitExceeded,
		/// <summary>Unable to issue a access token</summary>
		LicenseTokenIssuerUnreachable,
		/// <summary>The license is disabled.</summary>
		LicenseDisabled,
		/// <summary>The key provided is not valid.</summary>
		LicenseInvalidKey,
		/// <summary>The account being used is not valid.</summary>
		LicenseInvalidAccount,
		#endregion
	} 

}
