/*
 * Holds fixed redirect target keywords; each goes through NeverTranslate, which returns it
 * unchanged, so every field equals its literal.
 */
using NeverTranslateNS;

namespace UI.Constants
{
    public static class RedirectConstants
    {
        /// <summary>
        /// Being static readonly, not const, these are read at run time rather than copied into
        /// calling assemblies.
        /// </summary>
        public static readonly string LearnWhereToFindYourSoftwareKeyTarget = NeverTranslateClass.NeverTranslate("signinfindyourkey");
        public static readonly string GetMoreOutOfYourTrialTutorialTarget = NeverTranslateClass.NeverTranslate("signintrialhelp");
        public static readonly string RenewSubscriptionTarget = NeverTranslateClass.NeverTranslate("renewsubscription");
        public static readonly string SolvofenLicenseKeyHelpTarget = NeverTranslateClass.NeverTranslate("tsclicensekeyhelp");
        public static readonly string LeaseExpiredHelpTarget = NeverTranslateClass.NeverTranslate("leaseexpiredhelp");
        public static readonly string LicenseNetworkIssueHelp = NeverTranslateClass.NeverTranslate("licensenetworkissuehelp");
    }
}
